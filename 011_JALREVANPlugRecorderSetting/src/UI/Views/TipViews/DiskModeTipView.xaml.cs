/*
 * Code-behind for a tip panel whose content comes entirely from markup; the constructor only loads
 * it.
 */
using System.Windows;
using System.Windows.Controls;

namespace JALREVAN.Plug.RecorderSetting.UI.Views.TipViews
{
    /// <summary>
    /// DiskModeTipView.xaml 的交互逻辑
    /// </summary>
    public partial class DiskModeTipView : UserControl
    {
        public DiskModeTipView()
        {
            InitializeComponent();
        }
    }
}
