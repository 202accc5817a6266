/*
 * WPF user control whose content is declared only in its companion XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Xml.Serialization;

namespace JALREVAN.Plug.RecorderSetting.UI.UserControls
{
    /// <summary>
    /// ParamDetailControl.xaml 的交互逻辑
    /// </summary>
    public partial class ParamDetailControl : UserControl
    {
        public ParamDetailControl()
        {
            // Loads the XAML-defined elements; skipping it leaves the control blank.
            InitializeComponent();
        }
    }
}
