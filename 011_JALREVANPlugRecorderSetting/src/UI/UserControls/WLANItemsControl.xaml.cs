/*
 * Code-behind for a device list whose WifiPwdModel items can be narrowed by a toggle button. On
 * load, and on each click of the toggle tagged "Wifi", the toggle's checked state is read. The
 * default view of WLANDevices' items then either gets a filter that keeps Index 1 or has its
 * filter cleared.
 */
using JALREVAN.Common.Models.RecorderData;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace JALREVAN.Plug.RecorderSetting.UI.UserControls
{
    /// <summary>
    /// WLANItemsControl.xaml 的交互逻辑
    /// </summary>
    public partial class WLANItemsControl : UserControl
    {
        public WLANItemsControl()
        {
            InitializeComponent();

            Loaded += WLANItemsControl_Loaded;
        }

        private void WLANItemsControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpgradeWifiView();
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if(!(sender is ToggleButton toggle))
            {
                return;
            }
            // Tag is compared case-sensitively, so a toggle tagged "wifi" would not refresh the
            // view.
            if (toggle.Tag.ToString().Equals("Wifi"))
            {
                UpgradeWifiView();
            }
        }

        /// <summary>
        /// 是否只看下载wifi相关设置
        /// </summary>
        private void UpgradeWifiView()
        {
            if (WLANDevices.ItemsSource == null)
            {
                return;
            }
            var dView = CollectionViewSource.GetDefaultView(WLANDevices.ItemsSource);
            if (wifiToggleButton.IsChecked ?? false)
            {
                //筛选显示参数
                dView.Filter = obj =>
                {
                    // Items of any other type are hidden while the filter is on.
                    if (!(obj is WifiPwdModel wifiModel))
                    {
                        return false;
                    }
                    return wifiModel.Index == 1;
                }; ;
            }
            else
            {
                dView.Filter = null;
            }
        }
    }
}
