/*
 * Code-behind for a WorkTypeModel list with a toggle that limits the rows shown. The filter lives
 * on the shared default view of WorkTypes' ItemsSource. It is reapplied on load and whenever the
 * toggle tagged "workType" is clicked, so the view follows the toggle's current checked state.
 */
using JALREVAN.Common.Models.RecorderData;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace JALREVAN.Plug.RecorderSetting.UI.UserControls
{
    /// <summary>
    /// WorkTypeItemsControl.xaml 的交互逻辑
    /// </summary>
    public partial class WorkTypeItemsControl : UserControl
    {
        public WorkTypeItemsControl()
        {
            InitializeComponent();

            Loaded += WorkTypeItemsControl_Loaded;
        }

        /// <summary>
        /// Running the filter on Loaded lets a toggle that starts checked take effect. If
        /// ItemsSource is still null at that time, nothing is filtered until the next click.
        /// </summary>
        private void WorkTypeItemsControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpgradeWorkTypeView();
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is ToggleButton toggle))
            {
                return;
            }
            if (toggle.Tag.ToString().Equals("workType"))
            {
                UpgradeWorkTypeView();
            }
        }

        /// <summary>
        /// 是否需要筛选
        /// </summary>
        private void UpgradeWorkTypeView()
        {
            if (WorkTypes.ItemsSource == null)
            {
                return;
            }
            var dView = CollectionViewSource.GetDefaultView(WorkTypes.ItemsSource);
            if (workTypesToggleButton.IsChecked ?? false)
            {
                //筛选显示显示的
                dView.Filter = obj =>
                {
                    if (!(obj is WorkTypeModel model))
                    {
                        return false;
                    }
                    return model.Index == 1;
                }; ;
            }
            else
            {
                dView.Filter = null;
            }
        }
    }
}
