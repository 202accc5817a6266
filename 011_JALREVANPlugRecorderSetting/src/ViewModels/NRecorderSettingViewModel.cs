/*
 * Drives a settings screen for connected recorder devices. It tracks the device list and the
 * selected device, reads that device's parameters into the bound collections, writes them back,
 * and loads or saves parameter templates. Commands from the view and messages on the default
 * Messenger (save template, modify password, selection change, language change) lead into the same
 * handlers. USB plug and pull events from the RecorderOperation singleton change the selection. A
 * group of Show flags chooses between the parameter content and a status tip, and each switch asks
 * WPF to re-evaluate CanExecute so the write and recovery buttons follow the new state. Every
 * device read and write is wrapped in DisplayLoading messages that show and then hide a loading
 * overlay.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Input;
using JALREVAN.Common;
using JALREVAN.Common.Models.Param;
using JALREVAN.Common.Models.RecorderData;
using JALREVAN.BizControls.ViewModels;
using JALREVAN.BizControls.Views;
using JALREVAN.Plug.RecorderSetting.UI.Views;
using JALREVAN.Plug.RecorderSetting.UI.ViewModels;
using JALREVAN.Language.LanguageHelper;
using JALREVAN.Plug.RecorderSetting.UI.Behaviors;
using System.IO;
using JALREVAN.Controls;

namespace JALREVAN.Plug.RecorderSetting.ViewModels 
{
    /// <summary>
    /// IApplyAssociation lets parameter views forward a clicked item to the selected device. The
    /// IValidationExceptionHandler region here holds only the command requery helper.
    /// </summary>
    public class NRecorderSettingViewModel : ViewModelBase,IApplyAssociation,IValidationExceptionHandler
    {
        #region property

        /// <summary>
        /// Starts true so the view is usable before any write. OnWriteCommand sets it false for the
        /// length of a write and back to true in its finally block.
        /// </summary>
        private bool isEnable = true;

        /// <summary>
        /// 数据是否校验成功
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// APN参数是否校验成功
        /// </summary>
        public bool IsValidAPN { get; set; }

        /// <summary>
        /// Public backing field; assigning it directly skips the change notification, so bound
        /// views refresh only when the property is set.
        /// </summary>
        public string _validErrorMessage;
        /// <summary>
        /// RemoveDevice sets this to empty when the selected device is pulled. The setter raises
        /// PropertyChanged only when the text actually differs.
        /// </summary>
        public string ValidErrorMessage
        {
            get { return _validErrorMessage; }
            set
            {
                if (_validErrorMessage != value)
                {
                    _validErrorMessage = value;
                    this.RaisePropertyChanged("ValidErrorMessage");
                }
            }
        }

        public string _validErrorMessageWithOutAPN;
        /// <summary>
        /// Cleared together with ValidErrorMessage when the selected device is removed.
        /// </summary>
        public string ValidErrorMessageWithoutApn
        {
            get { return this._validErrorMessageWithOutAPN; }
            set
            {
                if (this._validErrorMessageWithOutAPN != value)
                {
                    this._validErrorMessageWithOutAPN = value;
                    this.RaisePropertyChanged("ValidErrorMessageWithoutApn");
                }
            }
        }

        /// <summary>
        /// 保存参数ViewModel
        /// </summary>
        public SaveParameterViewModel saveParameterViewModel
        {
            // OnSaveParameterCommand replaces this with a fresh instance each time it opens the
            // save dialog, so it reflects only the most recent dialog.
            get;
            private set;
        }

        private ObservableCollection<DeviceModel> _deviceModels;
        /// <summary>
        /// Starts as an empty collection. OnLoadedCommand adds the device at sequence number 1 to
        /// it.
        /// </summary>
        public ObservableCollection<DeviceModel> DeviceModels
        {
            get { return _deviceModels; }
            set
            {
                if (this._deviceModels != value)
                {
                    this._deviceModels = value;
                    this.RaisePropertyChanged("DeviceModels");
                }
            }
        }

        private DeviceModel _currentDeviceModel;
        /// <summary>
        /// Null until a device is loaded or plugged in at sequence number 1, and set back to null
        /// when that device is pulled. The save, import, write and recovery commands all check it
        /// before they are enabled.
        /// </summary>
        public DeviceModel CurrentDeviceModel
        {
            get { return _currentDeviceModel; }
            set
            {
                if (this._currentDeviceModel != value)
                {
                    this._currentDeviceModel = value;
                    this.RaisePropertyChanged("CurrentDeviceModel");
                }
            }
        }

        private string loadTips;
        /// <summary>
        /// Text for the loading overlay. It is set to a localized wait message before each read or
        /// write.
        /// </summary>
        public string LoadTips
        {
            get { return loadTips; }
            set
            {
                if (loadTips != value)
                {
                    loadTips = value;
                    RaisePropertyChanged("LoadTips");
                }
            }
        }

        private bool allowShow;
        public bool AllowShow
        {
            get { return allowShow; }
            set
            {
                if (allowShow != value)
                {
                    allowShow = value;
                    RaisePropertyChanged("AllowShow");
                }
            }
        }

        private bool isShowAppManagerView;
        public bool IsShowAppManagerView
        {
            get
            {
                return isShowAppManagerView;
            }
            set
            {
                if (isShowAppManagerView != value)
                {
                    isShowAppManagerView = value;
                    this.RaisePropertyChanged("IsShowAppManagerView");
                }
            }
        }

        private bool isShowOtherSetting;
        public bool IsShowOtherSetting
        {
            get
            {
                return this.isShowOtherSetting;
            }
            set
            {
                if (this.isShowOtherSetting != value)
                {
                    this.isShowOtherSetting = value;
                    this.RaisePropertyChanged("IsShowOtherSetting");
                }
            }
        }

        private bool isShowInstallAppButton;
        public bool IsShowInstallAppButton
        {
            get
            {
                return this.isShowInstallAppButton;
            }
            set
            {
                if (this.isShowInstallAppButton != value)
                {
                    this.isShowInstallAppButton = value;
                    this.RaisePropertyChanged("IsShowInstallAppButton");
                }
            }
        }

        private bool isShowAPNSetting;
        public bool IsShowAPNSetting
        {
            get
            {
                return isShowAPNSetting;
            }
            set
            {
                if (isShowAPNSetting != value)
                {
                    isShowAPNSetting = value;
                    this.RaisePropertyChanged("IsShowAPNSetting");
                }
            }
        }

        /// <summary>
        /// Bound so that input can be disabled while OnWriteCommand is waiting on the device.
        /// </summary>
        public bool IsEnable
        {
            get
            {
                return isEnable;
            }
            set
            {
                if (isEnable != value)
                {
                    isEnable = value;
                    RaisePropertyChanged("IsEnable");
                }
            }
        }

        private ObservableCollection<ParamModel> _userParamModels = new ObservableCollection<ParamModel>();
        /// <summary>
        /// UpdateDeviceDetailParamModels replaces this by reference with the selected device's own
        /// collection. The view then shows and edits the same collection instance that the device
        /// holds.
        /// </summary>
        public ObservableCollection<ParamModel> UserParamModels
        {
            get
            {
                return this._userParamModels;
            }
            set
            {
                if (this._userParamModels != value)
                {
                    this._userParamModels = value;
                    this.RaisePropertyChanged("UserParamModels");
                }
            }
        }

        private ObservableCollection<ParamModel> _detailParamModels = new ObservableCollection<ParamModel>();
        /// <summary>
        /// Swapped in together with UserParamModels from the current device after each successful
        /// read or template import.
        /// </summary>
        public ObservableCollection<ParamModel> DetailParamModels
        {
            get
            {
                return _detailParamModels;
            }
            set
            {
                if (this._detailParamModels != value)
                {
                    this._detailParamModels = value;
                    this.RaisePropertyChanged("DetailParamModels");
                }
            }
        }

        private bool showRecorderContent;
        /// <summary>
        /// Set together with ShowWelcomeForm and ShowDeviceStatus by the Show...View helpers, which
        /// always assign all three. It also gates CanWrite and CanRecovery, so the write and
        /// recovery buttons stay disabled while a status tip is shown.
        /// </summary>
        public bool ShowRecorderContent
        {
            get
            {
                return showRecorderContent;
            }
            set
            {
                if (showRecorderContent != value)
                {
                    showRecorderContent = value;
                    this.RaisePropertyChanged("ShowRecorderContent");
                }
            }
        }

        private bool showWelcomeForm;
        public bool ShowWelcomeForm
        {
            get
            {
                return showWelcomeForm;
            }
            set
            {
                if (showWelcomeForm != value)
                {
                    showWelcomeForm = value;
                    this.RaisePropertyChanged("ShowWelcomeForm");
                }
            }
        }

        private bool isVisiableBulkPush;
        public bool IsVisiableBulkPush
        {
            get
            {
                return false;
            }
            set
            {
                if (isVisiableBulkPush != value)
                {
                    isVisiableBulkPush = value;
                    this.RaisePropertyChanged("IsVisiableBulkPush");
                }
            }
        }

        private bool _showDeviceStatus;
        /// <summary>
        /// True while a status tip (read failed, check failed, no devices) replaces the parameter
        /// content.
        /// </summary>
        public bool ShowDeviceStatus
        {
            get
            {
                return this._showDeviceStatus;
            }
            set
            {
                if (this._showDeviceStatus != value)
                {
                    this._showDeviceStatus = value;
                    this.RaisePropertyChanged("ShowDeviceStatus");
                }
            }
        }

        private bool showDeviceNullForm;
        public bool ShowDeviceNullForm
        {
            get
            {
                return showDeviceNullForm;
            }
            set
            {
                if (showDeviceNullForm != value)
                {
                    showDeviceNullForm = value;
                    this.RaisePropertyChanged("ShowDeviceNullForm");
                }
            }
        }
        #endregion property
       

        #region ICommand

        /// <summary>
        /// 写入参数命令
        /// </summary>
        public RelayCommand WriteCommand
        {
            // Enabled only through CanWrite: the content pane is shown, a device is selected and
            // IsValid is set.
            get;
            private set;
        }
        /// <summary>
        /// 恢复出厂设置命令
        /// </summary>
        public RelayCommand RecoveryCommand
        {
            // When executed, it asks for confirmation and then re-reads the device through
            // ReadRecorderAsync. CanRecovery also requires a nonzero SeqNum.
            get;
            private set;
        }
        /// <summary>
        /// 加载完成命令
        /// </summary>
        public RelayCommand LoadedCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 记录仪选择改变命令
        /// </summary>
        public RelayCommand RecorderSelectionChangedCommand
        {
            // Also run indirectly whenever a SelectedChanged message arrives.
            get;
            private set;
        }
        /// <summary>
        /// 保存参数命令
        /// </summary>
        public RelayCommand SaveParameterCommand
        {
            // Enabled only while CurrentDeviceModel is non-null.
            get;
            private set;
        }
        /// <summary>
        /// 导入参数命令
        /// </summary>
        public RelayCommand ImportParameterCommand
        {
            // Enabled only while CurrentDeviceModel is non-null, because the import loads straight
            // into that device.
            get;
            private set;
        }

        #endregion ICommand
        
        #region constructor

        /// <summary>
        /// Builds the commands and Messenger subscriptions before hooking USB events. Each
        /// registration uses this instance as its recipient, so Cleanup can remove it by recipient
        /// and token.
        /// </summary>
        public NRecorderSettingViewModel()
        {
            //设置里应用管理、其他设置、库管理按钮本来设计显示，后来改成不显示，所以使用时用一个原来标记，控制是否显示
            IsShowAppManagerView = false;
            IsShowOtherSetting = false;
            IsShowInstallAppButton = false;
            // Starts empty; OnLoadedCommand adds the first device once the view has loaded.
            DeviceModels = new ObservableCollection<DeviceModel>();
            // RelayCommand from the WPF namespace polls CanWrite and CanRecovery through
            // CommandManager. That is why state changes elsewhere call InvalidateRequerySuggested.
            WriteCommand = new RelayCommand(OnWriteCommand, CanWrite);
            RecoveryCommand = new RelayCommand(OnRecoveryCommand, CanRecovery);
            LoadedCommand = new RelayCommand(OnLoadedCommand);
            RecorderSelectionChangedCommand = new RelayCommand(OnSelectionChangedCommand);
            SaveParameterCommand = new RelayCommand(OnSaveParameterCommand, () => CurrentDeviceModel != null);
            ImportParameterCommand = new RelayCommand(OnImportParameterCommand, () => CurrentDeviceModel != null);
         
            RegisterSaveTemplateMessage();
            RegisterModifyPasswordMessage();
            RegisterSelectChangedMessage();
            RegisterChangeLanguageMessage();
            // Subscribing to the singleton's event keeps this instance reachable from it until
            // Cleanup removes the handler.
            RecorderOperation.Instance.UsbLinked += Instance_UsbLinked;
        }

        /// <summary>
        /// Handles a file name sent under the SaveTemplate token. It saves the selected device's
        /// template to that file and reports success or failure in a message box.
        /// </summary>
        private void RegisterSaveTemplateMessage()
        {
            // The handler is an async lambda, so the Messenger does not wait for the save.
            // Exceptions are caught inside it and never reach the sender.
            Messenger.Default.Register<string>(this, (int)MessageToken.SaveTemplate, async e =>
            {
                var fileName = e;
                try
                {
                    // The returned result is not checked, so the success box appears whenever the
                    // call completes without throwing.
                    var result = await CurrentDeviceModel.SaveTemplateAsync(fileName, "");
                    CMessageBox.Show(LanguageReader.GetValue("SaveSucceed"), LanguageReader.GetValue("Tip"), CMessageBoxImage.Info);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                    CMessageBox.Show(LanguageReader.GetValue("SaveFail"), LanguageReader.GetValue("Tip"), CMessageBoxImage.Error);
                }
            });
        }

        /// <summary>
        /// Handles the ModifyPassword message. A false payload is ignored. With no device, it sends
        /// the no-device error as a dialog message; otherwise it opens the password dialog modally.
        /// </summary>
        private void RegisterModifyPasswordMessage()
        {
            Messenger.Default.Register<bool>(this, (int)MessageToken.ModifyPassword, e =>
            {
                if (e)
                {
                    // Either an empty device count or a missing first device model leads to the
                    // no-device error.
                    if (RecorderOperation.Instance.GetDevicesCount() == 0 || RecorderOperation.Instance.GetFirstDeviceModel() == null)
                    {

                        ModifyPasswordViewModel.ModifyResult result = ModifyPasswordViewModel.ModifyResult.ModifyNoDevice;
                        // The message text comes from ModifyPasswordViewModel. If it is null or
                        // empty, no dialog is sent at all.
                        string errorMsg = ModifyPasswordViewModel.GetErrorMsg(result);
                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            var dialogMsg = new DialogMessage(errorMsg, null)
                            {
                                Icon = MessageBoxImage.Error
                            };
                            Messenger.Default.Send<DialogMessage>(dialogMsg, (int)MessageToken.DisplayDialog);
                        }
                    }
                    else
                    {
                        var window = new UpdatePwdWindow();
                        var model = new ModifyPasswordViewModel();
                        window.SetDataContext(model);
                        // Owning the dialog by the main window keeps it above the application
                        // while it is modal.
                        window.Owner = System.Windows.Application.Current.MainWindow;
                        var result = window.ShowDialog();
                        // A true result means the password was changed. The app then shows a
                        // confirmation, requests a WPF shutdown and calls ResetSystem to launch
                        // the executable again.
                        if (result.Value)
                        {
                           CMessageBox.Show(LanguageReader.GetValue("PasswordModifSucceed"), LanguageReader.GetValue("Tip"), CMessageBoxImage.Info);
                            System.Windows.Application.Current.Shutdown();                   
                            ResetSystem();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Starts the executable in the application's base directory as a separate process. It
        /// neither waits for nor watches that process.
        /// </summary>
        private void ResetSystem()
        {
            var ass = System.Reflection.Assembly.GetEntryAssembly();//获取程序集
            string sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BWC.exe");
            System.Diagnostics.Process.Start(sPath);//调用应用程序
        }


        /// <summary>
        /// Any string sent under SelectedChanged reruns the selection handler; the payload itself
        /// is ignored.
        /// </summary>
        private void RegisterSelectChangedMessage()
        {
            Messenger.Default.Register<string>(this, (int)MessageToken.SelectedChanged, e =>
            {
                OnSelectionChangedCommand();
            });
        }

        /// <summary>
        /// On a language change, only the selected device is asked to translate itself. Other
        /// entries in DeviceModels are not touched here.
        /// </summary>
        private void RegisterChangeLanguageMessage()
        {
            Messenger.Default.Register<string>(this, (int)MessageToken.ChangeLanguage, e =>
            {
                if (CurrentDeviceModel != null)
                {
                    this.CurrentDeviceModel.Translate();
                }
            });
        }
        #endregion constructor

        #region Command implemention

        /// <summary>
        /// 导入参数命令执行方法
        /// </summary>
        private async void OnImportParameterCommand()
        {
            // Uses the WinForms file dialog. The using block disposes it after the import
            // finishes, fails or is cancelled.
            using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                openFileDialog.Title = LanguageReader.GetValue("ChooseFile");
                // Limits the choice to .tpl template files.
                openFileDialog.Filter = "File(.tpl)|*.tpl";
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // After a successful load, the bound collections are re-pointed at the
                        // device and the validity flags are set, so the UI shows the imported
                        // values. An exception skips that refresh, leaves the previous view as it
                        // was, and is logged.
                        var result = await CurrentDeviceModel.LoadTemplateAsync(openFileDialog.FileName, "");
                        UpdateDeviceDetailParamModels();
                        CMessageBox.Show(LanguageReader.GetValue("ImportSucceed"), LanguageReader.GetValue("Tip"), CMessageBoxImage.Info);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex.ToString());
                        CMessageBox.Show(LanguageReader.GetValue("ImportFail"), LanguageReader.GetValue("Tip"), CMessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the save-template dialog modally with a new SaveParameterViewModel. The save
        /// itself is done by the SaveTemplate message handler when a file name is sent under that
        /// token.
        /// </summary>
        private void OnSaveParameterCommand()
        {
            SaveParameterTemplateWindow dialog = new SaveParameterTemplateWindow();
            saveParameterViewModel = new SaveParameterViewModel();
            dialog.DataContext = this.saveParameterViewModel;
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
        }

        /// <summary>
        /// 写入配置命令执行方法
        /// </summary>
        private async void OnWriteCommand()
        {
            // Disables input and shows the overlay, writes, then reports the outcome. The finally
            // block re-enables input and hides the overlay even when the write throws; in that
            // case only a log entry is made and no dialog is shown.
            try
            {
                IsEnable = false;
                LoadTips = LanguageReader.GetValue("ProgamingWait");
                Messenger.Default.Send<bool>(true, (int)MessageToken.DisplayLoading);
                // A true result gives an information dialog and a false result gives a warning
                // dialog. An exception skips both.
                bool isSucess = await CurrentDeviceModel.WriteDataAsync();
                if (isSucess)
                {
                    var dialogMsg2 = new DialogMessage(LanguageReader.GetValue("Programmingsucceed"), null)
                    {
                        Icon = MessageBoxImage.Information
                    };
                    Messenger.Default.Send<DialogMessage>(dialogMsg2, (int)MessageToken.DisplayDialog);
                }
                else
                {
                    var dialogMsg3 = new DialogMessage(LanguageReader.GetValue("Programmingfail"), null)
                    {
                        Icon = MessageBoxImage.Warning
                    };
                    Messenger.Default.Send<DialogMessage>(dialogMsg3, (int)MessageToken.DisplayDialog);
                }
           
                Messenger.Default.Send<bool>(false, (int)MessageToken.DisplayLoading);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
            finally
            {
                IsEnable = true;
                Messenger.Default.Send<bool>(false, (int)MessageToken.DisplayLoading);
            }
        }

        /// <summary>
        /// 恢复出厂设置命令执行方法
        /// </summary>
        async private void OnRecoveryCommand()
        {
            // Continues only on OK; Cancel leaves the device and the view unchanged.
            var result = CMessageBox.Show(
              LanguageReader.GetValue("ReadConfirmTip"), LanguageReader.GetValue("Tip"), CMessageBoxButton.OKCancel, CMessageBoxImage.Question);
            if (result == CMessageBoxResult.OK)
            {
                await ReadRecorderAsync();
            }
        }

        /// <summary>
        /// IsValid is set true by UpdateDeviceDetailParamModels after every successful read or
        /// import. So, for example, selecting a device whose read fails leaves IsValid at its
        /// earlier value.
        /// </summary>
        private bool CanWrite()
        {
            return ShowRecorderContent && CurrentDeviceModel != null && IsValid;
        }

        private bool CanRecovery()
        {
            // A SeqNum of 0 disables recovery. ReadRecorderAsync also requires SeqNum above 0, so
            // with SeqNum -1 the button is enabled but no read takes place.
            return ShowRecorderContent && CurrentDeviceModel != null         //选中某个设备
                    && CurrentDeviceModel.SeqNum != 0;
        }

        /// <summary>
        /// 读取记录仪
        /// </summary>
        /// <returns></returns>
        async private Task ReadRecorderAsync()
        {
            // Unlike the selection handler, a failed read here shows no dialog. Only an exception
            // is logged, as a warning, and the bound collections are refreshed only on Success.
            try
            {
                LoadTips = LanguageReader.GetValue("LoadingWait");
                Messenger.Default.Send<bool>(true, (int)MessageToken.DisplayLoading);
                if (CurrentDeviceModel.SeqNum > 0)
                {
                    await CurrentDeviceModel.ReadDataAsync();
                    if (CurrentDeviceModel.OperationStatus == OperationStatus.Success)
                    {
                        UpdateDeviceDetailParamModels();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Warn(ex.ToString());
            }
            finally
            {
                Messenger.Default.Send<bool>(false, (int)MessageToken.DisplayLoading);
            }
        }

        /// <summary>
        /// Loaded之后，加载第一台连接的记录仪
        /// </summary>
        private void OnLoadedCommand()
        {
            // Refreshes the check status first, so the device at sequence number 1 carries a
            // current status when it is taken.
            RecorderOperation.Instance.RefreshDeviceModelsCheckStatus();
            // Only sequence number 1 is looked up, once for the list and once for the selection.
            DeviceModels.Add(RecorderOperation.Instance.GetDeviceModelBySeqNum(1));
            // Setting CurrentDeviceModel here does not read the device, because the setter only
            // raises PropertyChanged. Reading starts when the selection-changed command or message
            // runs.
            CurrentDeviceModel = RecorderOperation.Instance.GetDeviceModelBySeqNum(1);
        }

        /// <summary>
        /// 当切换设备时
        /// </summary>
        async private void OnSelectionChangedCommand()
        {
            // Records the selection in the singleton. It stops early with a status tip if an
            // earlier check or read failed; otherwise it reads the device while the overlay is
            // shown.
            if (CurrentDeviceModel != null)
            {
                RecorderOperation.Instance.CurrentSelectDevice = CurrentDeviceModel;

                //校验
                if (CurrentDeviceModel.OperationStatus == OperationStatus.Fail_Check)
                {
                    // Returns without reading, so a device whose check failed is not queried again
                    // when it is selected.
                    ShowCheckFaildTipView();
                    return;
                }
                //读取
                if (CurrentDeviceModel.OperationStatus == OperationStatus.Fail_Read)
                {
                    ShowReadFaildTipView();
                    return;
                }
                LoadTips = LanguageReader.GetValue("LoadingWait");
                Messenger.Default.Send<bool>(true, (int)MessageToken.DisplayLoading);
                try
                {
                    // After the read, OperationStatus decides the result. Success refreshes the
                    // bound collections; any other status shows the read-failed dialog and keeps
                    // whatever collections were bound before.
                    await CurrentDeviceModel.ReadDataAsync();
               
                    
                        if (CurrentDeviceModel.OperationStatus == OperationStatus.Success)
                        {
                            UpdateDeviceDetailParamModels();
                        }
                        else
                        {
                            var dialogMsg1 = new DialogMessage(LanguageReader.GetValue("ReadingInfofail"), null)
                            {
                                Icon = MessageBoxImage.Error
                            };
                            Messenger.Default.Send<DialogMessage>(dialogMsg1, (int)MessageToken.DisplayDialog);
                        }
                        // Runs for both outcomes of the status check but not when ReadDataAsync
                        // throws. In that case the panes keep their previous state.
                        ShowRecorderContentView();
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                    var dialogMsg2 = new DialogMessage(LanguageReader.GetValue("ReadingInfofail"), null)
                    {
                        Icon = MessageBoxImage.Error
                    };
                    Messenger.Default.Send<DialogMessage>(dialogMsg2, (int)MessageToken.DisplayDialog);
                }
                finally
                {
                    Messenger.Default.Send<bool>(false, (int)MessageToken.DisplayLoading);
                }
            }
        }

        /// <summary>
        /// Points both bound collections at the current device's own collections and marks both
        /// validity flags true. It then requests a CanExecute requery so the write button can
        /// become enabled. CurrentDeviceModel must be non-null when this is called.
        /// </summary>
        private void UpdateDeviceDetailParamModels()
        {
            UserParamModels = CurrentDeviceModel.UserParamModels;
            DetailParamModels = CurrentDeviceModel.DetailParamModels;

            IsValid = true;
            IsValidAPN = true;

            this.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Switches to the status pane and sends the "ReadFaild" key to listeners on LoadTipView.
        /// The three tip helpers differ only in the key they send.
        /// </summary>
        private void ShowReadFaildTipView()
        {
            ShowRecorderContent = false;
            ShowWelcomeForm = false;
            ShowDeviceStatus = true;
            Messenger.Default.Send<string>("ReadFaild", (int)MessageToken.LoadTipView);
            InvalidateRequerySuggested();
        }

        private void ShowCheckFaildTipView()
        {
            ShowRecorderContent = false;
            ShowWelcomeForm = false;
            ShowDeviceStatus = true;
            Messenger.Default.Send<string>("CheckFaild", (int)MessageToken.LoadTipView);
            InvalidateRequerySuggested();
        }

        /// <summary>
        /// Reached through RefreshRightView after a device is pulled, when RecorderOperation
        /// reports that the no-device view applies.
        /// </summary>
        private void ShowUnCheckedTipView()
        {
            ShowRecorderContent = false;
            ShowWelcomeForm = false;
            ShowDeviceStatus = true;
            Messenger.Default.Send<string>("NoDevices", (int)MessageToken.LoadTipView);
            InvalidateRequerySuggested();
        }

        /// <summary>
        /// Shows the parameter pane and requests a requery, because ShowRecorderContent feeds
        /// CanWrite and CanRecovery.
        /// </summary>
        private void ShowRecorderContentView()
        {
            ShowRecorderContent = true;
            ShowWelcomeForm = false;
            ShowDeviceStatus = false;
            InvalidateRequerySuggested();
        }

        /// <summary>
        /// Only Plugin and Pulled are acted on; any other link status is ignored.
        /// </summary>
        private void Instance_UsbLinked(object sender, UsbLinkedEventArgs e)
        {
            switch (e.DeviceLinkStatus)
            {
                case DeviceLinkStatus.Plugin:
                    AddDevice(e.SeqNum);
                    break;
                case DeviceLinkStatus.Pulled:
                    RemoveDevice(e.SeqNum);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears the selection and the validation texts only when the pulled device is the
        /// selected one. Pulling any other device still refreshes the pane state.
        /// </summary>
        private void RemoveDevice(int seqNum)
        {
            if (CurrentDeviceModel != null && CurrentDeviceModel.SeqNum == seqNum)
            {
                CurrentDeviceModel = null;
                ValidErrorMessage = string.Empty;
                ValidErrorMessageWithoutApn = string.Empty;
            }
            RefreshRightView();
        }

        /// <summary>
        /// Only a device arriving at sequence number 1 becomes selected; other sequence numbers
        /// just trigger a requery. Neither case adds to DeviceModels or reads the device.
        /// </summary>
        private void AddDevice(int seqNum)
        {
            if (seqNum == 1)
            {
                CurrentDeviceModel = RecorderOperation.Instance.GetDeviceModelBySeqNum(1);
            }
            InvalidateRequerySuggested();
        }

        /// <summary>
        /// Shows the no-device tip only when RecorderOperation says so; otherwise the current pane
        /// stays as it is.
        /// </summary>
        private void RefreshRightView()
        {
            if (RecorderOperation.Instance.IsShowUserNoDeviceView())
            {
                ShowUnCheckedTipView();
            }

            this.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Detaches from the listed Messenger tokens and from the singleton's USB event. Without
        /// this call, the singleton keeps its reference to this instance.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            Messenger.Default.Unregister<string>(this, (int)MessageToken.SaveTemplate);
            Messenger.Default.Unregister<DeviceModel>(this, (int)MessageToken.ComBoxClick);
            Messenger.Default.Unregister<string>(this, (int)MessageToken.ChangeLanguage);
            RecorderOperation.Instance.UsbLinked -= Instance_UsbLinked;
        }

        #endregion Command implemention

        #region IApplyAssociation 成员

        /// <summary>
        /// ViewModel切换分上下行生效。切换不生效时参数写记录仪无此参数
        /// </summary>
        /// <param name="paramModel">点击的项小项，如车辆状态时会以下一分类(15)形式传入</param>
        public void ApplyAssociation(ParamModel paramModel)
        {
            // Does nothing when no device is selected.
            if (_currentDeviceModel != null)
            {
                // Parameter id 4125 goes to the parameterless overload, so in that case the
                // clicked model itself is not passed on.
                if (paramModel.ParamId == 4125)
                {
                    _currentDeviceModel.ApplyAssociation();  //传感器采集驾驶员状态
                }
                else
                {
                    _currentDeviceModel.ApplyAssociation(paramModel);
                }
            }
        }

        #endregion
        #region IValidationExceptionHandler 成员
        /// <summary>
        /// Queues CommandManager.InvalidateRequerySuggested on the UI dispatcher with BeginInvoke.
        /// Callers on any thread can use it and return at once, and the requery runs later on the
        /// UI thread.
        /// </summary>
        private void InvalidateRequerySuggested()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                CommandManager.InvalidateRequerySuggested();
            }));
        }
        #endregion
    }
}
