/*
 * Backs a batch user-setting view that imports user rows from an Excel sheet into an unwritten
 * list, tracks which users have been written, and pages both lists five rows at a time.
 * OnLoadedUsersAsync has to run first: it stores the model name, model number and config version,
 * which decide the visible columns and how sheet columns map to UserModel fields, and then reloads
 * both lists from local storage. Import replaces the unwritten list and saves it. Messenger
 * handlers registered in the constructor add users to the written list, remove them from the
 * unwritten list, update write status and refresh status text. After most list changes, that
 * list's page counters and its "(count)" title are recomputed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using JALREVAN.Common;
using JALREVAN.Common.Models.RecorderData;
using JALREVAN.Language.LanguageHelper;
using System.Data;
using System.Threading.Tasks;
using DotNet.Office.Win;
using JALREVAN.Plug.RecorderSetting.UI.Extensions;
using JALREVAN.Plug.RecorderSetting.UI.Models;
using System.Windows.Forms;

namespace JALREVAN.Plug.RecorderSetting.ViewModels
{
    /// <summary>
    /// Holds two matching sets of state: one for unwritten users (CurrentPage, TotalPage,
    /// TotalCount, UnWriteUserTitle) and one for written users (the members ending in 2, plus
    /// WriteUserTitle).
    /// </summary>
    public class BatchUserSettingViewModel : ViewModelBase
    {
        #region Field

        /// <summary>
        /// Paging state for the unwritten list; once UpdateUnWritedPageControl has run, CurrentPage
        /// starts at 1.
        /// </summary>
        private int _currentPage = 1;

        private int _totalPage = 1;

        private int _totalCount = 1;

        private int _showPageListCount = 5;

        /// <summary>
        /// The same paging state, kept for the written list.
        /// </summary>
        private int _currentPage2 = 1;

        private int _totalPage2 = 1;

        private int _totalCount2 = 1;

        private int _showPageListCount2 = 5;

        /// <summary>
        /// Column visibility flags. OnLoadedUsersAsync overwrites BTName, WLanName, Position and
        /// Rank, while WLanPassword keeps its initial true in the code shown.
        /// </summary>
        private bool isShowBTName = true;

        private bool isShowWLanName = true;

        private bool isShowWLanPassword = true;

        private bool isShowPosition = false;

        private bool isShowRank = false;

        /// <summary>
        /// Counts shown beside the list headers; every assignment in this class formats them as
        /// "(N)" from the current list size.
        /// </summary>
        private string unWriteUserTitle = "(0)";

        private string writeUserTitle = "(0)";
        #endregion

        #region Property

        /// <summary>
        /// Model名称
        /// </summary>
        public string ModelName { get; private set; }

        /// <summary>
        /// Model号
        /// </summary>
        public string ModelNumber { get; private set; }
     
        /// <summary>
        /// 配置版本号
        /// </summary>
        public string ConfigVersion { get; private set; }

        /// <summary>
        /// Each setter raises change notification only when the value differs, which is why the
        /// page-update methods zero the values before assigning the real ones.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    RaisePropertyChanged("CurrentPage");
                }
            }
        }

        public int TotalPage
        {
            get
            {
                return _totalPage;
            }
            set
            {
                if (_totalPage != value)
                {
                    _totalPage = value;
                    RaisePropertyChanged("TotalPage");
                }
            }
        }

        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    RaisePropertyChanged("TotalCount");
                }
            }
        }

        public int ShowPageListCount
        {
            get
            {
                return _showPageListCount;
            }
            set
            {
                if (_showPageListCount != value)
                {
                    _showPageListCount = value;
                    RaisePropertyChanged("ShowPageListCount");
                }
            }
        }

        public int CurrentPage2
        {
            get
            {
                return _currentPage2;
            }
            set
            {
                if (_currentPage2 != value)
                {
                    _currentPage2 = value;
                    RaisePropertyChanged("CurrentPage2");
                }
            }
        }

        public int TotalPage2
        {
            get
            {
                return _totalPage2;
            }
            set
            {
                if (_totalPage2 != value)
                {
                    _totalPage2 = value;
                    RaisePropertyChanged("TotalPage2");
                }
            }
        }

        public int TotalCount2
        {
            get
            {
                return _totalCount2;
            }
            set
            {
                if (_totalCount2 != value)
                {
                    _totalCount2 = value;
                    RaisePropertyChanged("TotalCount2");
                }
            }
        }

        public int ShowPageListCount2
        {
            get
            {
                return _showPageListCount2;
            }
            set
            {
                if (_showPageListCount2 != value)
                {
                    _showPageListCount2 = value;
                    RaisePropertyChanged("ShowPageListCount2");
                }
            }
        }

        public bool IsShowBTName
        {
            get { return isShowBTName; }
            set
            {
                if (isShowBTName != value)
                {
                    isShowBTName = value;
                    RaisePropertyChanged("IsShowBTName");
                }
            }
        }

        public bool IsShowWLanName
        {
            get { return isShowWLanName; }
            set
            {
                if (isShowWLanName != value)
                {
                    isShowWLanName = value;
                    RaisePropertyChanged("IsShowWLanName");
                }
            }
        }

        public bool IsShowWLanPassword
        {
            get { return isShowWLanPassword; }
            set
            {
                if (isShowWLanPassword != value)
                {
                    isShowWLanPassword = value;
                    RaisePropertyChanged("IsShowWLanPassword");
                }
            }
        }

        public bool IsShowPosition
        {
            get { return isShowPosition; }
            set
            {
                if (isShowPosition!=value)
                {
                    isShowPosition = value;
                    RaisePropertyChanged("IsShowPosition");
                }
            }
        }

        public bool IsShowRank
        {
            get { return isShowRank; }
            set
            {
                if (isShowRank!=value)
                {
                    isShowRank = value;
                    RaisePropertyChanged("IsShowRank");
                }
            }
        }

        public string UnWriteUserTitle
        {
            get { return unWriteUserTitle; }
            set
            {
                if (unWriteUserTitle != value)
                {
                    unWriteUserTitle = value;
                    RaisePropertyChanged("UnWriteUserTitle");
                }
            }
        }

        public string WriteUserTitle
        {
            get { return writeUserTitle; }
            set
            {
                if (writeUserTitle != value)
                {
                    writeUserTitle = value;
                    RaisePropertyChanged("WriteUserTitle");
                }
            }
        }

        /// <summary>
        /// 未写入用户集合
        /// </summary>
        public ObservableCollection<UserModel> UnWritedUsers { get; set; }

        /// <summary>
        /// 已写入用户集合
        /// </summary>
        public ObservableCollection<UserModel> WritedUsers { get; set; }

        /// <summary>
        /// Wrapper that UserConfigOperation saves; its UserModels list is rebuilt from the current
        /// unwritten users before each save.
        /// </summary>
        public UserModelCollection LocalUnWritedUserCollection { get; set; }

        /// <summary>
        /// Filled from storage in OnLoadedUsersAsync; nothing in this class saves it.
        /// </summary>
        public UserModelCollection LocalWritedUserCollection { get; set; }

        #endregion

        #region Command

        /// <summary>
        /// 导入用户文件
        /// </summary>
        public RelayCommand ImportUsersCommand { get; private set; }
        #endregion

        /// <summary>
        /// Creates empty collections so the view can bind before any load, then registers four
        /// messenger handlers keyed by MessageTokens; they stay registered until Cleanup.
        /// </summary>
        public BatchUserSettingViewModel()
        {
            LocalUnWritedUserCollection = new UserModelCollection();
            LocalWritedUserCollection = new UserModelCollection();
            UnWritedUsers = new ObservableCollection<UserModel>();
            WritedUsers = new ObservableCollection<UserModel>();

            ImportUsersCommand = new RelayCommand(OnImportUsersCommand);

            //添加到已写入
            Messenger.Default.Register<UserModel>(this, MessageTokens.UserReadyToWrite, (userModel) =>
            {
                // If WritedUsers was set to null from outside, a new collection is created holding
                // only the incoming user.
                if (WritedUsers == null)
                {
                    WritedUsers = new ObservableCollection<UserModel>();
                    WritedUsers.Add(userModel);
                }
                else
                {
                    if (WritedUsers.Count != 0)
                    {
                        // Only a user with the same UserNo is replaced. The first match is removed
                        // and the incoming object appended, so a rewritten user moves to the end:
                        // [A,B,C] receiving a new B becomes [A,C,B].
                        List<UserModel> olds = WritedUsers.Where(u => u.UserNo.Equals(userModel.UserNo)).ToList();
                        if (olds.Count > 0)
                        {
                            foreach (UserModel oldUser in WritedUsers)
                            {
                                if (oldUser.UserNo == userModel.UserNo)
                                {
                                    UserModel deleteUser = oldUser;
                                    WritedUsers.Remove(deleteUser);
                                    // The break is required, because continuing the foreach after
                                    // Remove would throw for a collection modified during
                                    // enumeration.
                                    break;
                                }
                            }
                        }
                    }
                    // Appended in every case, so the list grows by one unless an entry with the
                    // same number was removed first.
                    WritedUsers.Add(userModel);
                }

                WriteUserTitle = "(" + WritedUsers.Count + ")";


                // Recomputes the written-list page totals and resets that list to page 1.
                UpdateWritedPageControl();
            });

            //从未写入删除
            Messenger.Default.Register<string>(this, MessageTokens.DeleteUser, async userNo =>
            {
                // A null or empty user number does nothing, not even a save or a title update.
                if (!string.IsNullOrEmpty(userNo))
                {
                    if (UnWritedUsers != null && UnWritedUsers.Count > 0)
                    {
                        UserModel deleteUser =
                            UnWritedUsers.FirstOrDefault(u => u.UserNo.Equals(userNo));
                        if (deleteUser != null)
                        {
                            // Removal goes through the application Dispatcher, so the bound
                            // collection is changed on the UI thread whichever thread sent the
                            // message.
                            System.Windows.Application.Current.Dispatcher.Invoke((Action)(()
                                => this.UnWritedUsers.Remove(deleteUser)));
                        }
                    }

                    // The title is refreshed even when no matching user was found.
                    UnWriteUserTitle = "(" + this.UnWritedUsers.Count + ")";

                    //存储未写入用户信息到文件
                    if (this.LocalUnWritedUserCollection == null)
                    {
                        this.LocalUnWritedUserCollection = new UserModelCollection();
                    }
                    // Saves the shortened list so that a later OnLoadedUsersAsync does not bring
                    // the deleted user back.
                    this.LocalUnWritedUserCollection.UserModels = this.UnWritedUsers.ToList();
                    await UserConfigOperation.Instance.SaveLocalunwriteUsersAsync(this.LocalUnWritedUserCollection);
                    UpdateUnWritedPageControl();
                }
            });

            // Copies only WriteStatus onto the first unwritten user with the same UserNo; list
            // membership is unchanged and nothing is saved.
            Messenger.Default.Register<UserModel>(this, MessageTokens.UpdateWriteUserStatus, (userModel) =>
            {
                if (UnWritedUsers != null && UnWritedUsers.Count > 0)
                {
                    List<UserModel> olds = UnWritedUsers.Where(u => u.UserNo.Equals(userModel.UserNo)).ToList();
                    if (olds.Count > 0)
                    {
                        olds[0].WriteStatus = userModel.WriteStatus;
                    }
                }
            });

            //更新界面表格行写入状态文本
            Messenger.Default.Register<string>(this, MessageTokens.ChangeLanguage, e =>
            {
                // Refreshes the localized status text using each WriteStatus enum name as the
                // language key; users in the written list are not refreshed.
                foreach (UserModel userModel in this.UnWritedUsers)
                {
                    userModel.WriteStatusText = LanguageReader.GetValue(userModel.WriteStatus.ToString());
                }

            });
        }

        /// <summary>
        /// Stores the device identity used later by DataTableToUserModels, chooses column
        /// visibility, then reloads both lists from storage. Any exception, including Substring on
        /// a model number shorter than ten characters, is logged as a warning, and the remaining
        /// steps are skipped.
        /// </summary>
        public async Task OnLoadedUsersAsync(string modelName,string modelNumber,string configVersion)
        {
            try
            {
                    this.ModelName = modelName;
                    this.ModelNumber = modelNumber;
                    this.ConfigVersion = configVersion;

                    //判断修改列标题
                    if (this.ModelName.ToUpper().Equals("VM550D(L)") || this.ModelName.ToUpper().Equals("DSJ-HYTH5A1(L)"))
                    {
                        this.IsShowBTName = false;
                        this.IsShowWLanName = false;
                        this.IsShowPosition = false;
                        this.IsShowRank = false;
                    }
                    else if (modelNumber.Equals("75P00900-SAA00IWW0AA0JM0EWYLA0CYC40000000-B0500000"))
                    {
                        this.IsShowBTName = true;
                        this.IsShowWLanName = false;
                        this.IsShowPosition = true;
                        this.IsShowRank = true;
                    }
                    else if (modelNumber.Substring(9,1)=="S"&&ConfigVersion.CompareTo("V2.2.03.000")>=0)
                    {
                        this.IsShowBTName = true;
                        this.IsShowWLanName = false;
                        this.IsShowPosition = true;
                        this.IsShowRank = true;
                    }
                    else if (modelNumber.Substring(9, 1) == "F" && ConfigVersion.CompareTo("V2.5.03.000") >= 0)
                    {
                        this.IsShowBTName = true;
                        this.IsShowWLanName = true;
                        this.IsShowPosition = true;
                        this.IsShowRank = true;
                    }
                    else
                    {
                        // Default layout: BT and WLAN name columns shown, position and rank
                        // hidden.
                        this.IsShowBTName = true;
                        this.IsShowWLanName = true;
                        this.IsShowPosition = false;
                        this.IsShowRank = false;
                    }

                    //获取LocalUnWritedUserCollection
                    this.LocalUnWritedUserCollection = await UserConfigOperation.Instance.GetLocalunwriteUsersAsync();

                    //添加到未写入集合
                    this.UnWritedUsers.Clear();
                    // A null result from storage leaves the unwritten list empty and its title
                    // "(0)".
                    if (this.LocalUnWritedUserCollection != null)
                    {
                        this.LocalUnWritedUserCollection.UserModels.ForEach(u => this.UnWritedUsers.Add(u));
                    }

                    this.UnWriteUserTitle = "(" + this.UnWritedUsers.Count + ")";

                    //获取LocalWritedUserCollection
                    this.LocalWritedUserCollection = await UserConfigOperation.Instance.GetLocalwriteUsersAsync();
                    //添加到已写入集合
                    this.WritedUsers.Clear();

                    // The written list is filled only when storage returned a wrapper holding at
                    // least one user.
                    if (this.LocalWritedUserCollection != null && this.LocalWritedUserCollection.UserModels != null && this.LocalWritedUserCollection.UserModels.Any())
                    {
                        this.LocalWritedUserCollection.UserModels.ForEach(u => this.WritedUsers.Add(u));
                    }
                    this.WriteUserTitle = "(" + this.WritedUsers.Count + ")";

                    // Page counters are refreshed last, after both lists hold their final
                    // contents.
                    UpdateUnWritedPageControl();
                    UpdateWritedPageControl();
            }
            catch (Exception ex)
            {
                LogHelper.Warn(ex.ToString());
            }
        }

        /// <summary>
        /// 导入未写入用户
        /// </summary>
        private async void OnImportUsersCommand()
        {
            string filePath = string.Empty;
            // Settings are read from the config file beside this plugin's own assembly (the
            // assembly path plus ".config"), opened directly through a mapped configuration.
            string path = string.Format("{0}.config", this.GetType().Assembly.Location);
            if (!File.Exists(path))
            {
                // Import stops here, before any dialog opens, when that config file is absent.
                throw new FileNotFoundException("Can't find the config file");
            }
            var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = path };
            var cfg = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

            var ofd = new OpenFileDialog();
            ofd.Title = LanguageReader.GetValue("ChooseFile");
            ofd.Filter = "Excel File(*.xls;*.xlsx)|*.xls;*.xlsx";
            // The last folder used is remembered under UserTemplatePath, and the key has to exist
            // because its Value is read directly. An empty or missing folder falls back to
            // plug\UserTemplate under the application base.
            string initialDirectory = cfg.AppSettings.Settings["UserTemplatePath"].Value;
            if (string.IsNullOrEmpty(initialDirectory) || !Directory.Exists(initialDirectory))
            {
                ofd.InitialDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "plug\\UserTemplate");
            }
            else
            {
                ofd.InitialDirectory = initialDirectory;
            }

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                filePath = ofd.FileName;
                // The chosen folder is saved before the file is read, so the next dialog opens
                // there even if this import fails.
                cfg.AppSettings.Settings["UserTemplatePath"].Value = System.IO.Path.GetDirectoryName(filePath);
                cfg.Save();

                DataTable dt = null;
                try {
                    if (File.Exists(filePath))
                    {
                        // The extension check is case-sensitive: only exactly ".xls" goes to the
                        // XLS reader, and ".XLS" or any other extension goes to the XLSX reader.
                        if (System.IO.Path.GetExtension(filePath).Equals(".xls"))
                        {
                            dt = NpoiExcelExportHelper.ExcelToTableForXLS(filePath);
                        }
                        else
                        {
                            dt = NpoiExcelExportHelper.ExcelToTableForXLSX(filePath);
                        }
                    }
                }
                catch(IOException)
                {
                    // Only IOException is caught here. It shows the user-file confirmation message
                    // and ends the import without touching the lists.
                    DialogMessage dialogMessage = new DialogMessage(LanguageReader.GetValue("ConfirmUserFileTip"), null) { Icon = MessageBoxImage.Warning };
                    Messenger.Default.Send(dialogMessage, MessageTokens.ShowMessageBox);
                    return;
                }

                // A file that vanished before reading leaves dt null, so it lands here with the
                // empty-file warning, the same as a sheet with no rows.
                if (dt == null || dt.Rows.Count == 0)
                {
                    DialogMessage dialogMessage = new DialogMessage(LanguageReader.GetValue("UserFileEmpty"), null) { Icon = MessageBoxImage.Warning };
                    Messenger.Default.Send(dialogMessage, MessageTokens.ShowMessageBox);
                    return;
                }

                // Rows are mapped before validation, and the mapping depends on ModelNumber,
                // ModelName and ConfigVersion set by OnLoadedUsersAsync.
                IList<UserModel> userModels = this.DataTableToUserModels(dt);
                if (userModels == null || userModels.Count == 0)
                {
                    // An empty mapping ends the import silently, with no message and no page
                    // refresh.
                    return;
                }
                // Every row is validated first, and duplicates are checked only when all rows
                // passed. A file with both kinds of error therefore reports the general import
                // failure, not the repeat.
                bool isDataValidate = this.CheckUserModels(userModels);

                bool isRepeatUserNo = false;
                if (isDataValidate)
                {
                    // Any UserNo appearing two or more times rejects the whole file; numbers 01,
                    // 02, 01 produce one group of two.
                    var repeatGroups = userModels.GroupBy(n => n.UserNo).Where(g => g.Count() >= 2);
                    if (repeatGroups.Count() > 0)
                    {
                        isDataValidate = false;
                        isRepeatUserNo = true;
                        LogHelper.Warn("Repeat UserNo!");
                    }
                }

                if (isDataValidate)
                {
                    //添加到未写入集合
                    this.UnWritedUsers.Clear();
                    // The previous unwritten list is replaced, not merged, and every imported user
                    // starts as Unwritten. The same objects are saved below, so the stored copy
                    // carries that status too.
                    userModels.ToList().ForEach(u =>
                    {
                        u.WriteStatus = UserWriteStatus.Unwritten;
                        this.UnWritedUsers.Add(u);
                    });

                    this.UnWriteUserTitle = "(" + this.UnWritedUsers.Count + ")";

                    //存储未写入用户信息到文件
                    if (this.LocalUnWritedUserCollection == null)
                    {
                        this.LocalUnWritedUserCollection = new UserModelCollection();
                    }
                    this.LocalUnWritedUserCollection.UserModels = userModels.ToList();
                    // Saving here lets OnLoadedUsersAsync restore this list on the next load.
                    await UserConfigOperation.Instance.SaveLocalunwriteUsersAsync(this.LocalUnWritedUserCollection);
                }
                else
                {
                    // On rejection nothing is changed or saved, and the existing unwritten list
                    // stays as it was.
                    if (isRepeatUserNo)
                    {
                        DialogMessage dialogMessage = new DialogMessage(LanguageReader.GetValue("UserFileRepeat"), null) { Icon = MessageBoxImage.Warning };
                        Messenger.Default.Send(dialogMessage, MessageTokens.ShowMessageBox);
                    }
                    else
                    {
                        DialogMessage dialogMessage = new DialogMessage(LanguageReader.GetValue("ImportFailedTip"), null) { Icon = MessageBoxImage.Warning };
                        Messenger.Default.Send(dialogMessage, MessageTokens.ShowMessageBox);
                    }
                }

                // Runs after both success and rejection, resetting the unwritten list to page 1.
                this.UpdateUnWritedPageControl();

            }
        }

        /// <summary>
        /// Maps each row by column position: 0 user name, 1 user number, 2 unit name, 3 unit
        /// number, 4 WLAN name, 5 WLAN password, 6 BT name, 7 position, 8 rank. The device identity
        /// decides which columns are read; unread WLAN and BT values come from ModelName or a
        /// literal. Every cell goes through ToString, so a DBNull cell becomes an empty string.
        /// </summary>
        private IList<UserModel> DataTableToUserModels(DataTable dt)
        {
            if (dt == null)
            {
                return null;
            }

            List<UserModel> userModels = new List<UserModel>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Two specific model numbers read only columns 0 to 3, and both WLAN name and BT
                // name take ModelName.
                if(this.ModelNumber.Equals("59P6P000-MAA0BC0000A0FB0B0000000000000000-00000000") || this.ModelNumber.Equals("50P6P000-MAA0BC0000A0FB0B0000000000000000-00000000"))
                {
                    userModels.Add(
                        new UserModel { ModelNumber = this.ModelNumber, UserName = dt.Rows[i][0].ToString(), UserNo = dt.Rows[i][1].ToString(), UnitName = dt.Rows[i][2].ToString(), UnitNo = dt.Rows[i][3].ToString(), WLANName = this.ModelName, WLANPassword = "12345678", BTName = this.ModelName });
                }
                else if (this.ModelNumber.Equals("75P00900-SAA00IWW0AA0JM0EWYLA0CYC40000000-B0500000"))
                {
                    userModels.Add(
                        new UserModel { ModelNumber = this.ModelNumber, UserName = dt.Rows[i][0].ToString(), UserNo = dt.Rows[i][1].ToString(), UnitName = dt.Rows[i][2].ToString(), UnitNo = dt.Rows[i][3].ToString(), WLANName = this.ModelName, WLANPassword = "12345678", BTName = dt.Rows[i][6].ToString(), Position = dt.Rows[i][7].ToString(), Rank = dt.Rows[i][8].ToString() });
                }
                else if (this.ModelNumber.Substring(9, 1) == "S" && this.ConfigVersion.CompareTo("V2.2.03.000") >= 0)
                {
                    userModels.Add(
                        new UserModel { ModelNumber = this.ModelNumber, UserName = dt.Rows[i][0].ToString(), UserNo = dt.Rows[i][1].ToString(), UnitName = dt.Rows[i][2].ToString(), UnitNo = dt.Rows[i][3].ToString(), WLANName = this.ModelName, WLANPassword = "12345678", BTName = dt.Rows[i][6].ToString(), Position = dt.Rows[i][7].ToString(), Rank = dt.Rows[i][8].ToString() });
                }
                else if (this.ModelNumber.Substring(9, 1) == "F" && this.ConfigVersion.CompareTo("V2.5.03.000") >= 0)
                {
                    userModels.Add(
                        new UserModel { ModelNumber = this.ModelNumber, UserName = dt.Rows[i][0].ToString(), UserNo = dt.Rows[i][1].ToString(), UnitName = dt.Rows[i][2].ToString(), UnitNo = dt.Rows[i][3].ToString(), WLANName = dt.Rows[i][4].ToString(), WLANPassword = dt.Rows[i][5].ToString(), BTName = dt.Rows[i][6].ToString(), Position = dt.Rows[i][7].ToString(), Rank = dt.Rows[i][8].ToString() });
                }
                else
                {
                    // Any other model reads columns 0 to 6, and Position and Rank stay unset.
                    userModels.Add(
                        new UserModel { ModelNumber = this.ModelNumber, UserName = dt.Rows[i][0].ToString(), UserNo = dt.Rows[i][1].ToString(), UnitName = dt.Rows[i][2].ToString(), UnitNo = dt.Rows[i][3].ToString(), WLANName = dt.Rows[i][4].ToString(), WLANPassword = dt.Rows[i][5].ToString(), BTName = dt.Rows[i][6].ToString() });
                }
            }
            return userModels;
        }

        /// <summary>
        /// Checks every row rather than stopping at the first failure, so the log lists all bad
        /// rows. The index is 1-based: the third row logs as Raw3.
        /// </summary>
        private bool CheckUserModels(IList<UserModel> userModels)
        {
            bool check = true;
            int index = 0;
            foreach (UserModel userModel in userModels)
            {
                index++;
                if (!userModel.Validate())
                {
                    string errorInfo = string.Format("Import Raw{0} data error:{1}", index, GetErrorMessage(userModel));
                    LogHelper.Warn(errorInfo);
                    check = false;
                }
            }
            return check;
        }

        /// <summary>
        /// Builds one line from the model's per-field messages. The indexer is asked for each field
        /// name, and only non-empty results are appended as "Field:message;".
        /// </summary>
        private string GetErrorMessage(UserModel userModel)
        {
            StringBuilder builder = new StringBuilder();
            if (!string.IsNullOrEmpty(userModel["UserName"]))
            {
                builder.Append("UserName:" + userModel["UserName"] + ";");
            }

            if (!string.IsNullOrEmpty(userModel["UserNo"]))
            {
                builder.Append("UserNo:" + userModel["UserNo"] + ";");
            }

            if (!string.IsNullOrEmpty(userModel["UnitName"]))
            {
                builder.Append("UnitName:" + userModel["UnitName"] + ";");
            }

            if (!string.IsNullOrEmpty(userModel["UnitNo"]))
            {
                builder.Append("UnitNo:" + userModel["UnitNo"] + ";");
            }

            if (!string.IsNullOrEmpty(userModel["Position"]))
            {
                builder.Append("Position:" + userModel["Position"] + ";");
            }

            if (!string.IsNullOrEmpty(userModel["Rank"]))
            {
                builder.Append("Rank:" + userModel["Rank"] + ";");
            }

            if (!string.IsNullOrEmpty(userModel["WLANName"]))
            {
                builder.Append("WLANName:" + userModel["WLANName"] + ";");
            }

            if (!string.IsNullOrEmpty(userModel["WLANPassword"]))
            {
                builder.Append("WLANPassword:" + userModel["WLANPassword"] + ";");
            }

            if (!string.IsNullOrEmpty(userModel["BTName"]))
            {
                builder.Append("BTName:" + userModel["BTName"] + ";");
            }
            return builder.ToString();
        }

        private void UpdateUnWritedPageControl()
        {
            //更新未写入用户分页列表
            CurrentPage = 0;
            // Zeroing first makes each setter see a change and raise its notification even when
            // the count is unchanged, so the pager redraws and returns to page 1.
            TotalCount = 0;
            TotalPage = 0;
            TotalCount = this.UnWritedUsers.Count;
            // Five rows per page, rounded up: 12 users give 2 + 1 = 3 pages, 10 give exactly 2,
            // and 0 give 0 pages while CurrentPage is still set to 1.
            TotalPage = (TotalCount / 5) + (TotalCount % 5 == 0 ? 0 : 1);
            CurrentPage = 1;
        }

        private void UpdateWritedPageControl()
        {
            //更新已写入用户分页列表
            CurrentPage2 = 0;
            // The same reset-then-assign order, applied to the written list.
            TotalCount2 = 0;
            TotalPage2 = 0;
            TotalCount2 = this.WritedUsers.Count;
            // Uses the same five-per-page rounding: 7 written users give 1 + 1 = 2 pages.
            TotalPage2 = (TotalCount2 / 5) + (TotalCount2 % 5 == 0 ? 0 : 1);
            CurrentPage2 = 1;
        }

        /// <summary>
        /// Detaches the four handlers registered in the constructor, using the same message types
        /// and tokens, so messages sent after cleanup no longer reach this instance.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            Messenger.Default.Unregister<UserModel>(this, MessageTokens.UserReadyToWrite);
            Messenger.Default.Unregister<string>(this, MessageTokens.DeleteUser);
            Messenger.Default.Unregister<UserModel>(this, MessageTokens.UpdateWriteUserStatus);
            Messenger.Default.Unregister<string>(this, MessageTokens.ChangeLanguage);
        }
    }
}
