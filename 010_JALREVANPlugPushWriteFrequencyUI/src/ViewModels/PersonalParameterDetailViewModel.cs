/*
 * Shows per-person device parameter records ten per page, filtered by SearchString, for a detail
 * view. A search, a page move or an InfoChange message each end in ShowItemsInPage. That method
 * queries PersonalParameterManager.Instance.SearchBy afresh, slices out the current page and
 * copies each record into a new item view model in the bound collection. CurrentIndex is clamped
 * to the range 1..MaxIndex, and MaxIndex is recomputed only when a non-empty page loads, so the
 * paging commands act on the page count from the last successful load.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using JALREVAN.Common;
using JALREVAN.Common.Consts;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace JALREVAN.Plug.PushWriteFrequency.UI.ViewModels
{
    /// <summary>
    /// 设备下发参数详情的ViewModel
    /// </summary>
    public class PersonalParameterDetailViewModel : ViewModelBase
    {
        // 每页最多可以显示的人员信息数量
        private const int PersonInfoShowPerPage = 10;

        /// <summary>
        /// Order matters: the collection must exist before ShowItemsInPage clears it, and
        /// CurrentIndex starts at 1, so the first page loads here.
        /// </summary>
        public PersonalParameterDetailViewModel()
        {
            IsBusy = false;
            // 初始化集合
            this.CurrentPersonalParameterItemList = new ObservableCollection<PersonalParameterDetailItemViewModel>();
            ShowItemsInPage();

            // 初始化命令
            this.SearchPersonalInfoCommand = new RelayCommand(OnSearch, CanSearch);
            this.GoPreviousPageCommand = new RelayCommand(OnGoPreviousPage, CanGoPreviousPage);
            this.GoNextPageCommand = new RelayCommand(OnGoNextPage, CanGoNextPage);

            // 注册人员信息更改时刷新页面的消息
            Messenger.Default.Register<bool>(this, (int)MessageConstDefinition.InfoChange, (e) =>
            {
                // If the refreshed list is empty, ShowItemsInPage returns before recomputing
                // MaxIndex, so this reset stops an old page count from lingering. The bool payload
                // is ignored.
                this.MaxIndex = 1;
                this.CurrentIndex = 1;
                ShowItemsInPage();
            });
        }


        /// <summary>
        /// 显示的人员信息
        /// </summary>
        public ObservableCollection<PersonalParameterDetailItemViewModel> CurrentPersonalParameterItemList { get; private set; }
        /// <summary>
        /// While a page loads, this is set to each added item in turn, so it ends on the page's
        /// last row. An empty result leaves the previous selection in place.
        /// </summary>
        private PersonalParameterDetailItemViewModel _selectedItem;
        public PersonalParameterDetailItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    RaisePropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// 搜索字符
        /// </summary>
        private string _searchString = string.Empty;
        public string SearchString
        {
            get { return _searchString; }
            set
            {
                if (_searchString != value)
                {
                    // Null is stored as an empty string, so SearchBy always receives a string.
                    // Changing the text does not reload anything; only the search command does.
                    _searchString = value ?? "";
                    RaisePropertyChanged("SearchString");
                }
            }
        }

        #region 公开成员

        /// <summary>
        /// 最大索引
        /// </summary>
        private int _maxIndex = 1;
        public int MaxIndex
        {
            get { return _maxIndex; }
            set
            {
                // Values below 1 become 1, so an empty result still counts as one page. This
                // setter notifies even when the value is unchanged.
                _maxIndex = value < 1 ? 1 : value;
                RaisePropertyChanged("MaxIndex");
            }
        }

        /// <summary>
        /// 当前索引
        /// </summary>
        private int _currentIndex = 1;
        public int CurrentIndex
        {
            get { return _currentIndex; }
            set
            {
                // Clamps to 1..MaxIndex: with MaxIndex 3, setting 4 stores 3 and setting 0 stores
                // 1. When both change, set MaxIndex first.
                _currentIndex = value < 1 ? 1 : value > this.MaxIndex ? this.MaxIndex : value;
                RaisePropertyChanged("CurrentIndex");
            }
        }

        /// <summary>
        /// 是否忙
        /// </summary>
        public bool IsBusy { get; set; }

        #endregion

        #region 翻页查询命令

        /// <summary>
        /// 搜索人员信息的命令
        /// </summary>
        public RelayCommand SearchPersonalInfoCommand { get; private set; }
        /// <summary>
        /// 转到上一页的命令
        /// </summary>
        public RelayCommand GoPreviousPageCommand { get; private set; }
        /// <summary>
        /// 转到下一页的命令
        /// </summary>
        public RelayCommand GoNextPageCommand { get; private set; }

        /// <summary>
        /// 搜索命令的方法
        /// </summary>
        private void OnSearch()
        {
            // Returns to page 1 before reloading, so a new filter starts from its first match.
            this.CurrentIndex = 1;
            this.ShowItemsInPage();
        }

        /// <summary>
        /// 转到上一页命令的方法
        /// </summary>
        private void OnGoPreviousPage()
        {
            CurrentIndex -= 1;
            ShowItemsInPage();
        }

        /// <summary>
        /// 转到下一页命令的方法
        /// </summary>
        private void OnGoNextPage()
        {
            // The clamp in CurrentIndex keeps this within MaxIndex; on the last page it reloads
            // the same page.
            CurrentIndex += 1;
            ShowItemsInPage();
        }

        #endregion

        /// <summary>
        /// 显示某一页的人员信息
        /// </summary>
        private void ShowItemsInPage()
        {
            // 先清空集合
            this.CurrentPersonalParameterItemList.Clear();

            // 计算当前页开始的设备下发参数数量
            int beginIndex = (CurrentIndex - 1) * PersonInfoShowPerPage;

            // 获取所有的设备下发参数信息，并搜索
            var personalParameterList = PersonalParameterManager.Instance.SearchBy(this.SearchString);

            // 无下发参数则直接返回空数据
            if (this.CurrentIndex < 1 || personalParameterList.Count < beginIndex + 1)
            {
                // The collection is already cleared, so returning here shows an empty page and
                // leaves MaxIndex unchanged. Example: with 25 records, page 4 gives beginIndex 30,
                // and 25 < 31.
                return;
            }

            // 获取当前页的设备下发参数
            int count = (personalParameterList.Count - beginIndex) < PersonInfoShowPerPage ? (personalParameterList.Count - beginIndex) : PersonInfoShowPerPage;


            // count is the smaller of the records left and 10. With 25 records on page 3,
            // beginIndex is 20, count is 5, and GetRange(20, 5) takes the last five.
            var personalParameterInPage = personalParameterList.GetRange(beginIndex, count);

            if (personalParameterInPage == null)
            {
                return;
            }

            //计算最大的页数
            this.MaxIndex = (int)Math.Ceiling(personalParameterList.Count / (double)PersonInfoShowPerPage);

            // 遍历并加入集合
            foreach (var item in personalParameterInPage)
            {
                // MaxIndex was just set to ceiling(Count / 10), so 25 records give 3 pages. The
                // item's Index comes from the record, not from its position on the page.
                PersonalParameterDetailItemViewModel itemToAdd = new PersonalParameterDetailItemViewModel()
                {
                    UserName = item.UserName,
                    UserNumber = item.UserNumber,
                    GroupCode = item.GroupCode,
                    GroupName = item.GroupName,
                    SerialNumber = item.SerialNumber,
                    Title = item.Title,
                    Level = item.Level,

                    PocUserName = item.PocUserName,
                    PocUserPassword = item.PocUserPassword,
                    PocDomain = item.PocDomain,
                    DEMUserName = item.DEMUserName,
                    DEMUserPassword = item.DEMUserPassword,
                    DEMDomain = item.DEMDomain,
                    Index = item.Index
                };
                this.CurrentPersonalParameterItemList.Add(itemToAdd);
                SelectedItem = itemToAdd;
            }
        }

        /// <summary>
        /// 能否前往上一页的警员信息
        /// </summary>
        /// <returns></returns>
        private bool CanGoPreviousPage()
        {
            return CurrentIndex > 1;
        }

        /// <summary>
        /// 能否前往下一页的警员信息
        /// </summary>
        /// <returns></returns>
        private bool CanGoNextPage()
        {
            // Returns false on the last page, including when MaxIndex stayed at 1 after an empty
            // result.
            return CurrentIndex < MaxIndex;
        }

        /// <summary>
        /// 能否进行查询
        /// </summary>
        /// <returns></returns>
        private bool CanSearch()
        {
            // Checks the unfiltered list, so search stays enabled when the current filter matches
            // nothing and is disabled only when no records exist.
            return PersonalParameterManager.Instance.PersonalParameterList.Count > 0;
        }
    }
}
