using System;
using System.Windows.Controls;
using System.Windows.Data;
using JALREVAN.Controls.Controls;

namespace JALREVAN.Plug.RecorderSetting.UI.Views
{
    /// <summary>
    /// The app manager of the selected recorder (AppManagerViewModel).
    /// </summary>
    public partial class AppManagerView : UserControl
    {
        public AppManagerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the five apps of the pager's current page, as AppManagerViewModel counts pages.
        /// </summary>
        private void DataPagerControl_PageChanged(object sender, EventArgs e)
        {
            var pager = sender as DataPagerControl;
            if (pager == null || apkList == null || apkList.ItemsSource == null)
            {
                return;
            }
            var view = CollectionViewSource.GetDefaultView(apkList.ItemsSource);
            int first = 5 * (pager.CurrentPage - 1);
            view.Filter = item =>
            {
                int index = ((System.Collections.IList)apkList.ItemsSource).IndexOf(item);
                return index >= first && index < first + 5;
            };
        }
    }
}
