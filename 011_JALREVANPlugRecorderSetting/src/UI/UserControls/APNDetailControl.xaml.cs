/*
 * WPF user control whose layout lives entirely in its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Xml.Serialization;

namespace JALREVAN.Plug.RecorderSetting.UI.UserControls
{
    /// <summary>
    /// APNDetailControl.xaml 的交互逻辑
    /// </summary>
    public partial class APNDetailControl : UserControl
    {
        public APNDetailControl()
        {
            // Builds the XAML-declared elements; without it the control renders empty.
            InitializeComponent();
        }
    }
}
