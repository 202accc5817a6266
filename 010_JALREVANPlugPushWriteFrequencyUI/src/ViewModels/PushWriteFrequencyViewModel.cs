/*
 * Pushes per-user and shared settings to each connected recorder and shows one row per device,
 * keyed by serial number. Rows in CurrentDeviceInfoList come from the devices present at
 * construction and from later USB link events. Their user fields come from
 * PersonalParameterManager and are refilled after an Excel import or any string message sent with
 * token 4. The import and download commands share the isBusy flag. The push command is enabled by
 * CanPushWriteFrequency, based on the loaded file paths and the rows' user names. Pushing runs one
 * device at a time, writing personal data and then public data, and stamps each row's status and
 * finish time.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.ServiceLocation;
using JALREVAN.Common;
using JALREVAN.Common.Models.RecorderData;
using JALREVAN.Language.LanguageHelper;
using JALREVAN.Plug.PushWriteFrequency.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;

namespace JALREVAN.Plug.PushWriteFrequency.UI.ViewModels
{
    public class PushWriteFrequencyViewModel : ViewModelBase
    {
        /// <summary>
        /// Set while an import or download runs, so a second click returns at once. CanImport,
        /// CanDownLoad and CanPushWriteFrequency read it, so WPF disables the bound buttons while
        /// it is set.
        /// </summary>
        bool isBusy = false;
        
        /// <summary>
        /// 设备
        /// </summary>
        /// <value>
        /// The current device information list.
        /// </value>
        public ObservableCollection<PushWriteFrequencyItemViewModel> CurrentDeviceInfoList { get; private set; }

        /// <summary>
        /// 选定的设备
        /// </summary>
        /// <value>
        /// The selected device information.
        /// </value>
        public PushWriteFrequencyItemViewModel SelectedDeviceInfo { get; set; }

        /// <summary>
        /// Assigned only after RecorderOperation accepts the chosen .tpl file, so a non-empty value
        /// means a template was loaded. CanPushWriteFrequency also checks that the file still
        /// exists on disk.
        /// </summary>
        private string _publicParametersTemplateFilePath = string.Empty;
        /// <summary>
        /// 公共参数文件
        /// </summary>
        /// <value>
        /// The public parameters template file path.
        /// </value>
        public string PublicParametersTemplateFilePath
        {
            get { return _publicParametersTemplateFilePath; }
            set
            {
                if (_publicParametersTemplateFilePath != value)
                {
                    _publicParametersTemplateFilePath = value;
                    RaisePropertyChanged("PublicParametersTemplateFilePath");
                }
            }
        }

        /// <summary>
        /// Assigned only after an Excel file was read successfully. OnDeviceLinked and
        /// CanPushWriteFrequency treat an existing file here as "personal data loaded", which
        /// decides whether an unmatched row shows the UserInfoLost message.
        /// </summary>
        private string _personalParametersFilePath = string.Empty;
        /// <summary>
        /// 个人参数文件
        /// </summary>
        /// <value>
        /// The personal parameters file path.
        /// </value>
        public string PersonalParametersFilePath
        {
            get { return _personalParametersFilePath; }
            set 
            {
                if (_personalParametersFilePath != value)
                {
                    _personalParametersFilePath = value;
                    RaisePropertyChanged("PersonalParametersFilePath");
                }
            }
        }

        /// <summary>
        /// Gets the personal parameters template path.
        /// </summary>
        /// <value>
        /// The personal parameters template path.
        /// </value>
        private string PersonalParametersTemplatePath
        {
            // Picks the bundled Excel template under plug\UserTemplate in the application folder.
            // "zh-CN" gets the Chinese file; every other language, including an unknown one, gets
            // the en-US file.
            get
            {
                string lang = LanguageReader.CurrentLanguage;
                switch (lang)
                {
                    case "zh-CN":
                        return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plug\\UserTemplate", "Template_PersonalParams_zh-CN.xls");
                    default:
                        return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plug\\UserTemplate", "Template_PersonalParams_en-US.xls");
                }
            }
        }

        /// <summary>
        /// Gets the PushWriteFrequency command.
        /// </summary>
        /// <value>
        /// The PushWriteFrequency command.
        /// </value>
        public RelayCommand PushWriteFrequencyCommand { get; private set; }

        /// <summary>
        /// Gets the ShowManagement command.
        /// </summary>
        /// <value>
        /// The ShowManagement command.
        /// </value>
        public RelayCommand ShowManagementCommand { get; private set; }

        /// <summary>
        /// Gets the ImportPublicParametersTemplate command.
        /// </summary>
        /// <value>
        /// The ImportPublicParametersTemplate command.
        /// </value>
        public RelayCommand ImportPublicParametersTemplateCommand { get; private set; }

        /// <summary>
        /// Gets the ImportPersonalParametersFile command.
        /// </summary>
        /// <value>
        /// The ImportPersonalParametersFile command.
        /// </value>
        public RelayCommand ImportPersonalParametersFileCommand { get; private set; }

        /// <summary>
        /// Gets the DownloadPersonalParametersTemplate command.
        /// </summary>
        /// <value>
        /// The DownloadPersonalParametersTemplate command.
        /// </value>
        public RelayCommand DownloadPersonalParametersTemplateCommand { get; private set; }

        /// <summary>
        /// Gets the ReviewPersonalParameters command.
        /// </summary>
        /// <value>
        /// The ReviewPersonalParameters command.
        /// </value>
        public RelayCommand ReviewPersonalParametersCommand { get; private set; }

        public RelayCommand BackToMainViewCommand { get; private set; }

        /// <summary>
        /// The single detail window. OnShowManagement reuses it while it is open and builds a new
        /// one after OnFormClosed has set isWindowClosed, because a closed WPF window cannot be
        /// shown again.
        /// </summary>
        private PersonalParameterDetailView _managementWindow = null;
        private bool isWindowClosed = false;

        /// <summary>
        /// Serialises the duplicate check and the add in OnDeviceLinked against the row refresh in
        /// ReflushPersonnalParameterForDevices, which may be reached from different threads.
        /// </summary>
        private object _lockObj = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="PushWriteFrequencyViewModel" /> class.
        /// </summary>
        public PushWriteFrequencyViewModel()
        {
            CurrentDeviceInfoList = new ObservableCollection<PushWriteFrequencyItemViewModel>();

            PushWriteFrequencyCommand = new RelayCommand(OnPushWriteFrequency, CanPushWriteFrequency);
            ReviewPersonalParametersCommand = new RelayCommand(OnShowManagement);
            ImportPublicParametersTemplateCommand = new RelayCommand(OnImportPublicParametersTemplate, CanImport);
            ImportPersonalParametersFileCommand = new RelayCommand(OnImportPersonalParametersFile, CanImport);
            DownloadPersonalParametersTemplateCommand = new RelayCommand(OnDownloadPersonalParametersTemplate, CanDownLoad);
            BackToMainViewCommand = new RelayCommand(OnBackToMainView);

            // Subscribed before LoadCurrentDevices, so a device linked during the initial scan is
            // not missed. If it is reported both ways, the serial-number check in OnDeviceLinked
            // keeps a single row.
            JALREVAN.Common.RecorderOperation.Instance.UsbLinked += OnUsbLinkChanged;

            // Any string sent with token 4 refills the user fields of every row; the string's
            // content is ignored.
            Messenger.Default.Register<string>(this, 4, (sn) =>
            {
                ReflushPersonnalParameterForDevices();
            });

            LoadCurrentDevices();
        }

        private void LoadCurrentDevices()
        {
            // Each device passes through the same filtering as a live link event, so devices with
            // a blank serial, model name or model number get no row here either.
            List<DeviceModel> devices = JALREVAN.Common.RecorderOperation.Instance.GetDeviceModels();
            foreach (DeviceModel device in devices)
            {
                OnDeviceLinked(device);
            }
        }

        private void OnBackToMainView()
        {
            try
            {
                // Sends "RecorderSetting" under a token cast from the tab index enum, so only
                // recipients registered for that token react. Failures are logged and never
                // rethrown.
                Messenger.Default.Send<string>("RecorderSetting", (UIMessageTypes)RecorderSettingsWindowTabIndex.RtcToolWindowTabIndex);
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0} - {1}  error message:{2}", this.GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace));
            }
        }

        private void OnUsbLinkChanged(object sender, UsbLinkedEventArgs e)
        {
            // Only linked and unlinked statuses are handled. A link event carries just the serial,
            // model name and model number, which are copied into a fresh DeviceModel.
            switch (e.DeviceLinkStatus)
            {
                case DeviceLinkStatus.UsbDeviceLinked:
                    OnDeviceLinked(new DeviceModel
                    {
                        SN = e.SN,
                        ModelName = e.ModelName,
                        ModelNumber = e.ModelNumber
                    });
                    break;
                case DeviceLinkStatus.UsbDeviceUnLinked:
                    OnDeviceUnLinked(e.SN);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called when [import public parameters template].
        /// </summary>
        private void OnImportPublicParametersTemplate()
        {
            if (isBusy) return;
            isBusy = true;

            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = LanguageReader.GetValue("ChooseFile");
                openFileDialog.Filter = "Template File(*.tpl)|*.tpl";
                // The path property changes only when LoadImportedPublicTemplate returns true. A
                // cancelled dialog or a rejected file keeps the previous template path, and the
                // finally block clears isBusy either way.
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (JALREVAN.Common.RecorderOperation.Instance.LoadImportedPublicTemplate(openFileDialog.FileName))
                    {
                        this.PublicParametersTemplateFilePath = openFileDialog.FileName;
                    }
                    else
                    {
                        LogHelper.Warn(string.Format("{0} - {1}  load template {2} filed!",
                            this.GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, openFileDialog.FileName));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0} - {1}  error message:{2}", this.GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace));
            }
            finally
            {
                isBusy = false;
            }
        }

        /// <summary>
        /// Called when [import personal parameters file].
        /// </summary>
        private void OnImportPersonalParametersFile()
        {
            if (isBusy)
                return;
            isBusy = true;

            string filePath = string.Empty;
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = LanguageReader.GetValue("ChooseFile");
                openFileDialog.Filter = "Excel File(*.xls;*.xlsx)|*.xls;*.xlsx";
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    filePath = openFileDialog.FileName;
                // A cancelled dialog leaves filePath empty, so this returns early; the finally
                // block still clears isBusy.
                if (string.IsNullOrWhiteSpace(filePath) || !System.IO.File.Exists(filePath)) return;

                // On a successful read, the path is stored and other listeners are told to reload
                // user information (true on RC_REFRESH_USERINFOS). The rows here are then
                // refilled. On a false result nothing changes and the user sees no message.
                if (PersonalParameterManager.Instance.ReadPersonalParameterFromExcel(filePath))
                {
                    this.PersonalParametersFilePath = filePath;
                    Messenger.Default.Send<bool>(true, (int)RcChangedTypes.RC_REFRESH_USERINFOS);
                    this.ReflushPersonnalParameterForDevices();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the user gets no feedback.
                LogHelper.Error(string.Format("{0} - {1}  error message:{2}", this.GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message));
            }
            finally
            {
                isBusy = false;
            }
        }

        /// <summary>
        /// Called when [download personal parameters template].
        /// </summary>
        private void OnDownloadPersonalParametersTemplate()
        {
            if (isBusy) return;
            isBusy = true;

            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Title = LanguageReader.GetValue("Save");
                saveFileDialog.Filter = "Excel File(*.xls)|*.xls";
                saveFileDialog.FileName = "User_info";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Copies the language-specific template to the chosen target, overwriting an
                    // existing file. A missing template or a locked target throws, and the error
                    // is only logged.
                    System.IO.File.Copy(this.PersonalParametersTemplatePath, saveFileDialog.FileName, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0} - {1}  error message:{2}", this.GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message));
            }
            finally
            {
                isBusy = false;
            }
        }

        /// <summary>
        /// Called when [show management].
        /// </summary>
        private void OnShowManagement()
        {
            // The first call creates and shows the window. Later calls either bring the open
            // window to the front or, once Closed has fired, build and show a replacement.
            if (_managementWindow == null)
            {
                isWindowClosed = false;
                _managementWindow = new PersonalParameterDetailView();
                _managementWindow.Title = LanguageReader.GetValue("btnReviewPersonalParameters");
                _managementWindow.Closed += OnFormClosed;
                _managementWindow.Show();
            }
            else
            {
                if (isWindowClosed)
                {
                    _managementWindow = null;
                    isWindowClosed = false;
                    _managementWindow = new PersonalParameterDetailView();
                    _managementWindow.Title = LanguageReader.GetValue("btnReviewPersonalParameters");
                    _managementWindow.Closed += OnFormClosed;
                    _managementWindow.Show();
                }

                // Focus runs for both a reused window and a freshly recreated one.
                _managementWindow.Focus();
            }
        }

        /// <summary>
        /// Only marks the window as closed; the reference is kept until the next OnShowManagement
        /// call replaces it.
        /// </summary>
        private void OnFormClosed(object sender, EventArgs e)
        {
            isWindowClosed = true;
        }

        /// <summary>
        /// Called when [device linked].
        /// </summary>
        /// <param name="device">The device.</param>
        private void OnDeviceLinked(DeviceModel device)
        {
            // A device with any blank identity field is ignored, so it never gets a row or a push.
            if (String.IsNullOrWhiteSpace(device.SN) || string.IsNullOrWhiteSpace(device.ModelName) || string.IsNullOrWhiteSpace(device.ModelNumber))
                return;

            if (!this.isSupportDevice(device.ModelNumber)) return;

            lock (_lockObj)
            {
                // The duplicate check and the add both run inside the lock, and Dispatcher.Invoke
                // waits for the add to finish. So two link events for the same serial cannot both
                // add a row.
                if (CurrentDeviceInfoList.FirstOrDefault(t => t.SerialNumber == device.SN) != null)
                    return;

                // The row is added on the UI thread because the bound ObservableCollection must be
                // changed there, while USB events may arrive on another thread.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var personalParameter = PersonalParameterManager.Instance.Get(device.SN);
                    // No personal entry for this serial means the row gets only serial and model.
                    // It shows UserInfoLost only if a personal file has already been loaded;
                    // before any import the message stays empty.
                    if (personalParameter == null)
                    {
                        CurrentDeviceInfoList.Add(new PushWriteFrequencyItemViewModel
                        {
                            SerialNumber = device.SN,
                            ModelName = device.ModelName,
                            Message = System.IO.File.Exists(this.PersonalParametersFilePath) ? LanguageReader.GetValue("UserInfoLost") : "",
                            PushStatus = PushStatus.WaittingForPush.ToString()
                        });
                    }
                    else
                    {
                        CurrentDeviceInfoList.Add(new PushWriteFrequencyItemViewModel
                        {
                            SerialNumber = device.SN,
                            ModelName = device.ModelName,
                            UserName = personalParameter.UserName,
                            UserNumber = personalParameter.UserNumber,
                            GroupCode = personalParameter.GroupCode,
                            GroupName = personalParameter.GroupName,
                            Title = personalParameter.Title,
                            Level = personalParameter.Level,
                            Message = "",
                            PushStatus = PushStatus.WaittingForPush.ToString()
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Determines whether [is support device] [the specified model number].
        /// </summary>
        /// <param name="modelNumber">The model number.</param>
        /// <returns></returns>
        private bool isSupportDevice(string modelNumber)
        {
            return true;
        }

        /// <summary>
        /// Called when [device un linked].
        /// </summary>
        /// <param name="sn">The sn.</param>
        private void OnDeviceUnLinked(string sn)
        {
            // Matches the serial exactly and case-sensitively. The removal is queued with
            // BeginInvoke, so the row disappears after this method returns.
            PushWriteFrequencyItemViewModel deviceInfoVM = CurrentDeviceInfoList.FirstOrDefault(d => string.Compare(d.SerialNumber, sn) == 0);
            if (deviceInfoVM != null)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    CurrentDeviceInfoList.Remove(deviceInfoVM);
                }));
            }
        }

        /// <summary>
        /// Called when [push write frequency].
        /// </summary>
        async private void OnPushWriteFrequency()
        {
            // Serials are copied first because unlink events can remove rows while the loop
            // awaits. A later lookup for a removed device then simply finds nothing.
            List<string> devices = new List<string>();
            foreach (PushWriteFrequencyItemViewModel item in CurrentDeviceInfoList)
            {
                devices.Add(item.SerialNumber);
            }

            // Devices are pushed one after another, never in parallel. For each one, the row shows
            // Pushing, then success or failure; listeners get RC_USER_INFO_CHANGED with the
            // serial; and the finish time is stamped, on failure too.
            foreach (var sn in devices)
            {
                UpdatePushState(sn, PushStatus.Pushing);
                bool ret = await this.PushWriteFrequency(sn);
                UpdatePushState(sn, ret ? PushStatus.PushSuccessed : PushStatus.PushFailed);
                NotifyUpdateUserInfo(sn);
                UpdateFinishedTime(sn);
            }

        }

        private void NotifyUpdateUserInfo(string sn)
        {
            Messenger.Default.Send<string>(sn, (RcChangedTypes)RcChangedTypes.RC_USER_INFO_CHANGED);
        }

        /// <summary>
        /// Pushes the write frequency.
        /// </summary>
        /// <returns></returns>
        async private Task<bool> PushWriteFrequency(string sn)
        {
            // Without a personal entry, only public data is written. With one, SetZFYInfo must
            // succeed first, then the optional fields go through WritePersonalData. Any exception
            // is logged and yields false.
            bool retValue = false;
            try
            {
                Dictionary<int, string> personalDic = new Dictionary<int, string>();

                PersonalParameterModel p = PersonalParameterManager.Instance.Get(sn);
                if (p != null)
                {
                    retValue = RecorderOperation.Instance.SetZFYInfo(sn, p.UserName, p.UserNumber, p.GroupCode, p.GroupName);
                    if (!retValue)
                        return await Task.FromResult(retValue);
                    // Only non-blank values are added, so a blank title, level or POC/DEM field is
                    // never sent under its parameter ID.
                    if (!string.IsNullOrWhiteSpace(p.Title))
                        personalDic.Add(ParamIDDefinition.UserTitle, p.Title);
                    if (!string.IsNullOrWhiteSpace(p.Level))
                        personalDic.Add(ParamIDDefinition.UserLevel, p.Level);
                    if (!string.IsNullOrWhiteSpace(p.PocUserName))
                        personalDic.Add(ParamIDDefinition.POC_USER_NAME, p.PocUserName);
                    if (!string.IsNullOrWhiteSpace(p.PocUserPassword))
                        personalDic.Add(ParamIDDefinition.POC_USER_PSW, p.PocUserPassword);
                    if (!string.IsNullOrWhiteSpace(p.PocDomain))
                        personalDic.Add(ParamIDDefinition.POC_DOMAIN, p.PocDomain);
                    if (!string.IsNullOrWhiteSpace(p.DEMUserName))
                        personalDic.Add(ParamIDDefinition.DEM_USER_NAME, p.DEMUserName);
                    if (!string.IsNullOrWhiteSpace(p.DEMUserPassword))
                        personalDic.Add(ParamIDDefinition.DEM_USER_PSW, p.DEMUserPassword);
                    if (!string.IsNullOrWhiteSpace(p.DEMDomain))
                        personalDic.Add(ParamIDDefinition.DEM_DOMAIN, p.DEMDomain);

                    //写用户信息
                    int status = RecorderOperation.Instance.WritePersonalData(sn, personalDic);

                    //写失败
                    if (status < 0)
                        return false;
                    //无需写
                    if (status == 0)
                        return true;
                }

                // Reached either with no personal entry, when personalDic is still empty, or after
                // WritePersonalData returned a positive status. Status below 0 returns false and
                // status 0 returns true without this public write.
                retValue = await RecorderOperation.Instance.WritePublicData(sn, personalDic);

                return retValue;
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0} - {1}  error message:{2}", this.GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message));
                retValue = false;
            }

            return retValue;

        }

        /// <summary>
        /// Updates the push state.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="pushStatus">The push status.</param>
        private void UpdatePushState(string sn, PushStatus pushStatus)
        {
            var item = CurrentDeviceInfoList.FirstOrDefault(d => string.Compare(d.SerialNumber, sn) == 0);
            if (item == null) return;
            item.PushStatus = pushStatus.ToString();
            // IsPushSuccess has three states: true for PushSuccessed, false for PushFailed, and
            // null for Pushing or WaittingForPush, so a pending row shows no result yet.
            item.IsPushSuccess = pushStatus == PushStatus.PushSuccessed ? true : (pushStatus == PushStatus.PushFailed ? new Nullable<bool>(false) : null);
        }

        /// <summary>
        /// Updates the finished time.
        /// </summary>
        /// <param name="sn">The sn.</param>
        private void UpdateFinishedTime(string sn)
        {
            var item = CurrentDeviceInfoList.FirstOrDefault(d => string.Compare(d.SerialNumber, sn) == 0);
            if (item == null) return;
            // Local clock time, set after every attempt whatever its result.
            item.DTFinishedTime = DateTime.Now;
        }

        private void ReflushPersonnalParameterForDevices()
        {
            // Rows whose serial is in PersonalParameterList get all six user fields and an empty
            // message. Other rows get blank fields and UserInfoLost, and a blank UserName then
            // feeds into CanPushWriteFrequency.
            if (CurrentDeviceInfoList == null) return;

            lock (_lockObj)
            {
                foreach (var info in CurrentDeviceInfoList)
                {
                    if (info == null || string.IsNullOrWhiteSpace(info.SerialNumber)) continue;

                    PersonalParameterModel model = PersonalParameterManager.Instance.PersonalParameterList.FirstOrDefault(t => info.SerialNumber == t.SerialNumber);
                    if (model != null)
                    {
                        info.UserName = model.UserName;
                        info.UserNumber = model.UserNumber;
                        info.GroupCode = model.GroupCode;
                        info.GroupName = model.GroupName;
                        info.Title = model.Title;
                        info.Level = model.Level;
                        info.Message = "";
                    }
                    else
                    {
                        info.UserName = "";
                        info.UserNumber = "";
                        info.GroupCode = "";
                        info.GroupName = "";
                        info.Title = "";
                        info.Level = "";
                        info.Message = LanguageReader.GetValue("UserInfoLost");
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether this instance [can push write frequency].
        /// </summary>
        /// <returns></returns>
        private bool CanPushWriteFrequency()
        {
            bool isTplFileExist = System.IO.File.Exists(this.PublicParametersTemplateFilePath);
            bool isPersonalParameterExist = !string.IsNullOrWhiteSpace(this.PersonalParametersFilePath) && System.IO.File.Exists(this.PersonalParametersFilePath);
            // Both checks use All, which returns true on an empty list, so with zero rows both
            // flags are true.
            bool isRCsHasUserInfoAll = CurrentDeviceInfoList.All(t => !string.IsNullOrWhiteSpace(t.UserName));
            bool isRCsHasNotUserInfoAll = CurrentDeviceInfoList.All(t => string.IsNullOrWhiteSpace(t.UserName));
            // Busy, no rows or no template: the result is true only when a personal file is loaded
            // and every row has a user name. For example, a loaded personal file and zero rows
            // give true.
            if (isBusy || CurrentDeviceInfoList.Count <= 0 || !isTplFileExist)
            {
                return isPersonalParameterExist ? isRCsHasUserInfoAll : false;
            }
            // Template loaded and rows present but no personal file: every row must have a blank
            // user name.
            if (!isPersonalParameterExist)
            {
                return isRCsHasNotUserInfoAll;
            }
            // Both files loaded: every row needs a user name. With two rows where one shows
            // UserInfoLost, the command stays disabled.
            return isRCsHasUserInfoAll;
        }

        private bool CanImport()
        {
            return !isBusy;
        }

        private bool CanDownLoad()
        {
            return !isBusy;
        }
    }
}
