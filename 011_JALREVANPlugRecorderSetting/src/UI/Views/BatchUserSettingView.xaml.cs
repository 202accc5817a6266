/*
 * Code-behind for a control with two user lists, one for users not yet written and one for users
 * already written. Two radio buttons choose which list's panel is visible. Each list has its own
 * pager, and each pager's page change installs a filter on that list's default collection view so
 * that only a five-item window shows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Messaging;
using JALREVAN.BizControls.RecorderBizControls;
using JALREVAN.Controls.Controls;
using JALREVAN.Language;
using JALREVAN.Plug.RecorderSetting.ViewModels;

namespace JALREVAN.Plug.RecorderSetting.UI.Views
{
    /// <summary>
    /// BatchUserSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class BatchUserSettingView : UserControl
    {
        public BatchUserSettingView()
        {
            InitializeComponent();
        }

        private void unWriteRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can be raised while InitializeComponent is still wiring up named elements,
            // for example when a radio button starts checked in markup, so either panel field may
            // still be null here.
            if (this.UnWriteView != null)
            {
                this.UnWriteView.Visibility = Visibility.Visible;
            }
            if (this.WritedView != null)
            {
                this.WritedView.Visibility = Visibility.Collapsed;
            }
        }

        private void WriteRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (this.UnWriteView != null)
            {
                this.UnWriteView.Visibility = Visibility.Collapsed;
            }
            if (this.WritedView != null)
            {
                this.WritedView.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Pages hold five users each, so page 2 shows items 6 to 10. Items are numbered by their
        /// position in the source collection, starting at 1.
        /// </summary>
        private void DataPagerControl_PageChanged_1(object sender, EventArgs e)
        {
            var curPaper = sender as DataPagerControl;
            int rangeMinNo = 5 * (curPaper.CurrentPage - 1) + 1;
            int rangeMaxNo = 5 * (curPaper.CurrentPage);
            System.ComponentModel.ICollectionView view = CollectionViewSource.GetDefaultView(this.unWritedUserList.ItemsSource);
            // Setting Filter replaces any earlier filter on the default view, and every control
            // bound to the same source shares that view; the range bounds are captured by the
            // delegate.
            view.Filter = delegate(object obj)
            {
                // Each item costs a scan of the source, so one refresh grows with the square of
                // the list length.
                int i = IndexInSource(view.SourceCollection, obj);
                return i >= rangeMinNo && i <= rangeMaxNo;
            };
        }

        private void DataPagerControl_PageChanged_2(object sender, EventArgs e)
        {
            var curPaper = sender as DataPagerControl;
            int rangeMinNo = 5 * (curPaper.CurrentPage - 1) + 1;
            int rangeMaxNo = 5 * (curPaper.CurrentPage);
            // Same five-item windowing as the unwritten list, applied to the written list's own
            // items.
            System.ComponentModel.ICollectionView view = CollectionViewSource.GetDefaultView(this.writedUserList.ItemsSource);
            view.Filter = delegate(object obj)
            {
                int i = IndexInSource(view.SourceCollection, obj);
                return i >= rangeMinNo && i <= rangeMaxNo;
            };
        }

        /// <summary>
        /// Returns the 1-based position of the first element equal to obj, using Equals. Items that
        /// compare equal all get the first one's position. It returns -1 when obj is absent, and -1
        /// falls outside every window from page 1 up.
        /// </summary>
        private static int IndexInSource(System.Collections.IEnumerable source, object obj)
        {
            int n = 1;
            foreach (var item in source)
            {
                if (Equals(item, obj))
                {
                    return n;
                }
                n++;
            }
            return -1;
        }
    }
}
