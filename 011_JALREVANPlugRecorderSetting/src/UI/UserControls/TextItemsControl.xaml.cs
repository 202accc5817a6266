/*
 * Code-behind for a list control whose text items can be narrowed by a toggle button. The filter
 * is set on the default collection view of the bound ItemsSource, once when the control loads and
 * again whenever the toggle tagged "text" is clicked. The toggle's checked state decides whether
 * only items with Index 1 stay visible.
 */
using JALREVAN.Common.Models.RecorderData;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace JALREVAN.Plug.RecorderSetting.UI.UserControls
{
    /// <summary>
    /// TextItemsControl.xaml 的交互逻辑
    /// </summary>
    public partial class TextItemsControl : UserControl
    {
        public TextItemsControl()
        {
            InitializeComponent();

            Loaded += TextItemsControl_Loaded;
        }

        private void TextItemsControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpgradeTextView();
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is ToggleButton toggle))
            {
                return;
            }
            if (toggle.Tag.ToString().Equals("text"))
            {
                UpgradeTextView();
            }
        }

        /// <summary>
        /// 是否需要筛选
        /// </summary>
        private void UpgradeTextView()
        {
            if (TextItems.ItemsSource == null)
            {
                return;
            }
            // The default view is shared by every binding to the same collection, so this filter
            // also hides items in any other control showing that collection.
            var dView = CollectionViewSource.GetDefaultView(TextItems.ItemsSource);
            if (textToggleButton.IsChecked ?? false)
            {
                //筛选显示显示的
                dView.Filter = obj =>
                {
                    if (!(obj is MultiTextModel model))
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
