/*
 * A WPF pager control keeps the current page, page count, item count and the width of the
 * page-number window as dependency properties. A change to any of them rebuilds the list of
 * page-number items shown in the template's items control. OnApplyTemplate looks up the named
 * template parts and adds mouse-up handlers to the navigation buttons; those handlers only write
 * CurrentPage. The property callback then rebuilds the list, marks the current item selected,
 * refreshes the info text and raises PageChanged. Page-number items report their own selection
 * back to the control, which turns it into a CurrentPage change, and changing ItemsSource or
 * DataSource resets to page 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JALREVAN.Controls.Controls
{
    /// <summary>
    /// 分页插件
    /// </summary>
    public class DataPagerControl:ContentControl
    {
        #region 事件
          /// <summary>
        /// 处理页索引更改事件的委托.
        /// </summary>
        /// <param name="sender">事件源.</param>
        /// <param name="e">包含事件数据的<see cref="System.EventArgs"/>实例.</param>
        public delegate void PageChangedHandle(object sender, EventArgs e);

        /// <summary>
        /// 当应用程序逻辑标记为请求时发生更改.
        /// </summary>
        public event PageChangedHandle PageChanged;

        /// <summary>
        /// Pager切换事件
        /// </summary>
        /// <param name="PagerIndex"></param>
        public void PagerIndexChanged(int PagerIndex)
        {
            // The write happens only on a real change, so an item whose Page already equals
            // CurrentPage causes no further rebuild. Any other page goes through the CurrentPage
            // callback, which calls UpdatePager.
            if (CurrentPage != PagerIndex)
            {
                CurrentPage = PagerIndex;
            }
        }
        /// <summary>
        /// Pager切换事件（更改选中）
        /// </summary>
        public virtual void PagerIndexChanged()
        {
            // Until OnApplyTemplate has found the pagerListBox part there is no list to mark, so
            // the info text update and PageChanged are skipped here as well.
            if (_pagerListBox == null)
            {
                return;
            }

            //单击页数按钮切换ItemSource显示
            var itemsList = _pagerListBox.ItemsSource as List<PagerData>;
            //更改当前添加选中状态
            if (itemsList != null && itemsList.Count>0)
            {
                // Only the item whose Page equals CurrentPage ends up selected. Setting it true
                // calls back into PagerIndexChanged(int) with the page that is already current, so
                // nothing further changes.
                itemsList.ForEach(item =>
                    {
                        if (item.Page == CurrentPage)
                        {
                            item.IsSelected = true;//设置选中
                        }
                        else
                        {
                            item.IsSelected = false;
                        }
                    });
            }
            // This runs even when the list is null or empty, so PageChanged is still raised once a
            // list part exists.
            LoadPageInfo();//切换后的页面逻辑
        }

        /// <summary>
        /// 更新Pager
        /// </summary>
        public void UpdatePager()
        {
            if (_pagerListBox != null)
            {
                // Each call builds a fresh list of new PagerData objects instead of updating the
                // old ones. Every item therefore starts unselected, and the selection is applied
                // by the PagerIndexChanged call that follows.
                var itemsSourceList = CreateItemSource(TotalPage,CurrentPage,ShowPageListCount);

                _pagerListBox.ItemsSource = itemsSourceList;
                // Every property change that gets past the null check ends in LoadPageInfo, which
                // raises PageChanged.
                PagerIndexChanged();
            }
        }
        /// <summary>
        /// 加载当前状态
        /// </summary>
        private void LoadPageInfo()
        {
            var str = "";
            // A resource keyed PagerInfoShow, found through the normal resource lookup from this
            // control upward, replaces the default text. Its ToString() is used as a composite
            // format string, with {0} the current page, {1} the page count and {2} the item count.
            var objstr = TryFindResource("PagerInfoShow");
            if (objstr == null)
            {
                // Default text: with CurrentPage 3, TotalPage 14 and TotalCount 0 this gives "3/14
                // 页  共计0条".
                str = string.Format("{0}/{1} 页  共计{2}条", CurrentPage, TotalPage, TotalCount);
            }
            else
            {
                str = string.Format(objstr.ToString(), CurrentPage, TotalPage, TotalCount);
            }

            if (_pagerInfoTextBolck != null)
            {
                _pagerInfoTextBolck.Text = str;
            }
            // PageChanged is raised whether or not the template supplied the info text block.
            PageChangedFunc();
        }
        /// <summary>
        /// 页面改变事件
        /// </summary>
         private void PageChangedFunc()
         {
             if (this.PageChanged != null)
             {
                 // The event args carry no page number, so listeners read CurrentPage from the
                 // sender.
                 this.PageChanged(this, new EventArgs());
             }
         }
        #endregion

        #region  属性
        public string ControlID;
        /// <summary>
        /// 当前页
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register("CurrentPage", typeof(int), typeof(DataPagerControl), new PropertyMetadata(1, new PropertyChangedCallback(PagerChanged)));

        /// <summary>
        /// Defaults to 1. No coercion holds it within 1..TotalPage, so each navigation handler does
        /// its own range check.
        /// </summary>
        public int CurrentPage
        {
            get { return (int)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        public static readonly DependencyProperty TotalPageProperty = DependencyProperty.Register("TotalPage", typeof(int), typeof(DataPagerControl), new PropertyMetadata(14, new PropertyChangedCallback(PagerChanged)));
        /// <summary>
        /// Defaults to 14 pages. Like the other pager properties, a change rebuilds the page list
        /// through PagerChanged.
        /// </summary>
        public int TotalPage
        {
            get { return (int)GetValue(TotalPageProperty); }
            set { SetValue(TotalPageProperty, value); }
        }
        /// <summary>
        /// 总数据量
        /// </summary>
        public static readonly DependencyProperty TotalCountProperty = DependencyProperty.Register("TotalCount", typeof(int), typeof(DataPagerControl), new PropertyMetadata(0, new PropertyChangedCallback(PagerChanged)));
        /// <summary>
        /// Used only as the third value in the info text, but a change still rebuilds the list and
        /// raises PageChanged.
        /// </summary>
        public int TotalCount
        {
            get { return (int)GetValue(TotalCountProperty); }
            set { SetValue(TotalCountProperty, value); }
        }

        /// <summary>
        /// 页数显示多少条
        /// </summary>
        public static readonly DependencyProperty ShowPageListCountProperty = DependencyProperty.Register("ShowPageListCount", typeof(int), typeof(DataPagerControl), new PropertyMetadata(10, new PropertyChangedCallback(PagerChanged)));
        /// <summary>
        /// Sets the number of page buttons CreateItemSource builds, and the step used by the
        /// next-pager button.
        /// </summary>
        public int ShowPageListCount
        {
            get { return (int)GetValue(ShowPageListCountProperty); }
            set { SetValue(ShowPageListCountProperty, value); }
        }

     /// <summary>
        /// 数据仓库
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataPagerControl), new PropertyMetadata(null, new PropertyChangedCallback(OnDataSourceChanged)));
        /// <summary>
        /// A new value only resets CurrentPage to 1; the collection itself is not read anywhere in
        /// this class.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
      public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(System.Collections.ObjectModel.ObservableCollection<object>), typeof(DataPagerControl), new PropertyMetadata(null, new PropertyChangedCallback(OnDataSourceChanged)));
        /// <summary>
        /// Shares the ItemsSource reset callback: a new collection sends the pager back to page 1.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<object> DataSource
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<object>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        #endregion

        #region 内部按钮
        /// <summary>
        /// Template parts looked up by name in initControls. Any of them is null if the template
        /// has no part of that name.
        /// </summary>
        private Button _previousButton;
        private Button _nextButton;
        private Button _nextpagerButton;
        private Button _endPageButton;
        private Button _endPageCountButton;
        private Button _firstButton;
        private Button _jumpButton;
        private TextBlock _pagerInfoTextBolck;
        private TextBox _jumpTextBox;
        private ItemsControl _pagerListBox;
        private ScrollViewer _contentScrollViewer;
        #endregion

        #region 初始化设置
        static DataPagerControl()
        {
            // Points the default style key at this type, so WPF takes the control's template from
            // a style keyed by DataPagerControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataPagerControl), new FrameworkPropertyMetadata(typeof(DataPagerControl)));
        }

        public DataPagerControl()
        {
            ControlID = new Guid().ToString();
        }

        public override void OnApplyTemplate()
         {
             base.OnApplyTemplate();
             // initControls fetches the parts and builds the first page list. LoadPageInfo then
             // fills the info text and raises PageChanged, which property changes made before this
             // point could not do because the list part was still null.
             initControls();
             LoadPageInfo();
         }
        /// <summary>
        /// 初始化控件及逻辑
        /// </summary>
        private void initControls()
         {
             // Handlers are detached from the parts of any earlier template before the new parts
             // are fetched, so reapplying a template leaves no subscriptions on old buttons. A
             // freshly created delegate matches the one added earlier because delegate equality
             // compares target and method.
             if (_previousButton != null)
             {
                 _previousButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_previousButton_Click));
             }
             _previousButton = this.GetTemplateChild("previousButton") as Button;
             if (_previousButton != null)
             {
                 // The tunnelling mouse-up event is used here instead of Button.Click. The handler
                 // methods take RoutedEventArgs, which a MouseButtonEventHandler accepts through
                 // parameter contravariance.
                 _previousButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_previousButton_Click));
             }

             if (_nextButton != null)
             {
                 _nextButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_nextButton_Click));
             }
             _nextButton = this.GetTemplateChild("nextButton") as Button;
             if (_nextButton != null)
             {
                 _nextButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_nextButton_Click));
             }

             if (_jumpButton != null)
             {
                 _jumpButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_jumpButton_Click));
             }
             _jumpButton = this.GetTemplateChild("jumpButton") as Button;
             if (_jumpButton != null)
             {
                 _jumpButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_jumpButton_Click));
             }
             // These two parts get no handlers: the text block receives the info text, and the
             // jump button reads the text box.
             _pagerInfoTextBolck = this.GetTemplateChild("pagerInfoTextBlock") as TextBlock;
             _jumpTextBox = this.GetTemplateChild("jumpTextBox") as TextBox;

             _contentScrollViewer = this.GetTemplateChild("ContentScrollViewer") as ScrollViewer;

             _pagerListBox = this.GetTemplateChild("pagerListBox") as ItemsControl;
             if (_pagerListBox != null)
             {
                 // Builds the initial window from the current property values and marks the
                 // current page. Setting IsSelected true calls PagerIndexChanged(int) with the
                 // page that is already current, so no rebuild follows.
                 var showcount = CreateItemSource(TotalPage, CurrentPage, ShowPageListCount);
                 _pagerListBox.ItemsSource = showcount;
                 var currentItem = showcount.Find(item => item.Page == CurrentPage);
                 if (currentItem != null)
                 {
                     currentItem.IsSelected = true;
                 }
             }

             if (_nextpagerButton != null)
             {
                 _nextpagerButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_nextpagerButton_Click));
             }
             _nextpagerButton = this.GetTemplateChild("nextpagerButton") as Button;
             if (_nextpagerButton != null)
             {
                 _nextpagerButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_nextpagerButton_Click));
             }

             if (_endPageButton != null)
             {
                 _endPageButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_endPageButton_Click));
             }
             _endPageButton = this.GetTemplateChild("endPageButton") as Button;
             if (_endPageButton != null)
             {
                 _endPageButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_endPageButton_Click));
             }
             if (_endPageCountButton != null)
             {
                 // The end-count button shares the last-page handler with endPageButton.
                 _endPageCountButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_endPageButton_Click));
             }
             _endPageCountButton = this.GetTemplateChild("endPageCountButton") as Button;
             if (_endPageCountButton != null)
             {
                 _endPageCountButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_endPageButton_Click));
             }

             if (_firstButton != null)
             {
                 _firstButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_firstButton_Click));
             }
             _firstButton = this.GetTemplateChild("firstButton") as Button;
             if (_firstButton != null)
             {
                 _firstButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_firstButton_Click));
             }
         }
        /// <summary>
        /// 根据总数，和现有页数，返回要展示的数据集合
        /// </summary>
        /// <param name="maxCount"></param>
        /// <param name="page"></param>
        /// <param name="showCount"></param>
        /// <returns></returns>
        private List<PagerData> CreateItemSource(int maxCount,int page,int showCount)
        {
            List<PagerData> itemSource = new List<PagerData>();
            // helldle is half the window, rounded down: showCount 10 gives 5, and showCount 7
            // gives 3.
            var helldle = showCount / 2;
            // When there are few pages, all of them are listed as 1..maxCount; zero or fewer pages
            // give an empty list.
            if (maxCount <= showCount)
            {
                for (int i = 1; i <= maxCount; i++)
                {
                    itemSource.Add(new PagerData(i, this));
                }
            }
            else if (maxCount > showCount && page <= helldle)
            {
                // Near the start: with 14 pages, a window of 10 and page 3 (3 <= 5), the list is
                // pages 1..10.
                for (int i = 1; i <= showCount; i++)
                {
                    itemSource.Add(new PagerData(i, this));
                }
            }
            else if (maxCount > showCount && maxCount - page < helldle)
            {
                // Near the end, fewer than helldle pages follow the current one. Page 12 of 14
                // (14-12=2 < 5) gives pages 5..14, again showCount items.
                for (int i = maxCount - showCount + 1; i <= maxCount; i++)
                {
                    itemSource.Add(new PagerData(i, this));
                }
            }
            else if (showCount % 2 == 0)
            {
                // Middle with an even window: the current page sits just left of centre. Page 7 of
                // 14 with a window of 10 gives pages 3..12, which is 2*helldle = 10 items. The
                // bounds use CurrentPage, which both callers pass in as page.
                for (int i = CurrentPage - helldle + 1; i <= CurrentPage + helldle; i++)
                {
                    itemSource.Add(new PagerData(i, this));
                }
            }
            else
            {
                // Middle with an odd window: the current page is centred. Page 7 of 14 with a
                // window of 7 (helldle 3) gives pages 4..10, which is 2*helldle+1 = 7 items.
                for (int i = CurrentPage - helldle; i <= CurrentPage + helldle; i++)
                {
                    itemSource.Add(new PagerData(i, this));
                }
            }
            return itemSource;
        }
        #endregion


        #region  Pager 按钮事件


        void _jumpButton_Click(object sender, RoutedEventArgs e)
        {
            var ret = 0;
            // Only a whole number from 1 to TotalPage, after trimming, is accepted. For example, "
            // 5 " goes to page 5, while "0", "abc" or 99 out of 14 pages are ignored without
            // feedback.
            if (int.TryParse(_jumpTextBox.Text.Trim(), out ret) && ret > 0 && ret <= TotalPage)
                CurrentPage = ret;
        }
        void _nextButton_Click(object sender, RoutedEventArgs e)
        {
            // Stops at the last page.
            if (CurrentPage < TotalPage)
                CurrentPage = CurrentPage + 1;
        }
        /// <summary>
        /// 下翻页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _nextpagerButton_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPage < TotalPage)
            {
                // Jumps a whole window forward, clamped to the last page: page 8 with a window of
                // 10 out of 14 pages gives 18, which is clamped to 14.
                var next = CurrentPage + ShowPageListCount;
                      CurrentPage = next > TotalPage ? TotalPage : next;
            }
        }
        void _endPageButton_Click(object sender, RoutedEventArgs e)
        {
            // No change when already on the last page.
            if (CurrentPage < TotalPage)
                CurrentPage = TotalPage;
        }
        void _firstButton_Click(object sender, RoutedEventArgs e)
        {
            // Written unconditionally. When the pager is already on page 1 the value does not
            // change, so no callback fires and PageChanged is not raised.
            CurrentPage = 1;
        }
        void _previousButton_Click(object sender, RoutedEventArgs e)
        {
            // Stops at page 1.
            if (CurrentPage > 1)
            {
                CurrentPage = CurrentPage - 1;
            }
        }
        #endregion

        /// <summary>
        /// 分页Pager属性数据修改后发生切换事件，并更改PagerIndexChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void PagerChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var curPager = sender as DataPagerControl;
            // Shared by CurrentPage, TotalPage, TotalCount and ShowPageListCount, all registered
            // with this control as owner type.
            curPager.UpdatePager();
        }
        /// <summary>
        /// 当数据仓库发生变化时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnDataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var curPager = sender as DataPagerControl;
            // A dependency property callback fires only when the value changes. If the pager is
            // already on page 1, a new data source therefore triggers no rebuild and no
            // PageChanged.
            curPager.CurrentPage = 1;
        }
    }

    /// <summary>
    /// 分页用显示数字的数据结构
    /// </summary>
    public class PagerData : INotifyPropertyChanged
    {
        /// <summary>
        /// The control notified when this item becomes selected; it may be null, and then selection
        /// only updates the flag.
        /// </summary>
        private DataPagerControl _owner;
        public PagerData(int i, DataPagerControl sender)
        {
            this.Page = i;
            this.IsSelected = false;
            _owner = sender;
        }
        public int Page { get; set; }
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    // The owner is told before the flag is stored. For a page other than the
                    // current one, the owner's CurrentPage change replaces the list with new
                    // items, so this item is then in a list the control no longer shows.
                    if (value&&_owner != null)//如果部位允许设置成true，切换PagerChanged事件
                    {
                        _owner.PagerIndexChanged(this.Page);
                    }
                    _isSelected = value;
                    // Notifies only on a real change, so each toggle produces one PropertyChanged.
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }
        #region INotifyPropertyChanged成员

        public event PropertyChangedEventHandler PropertyChanged;

        // 这个方法用于在运行时调用引发PropertyChanged事件。
        public void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the call does nothing.
            if (this.PropertyChanged !=null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
