/*
 * Drives a recorder-configuration screen. It tracks the connected devices exposed by
 * RecorderOperation.Instance and the one selected, and it offers commands to read, write, restore
 * defaults, install APKs, format, upgrade firmware, power off, and save or import parameter
 * templates. Selecting a device runs OnSelectionChangedCommand, which reads the device (or, for
 * the SeqNum 0 batch entry, loads users and a default template) and then copies its parameter
 * collections through UpdateDeviceDetailParamModels before the content panel is shown. APN
 * parameters are gathered into one APNDetail and saved as an XML file in the data folder, which is
 * then pushed to the device or attached to a saved template. Busy state reaches other views
 * through IsProgmaming messages, and command availability is re-queried through
 * InvalidateRequerySuggested after each panel or data change.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.ServiceLocation;
using JALREVAN.BizControls;
using JALREVAN.BizControls.Views;
using JALREVAN.Common;
using JALREVAN.Common.Models;
using JALREVAN.Common.Models.Param;
using JALREVAN.Common.Models.RecorderData;
using JALREVAN.Controls;
using JALREVAN.Language.LanguageHelper;
using JALREVAN.Language;
using JALREVAN.Plug.RecorderSetting.Config;
using JALREVAN.Plug.RecorderSetting.UI.Behaviors;
using JALREVAN.Plug.RecorderSetting.UI.Messages;
using JALREVAN.Plug.RecorderSetting.UI.Models;
using JALREVAN.Plug.RecorderSetting.UI.Views;
using JALREVAN.Plug.RecorderSetting.UI.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using System.Windows.Forms;
using JALREVAN.Plug.RecorderSetting.Msg;
using JALREVAN.Plug.RecorderSetting.UI.ViewModels;
using JALREVAN.BizControls.ViewModels;
using JALREVAN.Plug.RecorderSetting.UI.UCs;
using JALREVAN.Plug.RecorderSetting.Interface;
using JALREVAN.Plug.RecorderSetting.Model;
using JALREVAN.Plug.PushAPN.UI.Model;
using APNDetail = JALREVAN.Plug.PushAPN.UI.Model.APNDetailModel;
using System.Configuration;
using JALREVAN.Common.Helpers;
using System.Diagnostics;

namespace JALREVAN.Plug.RecorderSetting.ViewModels
{
    /// <summary>
    /// Implements IApplyAssociation through ApplyAssociation at the end of the class, which
    /// forwards parameter links to the selected device. Validation state lives in IsValid,
    /// IsValidAPN and the two error-message properties; UpdateDeviceDetailParamModels sets both
    /// flags back to true after every reload.
    /// </summary>
    public class RecorderSettingViewModel : ViewModelBase, IApplyAssociation, IValidationExceptionHandler
    {
        /// <summary>
        /// apn配置文件导入的新的xml路径
        /// </summary>
        private string _importApnFilePath = string.Empty;

        /// <summary>
        /// apn配置xml文件的路径
        /// </summary>
        private string apnConfigFilePath = string.Empty;

        /// <summary>
        /// apn配置xml文件的临时路径
        /// </summary>
        private string ApnConfigFilePathTemp
        {
            // Builds the path on first read as <BaseDirectory>\data\APN_config_imp.xml, creates
            // the data folder if it is missing, and caches the result. Later reads return the
            // cached string and skip the folder check. The template-save handler writes APN XML
            // here, and template import deletes this file before loading.
            get
            {
                if (string.IsNullOrWhiteSpace(_importApnFilePath))
                {
                    string dataFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
                    // The folder is created only while the cached path is still empty, so callers
                    // can write to the returned path without creating the folder themselves.
                    if (!Directory.Exists(dataFolder))
                        Directory.CreateDirectory(dataFolder);

                    _importApnFilePath = System.IO.Path.Combine(dataFolder, "APN_config_imp.xml");
                }
                return _importApnFilePath;
            }
        }

        /// <summary>
        /// apn配置xml文件的路径
        /// </summary>
        private string ApnConfigFilePath
        {
            // Same lazy pattern for data\APN_config.xml, the file that is pushed to a device. It
            // is a separate file from the import path, and only OnSendAPNInfoToTerminal deletes
            // and rewrites it.
            get
            {
                if (string.IsNullOrWhiteSpace(apnConfigFilePath))
                {
                    string dataFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
                    if (!Directory.Exists(dataFolder))
                        Directory.CreateDirectory(dataFolder);

                    apnConfigFilePath = System.IO.Path.Combine(dataFolder, "APN_config.xml");
                }
                return apnConfigFilePath;
            }
        }

        /// <summary>
        /// Public backing fields for the two error-message properties. Assigning these fields
        /// directly raises no property-change notification; only the property setters do.
        /// </summary>
        public string _validErrorMessage;
        public string _validErrorMessageWithOutAPN;

        /// <summary>
        /// Starts true. The IsValid setter raises no notification, so CanWriteCommand sees a new
        /// value only when the command manager re-queries.
        /// </summary>
        bool _isValid = true;

        /// <summary>
        /// Consulted by CanWriteCommand only when IsWriteAPN is on for a real device; it is reset
        /// to true on each parameter reload.
        /// </summary>
        bool _isValidAPN = true;

        /// <summary>
        /// Resolved from the service locator in the constructor. Its UnWritedUsers list is the
        /// queue for batch writes and the condition for enabling the write command on the batch
        /// entry, and OnLoadedUsersAsync is called on it when the batch entry is selected.
        /// </summary>
        private BatchUserSettingViewModel userViewModel;

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                _isValid = value;
            }
        }

        /// <summary>
        /// is the APN parameter valid  
        /// </summary>
        public bool IsValidAPN
        {
            get
            {
                return _isValidAPN;
            }
            set
            {
                _isValidAPN = value;
            }
        }
        /// <summary>
        /// 有错误时的提示信息
        /// </summary>
        public string ValidErrorMessage
        {
            get
            {
                return _validErrorMessage;
            }
            set
            {
                // The inequality check keeps bindings from being notified when the same text is
                // assigned again, such as the repeated empty strings set on each selection.
                if (_validErrorMessage != value)
                {
                    _validErrorMessage = value;
                    RaisePropertyChanged(() => ValidErrorMessage);
                }
            }
        }

        /// <summary>
        /// 没有APN设置是的错误提示信息
        /// </summary>
        public string ValidErrorMessageWithoutApn
        {
            get
            {
                return _validErrorMessageWithOutAPN;
            }
            set
            {
                if (_validErrorMessageWithOutAPN != value)
                {
                    _validErrorMessageWithOutAPN = value;
                    RaisePropertyChanged(() => ValidErrorMessageWithoutApn);
                }
            }
        }

        /// <summary>
        /// 设备列表
        /// </summary>
        private ObservableCollection<DeviceModel> _deviceModels;

        /// <summary>
        /// 记录当前批量推送时，某个记录器已经配置了哪个用户
        /// </summary>
        private Dictionary<int, string> _writtedBatchUserDic = new Dictionary<int, string>();

        /// <summary>
        /// 设备列表
        /// </summary>
        public ObservableCollection<DeviceModel> DeviceModels
        {
            get
            {
                return _deviceModels;
            }
            set
            {
                // Reference comparison: assigning the same collection instance raises nothing.
                // Item additions and removals reach the view through the ObservableCollection's
                // own events, not through this setter.
                if (_deviceModels != value)
                {
                    _deviceModels = value;
                    RaisePropertyChanged(() => DeviceModels);
                }
            }
        }

        /// <summary>
        /// 存储当前设备
        /// </summary>
        private DeviceModel _currentDeviceModel;

        /// <summary>
        /// 存储当前设备
        /// </summary>
        public DeviceModel CurrentDeviceModel
        {
            get
            {
                return _currentDeviceModel;
            }
            set
            {
                // Assigning a device here does not read it. Reading starts only through
                // RecorderSelectionChangedCommand or the DeviceSelected message, which both call
                // OnSelectionChangedCommand.
                if (_currentDeviceModel != value)
                {
                    _currentDeviceModel = value;
                    RaisePropertyChanged(() => CurrentDeviceModel);
                }
            }
        }


        /// <summary>
        /// 用户设置参数列表
        /// </summary>
        private ObservableCollection<ParamModel> _userParamModels = new ObservableCollection<ParamModel>();

        /// <summary>
        /// 用户设置参数列表
        /// </summary>
        public ObservableCollection<ParamModel> UserParamModels
        {
            get
            {
                return _userParamModels;
            }
            set
            {
                // UpdateDeviceDetailParamModels replaces this collection with the one the current
                // device exposes, so the empty collection created at the field is what the view
                // sees only until the first device load.
                if (_userParamModels != value)
                {
                    _userParamModels = value;
                    RaisePropertyChanged(() => UserParamModels);
                }
            }
        }

        /// <summary>
        /// 详细设置参数列表
        /// </summary>
        private ObservableCollection<ParamModel> _detailParamModels = new ObservableCollection<ParamModel>();
        /// <summary>
        /// 详细设置参数列表
        /// </summary>
        public ObservableCollection<ParamModel> DetailParamModels
        {
            get
            {
                return _detailParamModels;
            }
            set
            {
                if (_detailParamModels != value)
                {
                    _detailParamModels = value;
                    RaisePropertyChanged(() => DetailParamModels);
                }
            }
        }

        /// <summary>
        /// APN详细设置参数列表
        /// </summary>
        private ObservableCollection<ParamModel> _apnDetailParamModels = new ObservableCollection<ParamModel>();
        /// <summary>
        /// APN详细设置参数列表
        /// </summary>
        public ObservableCollection<ParamModel> APNDetailParamModels
        {
            get
            {
                return _apnDetailParamModels;
            }
            set
            {
                if (_apnDetailParamModels != value)
                {
                    _apnDetailParamModels = value;
                    RaisePropertyChanged(() => APNDetailParamModels);
                }
            }
        }

        /// <summary>
        /// 读取写入过程中提示
        /// </summary>
        private string loadTips;

        /// <summary>
        /// 读取写入过程中提示
        /// </summary>
        public string LoadTips
        {
            get
            {
                return loadTips;
            }
            set
            {
                if (loadTips != value)
                {
                    loadTips = value;
                    RaisePropertyChanged(() => LoadTips);
                }
            }
        }


        private bool isEnable = true;
        public bool IsEnable
        {
            get
            {
                return isEnable;
            }
            set
            {
                // Cleared at the start of OnWriteCommand and restored in its finally block, so it
                // is true again after every write attempt, including early returns.
                if (isEnable != value)
                {
                    isEnable = value;
                    RaisePropertyChanged(() => IsEnable);
                }
            }
        }

        /// <summary>
        /// 是否配置APN
        /// </summary>
        private bool _isWriteAPN = false;
        /// <summary>
        /// 是否配置APN
        /// </summary>
        public bool IsWriteAPN
        {
            get
            {
                return _isWriteAPN;
            }
            set
            {
                // When true, OnWriteCommand pushes the APN file before writing parameters,
                // GetApnDetail returns data, and CanWriteCommand also requires IsValidAPN.
                // Selection and factory reset set it to false; template import sets it to whether
                // the import left an APN file behind.
                if (_isWriteAPN != value)
                {
                    _isWriteAPN = value;
                    RaisePropertyChanged(() => IsWriteAPN);
                }
            }
        }

        /// <summary>
        /// 是否显示安装App按钮
        /// </summary>
        private bool isShowInstallAppButton = false;
        /// <summary>
        /// 是否显示安装App按钮
        /// </summary>
        public bool IsShowInstallAppButton
        {
            get
            {
                return isShowInstallAppButton;
            }
            set
            {
                // Computed by ShowInstallAppButton from the connected devices, not from the
                // selected device alone; ShowUnCheckedTipView sets it to false.
                if (isShowInstallAppButton != value)
                {
                    isShowInstallAppButton = value;
                    RaisePropertyChanged(() => IsShowInstallAppButton);
                }
            }
        }

        /// <summary>
        /// 是否显示应用设置页面
        /// </summary>
        private bool isShowAppManagerView = false;
        /// <summary>
        /// 是否显示应用设置页面
        /// </summary>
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
                    RaisePropertyChanged(() => IsShowAppManagerView);
                }
            }
        }

        /// <summary>
        /// 是否显示其他设置页面
        /// </summary>
        private bool isShowOtherSetting = false;
        /// <summary>
        /// 是否显示其他设置页面
        /// </summary>
        public bool IsShowOtherSetting
        {
            get
            {
                return isShowOtherSetting;
            }
            set
            {
                if (isShowOtherSetting != value)
                {
                    isShowOtherSetting = value;
                    RaisePropertyChanged(() => IsShowOtherSetting);
                }
            }
        }


        private bool allowShow = false;
        public bool AllowShow
        {
            get
            {
                return allowShow;
            }
            set
            {
                if (allowShow != value)
                {
                    allowShow = value;
                    RaisePropertyChanged(() => AllowShow);
                }
            }
        }

        /// <summary>
        /// 是否显示APN设置页面
        /// </summary>
        private bool isShowAPNSetting = true;
        /// <summary>
        /// 是否显示APN设置页面
        /// </summary>
        public bool IsShowAPNSetting
        {
            get
            {
                return isShowAPNSetting;
            }
            set
            {
                // Starts true. On selection it is set from IsSupportedApnSetting after a real
                // device has been read, and to false for the batch entry.
                if (isShowAPNSetting != value)
                {
                    isShowAPNSetting = value;
                    RaisePropertyChanged(() => IsShowAPNSetting);
                }
            }
        }

        /// <summary>
        /// Replaced by a new instance each time the save-template dialog opens.
        /// </summary>
        public SaveParameterViewModel saveParameterViewModel { get; private set; }

        public ObservableCollection<UserModel> CurrentUserModels { get; private set; }


        public ModifyPasswordViewModel pswordViewMode = new ModifyPasswordViewModel();

        /// <summary>
        /// 是否显示RecorderContent页面
        /// </summary>
        private bool showRecorderContent = false;
        /// <summary>
        /// 是否显示RecorderContent页面
        /// </summary>
        public bool ShowRecorderContent
        {
            get
            {
                return showRecorderContent;
            }
            set
            {
                // Gate for both CanWriteCommand and CanRecoveryCommand. Only
                // ShowRecorderContentView sets it to true; every tip view and the welcome view set
                // it to false.
                if (showRecorderContent != value)
                {
                    showRecorderContent = value;
                    RaisePropertyChanged(() => ShowRecorderContent);
                }
            }
        }


        /// <summary>
        /// 是否显示设备状态
        /// </summary>
        private bool _showDeviceStatus = false;
        /// <summary>
        /// 是否显示设备状态
        /// </summary>
        public bool ShowDeviceStatus
        {
            get
            {
                return _showDeviceStatus;
            }
            set
            {
                if (_showDeviceStatus != value)
                {
                    _showDeviceStatus = value;
                    RaisePropertyChanged(() => ShowDeviceStatus);
                }
            }
        }

        /// <summary>
        /// 是否显显示欢迎界面
        /// </summary>
        private bool showWelcomeForm = true;
        /// <summary>
        /// 是否显显示欢迎界面
        /// </summary>
        public bool ShowWelcomeForm
        {
            get
            {
                return showWelcomeForm;
            }
            set
            {
                // Starts true, so the welcome panel is the initial panel until RefreshRightView or
                // a selection decides otherwise.
                if (showWelcomeForm != value)
                {
                    showWelcomeForm = value;
                    RaisePropertyChanged(() => ShowWelcomeForm);
                }
            }
        }



        /// <summary>
        /// 是否显示统一推送
        /// </summary>
        private bool isVisiableBulkPush = true;
        /// <summary>
        /// 是否显示统一推送
        /// </summary>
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
                    RaisePropertyChanged(() => IsVisiableBulkPush);
                }
            }
        }

        /// <summary>
        /// Commands built without a predicate can always execute; WriteCommand, RecoveryCommand,
        /// SaveParameterCommand and ImportParameterCommand are the ones with conditions.
        /// </summary>
        public RelayCommand WriteCommand { get; private set; }

        public RelayCommand InstallCommand { get; private set; }

        public RelayCommand RecoveryCommand { get; private set; }

        public RelayCommand RestoreDefaultCommand { get; private set; }

        public RelayCommand LoadedCommand { get; private set; }

        public RelayCommand RecorderSelectionChangedCommand { get; private set; }

        public RelayCommand SaveParameterCommand { get; private set; }

        public RelayCommand ImportParameterCommand { get; private set; }

        public RelayCommand ImportUserCommand { get; private set; }

        public RelayCommand<DeviceModel> USBToMSDCCommand { get; private set; }

        public RelayCommand<DeviceModel> FormatCommand { get; private set; }

        public RelayCommand<DeviceModel> UpGradeCommand { get; private set; }

        public RelayCommand StartBulkPushCommand { get; private set; }

        public RelayCommand PowerOffCommand { get; private set; }

        public RelayCommand SwitchToPushWFCommand { get; private set; }

        public RelayCommand SwitchToPushAPNCommand { get; private set; }

        /// <summary>
        /// Set to true, so every template save also writes a second copy next to the chosen file
        /// with the extension changed to .xtpl.
        /// </summary>
        private bool _isOutputXtplTemplate = true;

        /// <summary>
        /// DeviceModels starts as an empty collection until OnLoadedCommand takes the collection
        /// from RecorderOperation. Message handlers and the UsbLinked handler are attached before
        /// RefreshRightView, and RefreshRightView picks the initial panel from RecorderOperation's
        /// state while no device is selected.
        /// </summary>
        public RecorderSettingViewModel()
        {
            DeviceModels = new ObservableCollection<DeviceModel>();
            CurrentUserModels = new ObservableCollection<UserModel>();
            // The service locator must already be configured when this view model is created,
            // because the batch-user view model is fetched here once and kept.
            userViewModel = ServiceLocator.Current.GetInstance<BatchUserSettingViewModel>();

            // The predicates are evaluated again whenever the command manager re-queries, which
            // InvalidateRequerySuggested triggers after each panel or data change.
            WriteCommand = new RelayCommand(OnWriteCommand, () => CanWriteCommand());
            RecoveryCommand = new RelayCommand(OnRecoveryCommand, () => CanRecoveryCommand());
            InstallCommand = new RelayCommand(OnInstallCommand);

            LoadedCommand = new RelayCommand(OnLoadedCommand);
            RecorderSelectionChangedCommand = new RelayCommand(OnSelectionChangedCommand);

            SaveParameterCommand = new RelayCommand(OnSaveParameterCommand, () => CurrentDeviceModel != null);
            ImportParameterCommand = new RelayCommand(OnImportParameterCommand, () => CurrentDeviceModel != null);
            ImportUserCommand = new RelayCommand(OnImportUserCommand);

            USBToMSDCCommand = new RelayCommand<DeviceModel>(OnUSBToMSDCCommand);
            FormatCommand = new RelayCommand<DeviceModel>(OnFormatCommand);
            UpGradeCommand = new RelayCommand<DeviceModel>(OnUpGradeCommand);

            RestoreDefaultCommand = new RelayCommand(OnRestoreDefaultCommand);

            StartBulkPushCommand = new RelayCommand(OnStartBulkPushCommand);

            PowerOffCommand = new RelayCommand(OnPowerOffCommand);

            SwitchToPushWFCommand = new RelayCommand(OnSwitchToPushWFCommand);
            SwitchToPushAPNCommand = new RelayCommand(OnSwitchToPushAPNCommand);
            RegisterMessage();
            // Device plug and unplug events arrive here; Cleanup removes this handler.
            RecorderOperation.Instance.UsbLinked += Instance_UsbLinked;
            RefreshRightView();
            // The payload is a device serial number, matched against DeviceModel.SN in
            // OnRefreshUserModel.
            Messenger.Default.Register<string>(this, MessengerToken.RefreshUserModel, e => OnRefreshUserModel(e));
        }

        /// <summary>
        /// Finds the first device whose SN equals the given serial. An unknown serial does nothing,
        /// and if two devices share a serial, only the first one is refreshed.
        /// </summary>
        private void OnRefreshUserModel(string sn)
        {
            DeviceModel model = DeviceModels.FirstOrDefault(t => t.SN == sn);
            if (model == null) return;
            model.RefreshUserModel();
        }

        private void RegisterMessage()
        {
            RegisterSaveTemplate();
            RegisterModifyPassword();
            RegisterDeviceSelected();
            RegisterChangeLanguage();
        }

        /// <summary>
        /// The string payload is the path of the template file to write. The handler first builds
        /// the APN XML at the import path, then saves the current device's template with that APN
        /// path, or with an empty path if building returned false. Any exception, including a null
        /// CurrentDeviceModel or a false result from SaveTemplateAsync, ends in the catch and shows
        /// SaveFail.
        /// </summary>
        private void RegisterSaveTemplate()
        {
            Messenger.Default.Register<string>(
              this,
              MessengerToken.SaveTemplate,
              async e =>
              {
                  try
                  {
                      string saveFilePath = e;
                      // An error while writing the XML is thrown by ConstructAPNInfoToXml and
                      // lands in the catch below, so the save is reported as failed rather than
                      // continuing.
                      bool result = ApnInfoToFile(ApnConfigFilePathTemp);
                      bool isOk = await CurrentDeviceModel.SaveTemplateAsync(saveFilePath, result ? ApnConfigFilePathTemp : "");
                      if (!isOk)
                          throw new Exception("SaveTemplateAsync returned false.");

                      if (_isOutputXtplTemplate)
                      {
                          // Swaps the extension text for .xtpl, for example D:\t\cfg.tpl becomes
                          // D:\t\cfg.xtpl. The second save uses the same APN path as the first.
                          string xtplFilePath = saveFilePath.Replace(System.IO.Path.GetExtension(saveFilePath), ".xtpl");

                          isOk = await CurrentDeviceModel.SaveTemplateAsync(xtplFilePath, result ? ApnConfigFilePathTemp : "");
                          if (!isOk)
                              throw new Exception("SaveTemplateAsync returned false.");
                      }
                      CMessageBox.Show
                      (
                          LanguageReader.GetValue("SaveSucceed"),
                          LanguageReader.GetValue("Tip"),
                          CMessageBoxImage.Information
                      );
                  }
                  catch (Exception ex)
                  {
                      LogHelper.Error(ex.ToString());
                      CMessageBox.Show
                      (
                          LanguageReader.GetValue("SaveFail"),
                          LanguageReader.GetValue("Tip"),
                          CMessageBoxImage.Error
                      );
                  }
              }
          );
        }

        /// <summary>
        /// A true payload starts the password change; false is ignored. With no devices connected,
        /// an error dialog is sent on Token.MessageBox. Otherwise a modal UpdatePwdWindow opens
        /// with a new ModifyPasswordViewModel. On success the application is shut down and
        /// ResetSystem starts BWC.exe again.
        /// </summary>
        private void RegisterModifyPassword()
        {
            Messenger.Default.Register<bool>(
              this,
              MessengerToken.ModifyPassword,
              e =>
              {
                  if (e)
                  {
                      // GetDevicesCount is checked before any window is created, so the no-device
                      // error goes out without opening a dialog. It is sent only when GetErrorMsg
                      // returns a non-empty text.
                      if (RecorderOperation.Instance.GetDevicesCount() == 0)
                      {
                          ModifyPasswordViewModel.ModifyResult result = ModifyPasswordViewModel.ModifyResult.ModifyNoDevice;
                          var resultString = ModifyPasswordViewModel.GetErrorMsg(result);
                          if (!string.IsNullOrEmpty(resultString))
                          {
                              DialogMessage message = new DialogMessage(resultString, null);
                              message.Icon = MessageBoxImage.Error;
                              Messenger.Default.Send(message, Token.MessageBox);
                          }
                      }
                      else
                      {
                          UpdatePwdWindow updatePwdWindow = new UpdatePwdWindow();
                          ModifyPasswordViewModel pswordViewMode = new ModifyPasswordViewModel();
                          // Switching user is enabled only for a selected real device (SeqNum not
                          // 0) whose CheckStatus is Checked. No selection, the batch entry, or any
                          // other check status leaves it disabled.
                          if (CurrentDeviceModel != null && CurrentDeviceModel != null)
                          {
                              if (CurrentDeviceModel.SeqNum == 0)
                              {
                                  pswordViewMode.IsSwitchUserEnable = false;
                              }
                              else
                              {
                                  if (CurrentDeviceModel.CheckStatus == CheckStatus.Checked)
                                  {
                                      pswordViewMode.IsSwitchUserEnable = true;
                                  }
                                  else
                                  {
                                      pswordViewMode.IsSwitchUserEnable = false;
                                  }
                              }
                          }
                          else
                          {
                              pswordViewMode.IsSwitchUserEnable = false;
                          }


                          updatePwdWindow.SetDataContext(pswordViewMode);
                          updatePwdWindow.Owner = System.Windows.Application.Current.MainWindow;
                          // ShowDialog returns a nullable bool, which is cast here. A true result
                          // means the change went through; any other result returns and changes
                          // nothing.
                          if ((bool)updatePwdWindow.ShowDialog())
                          {

                              CMessageBox.Show
                              (
                                    LanguageReader.GetValue("PasswordModifSucceed"),
                                    LanguageReader.GetValue("Tip"),
                                  CMessageBoxImage.Information
                              );
                              System.Windows.Application.Current.Shutdown();
                              ResetSystem();
                          }
                          else
                              return;
                      }
                  }
              }
          );
        }

        /// <summary>
        /// The payload is ignored. The message runs the same path as
        /// RecorderSelectionChangedCommand, using whatever CurrentDeviceModel already holds.
        /// </summary>
        private void RegisterDeviceSelected()
        {
            Messenger.Default.Register<string>(
              this,
              MessengerToken.DeviceSelected,
              e =>
              {
                  OnSelectionChangedCommand();
              }
          );
        }

        /// <summary>
        /// The payload is a culture name. An invalid name is swallowed by the empty catch, and
        /// translation still runs with the old culture. First requires a device with SeqNum 0 in
        /// DeviceModels and throws if there is none; after that, the batch entry and the current
        /// device are retranslated.
        /// </summary>
        private void RegisterChangeLanguage()
        {
            Messenger.Default.Register<string>(
              this,
              MessengerToken.Language,
              e =>
              {
                  try
                  {
                      // Only the thread that handles this message gets the new culture; the
                      // culture of other threads is left as it is.
                      System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(e);
                  }
                  catch(Exception)
                  { 
                  }
                  DeviceModel model = DeviceModels.First(r => r.SeqNum == 0);
                  if (model != null)
                  {
                      model.Translate();
                  }

                  if (CurrentDeviceModel != null)
                  {
                      CurrentDeviceModel.Translate();
                  }
              }
           );
        }

        /// <summary>
        /// Sends PushWriteFrequency on the SwitchToPush token to whichever view handles switching.
        /// A failure is logged with the type, the method name and the stack trace only.
        /// </summary>
        private void OnSwitchToPushWFCommand()
        {

            try
            {
                Messenger.Default.Send<string>("PushWriteFrequency", MessengerToken.SwitchToPush);
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0} - {1}  error message:{2}", this.GetType(),
                    System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace));
            }


        }

        /// <summary>
        /// Same switch as above with the PushAPN key.
        /// </summary>
        private void OnSwitchToPushAPNCommand()
        {
            try
            {
                Messenger.Default.Send<string>("PushAPN", MessengerToken.SwitchToPush);
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0} - {1}  error message:{2}", this.GetType(),
                    System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace));
            }
        }

        private void ResetSystem()
        {

            // Starts BWC.exe from the application base directory. The modify-password flow calls
            // this right after requesting application shutdown.
            var assm = Assembly.GetEntryAssembly();
            string appPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BWC.exe");
            Process.Start(appPath);
        }

        /// <summary>
        /// Returns false while the content panel is hidden or nothing is selected. For the batch
        /// entry (SeqNum 0) it needs at least one unwritten user and IsValid. For a real device it
        /// needs IsValid, plus IsValidAPN when IsWriteAPN is on. Example: a real device with
        /// IsWriteAPN true, IsValid true and IsValidAPN false gives false.
        /// </summary>
        private bool CanWriteCommand()
        {
            if (!ShowRecorderContent) return false;

            if (CurrentDeviceModel != null)
            {
                if (CurrentDeviceModel.SeqNum == 0)
                {
                    return (this.userViewModel.UnWritedUsers.Count > 0) && IsValid;
                }
                else
                {
                    if (IsWriteAPN)
                    {
                        return IsValidAPN && IsValid;
                    }
                    else
                    {
                        return IsValid;
                    }
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reading back needs a visible content panel and a real device; the batch entry (SeqNum 0)
        /// is excluded.
        /// </summary>
        private bool CanRecoveryCommand()
        {
            if (!ShowRecorderContent) return false;
            return (CurrentDeviceModel != null) && (CurrentDeviceModel.SeqNum != 0);
        }

        /// <summary>
        /// Lets the user pick one .apk and installs it on every device from
        /// GetCanWriteDeviceModels, not just the selected one, one device after another. The catch
        /// is outside the loop, so an exception on one device ends the loop and the devices after
        /// it are not attempted. The busy overlay is lowered in finally.
        /// </summary>
        private async void OnInstallCommand()
        {
            if (CurrentDeviceModel == null)
                return;

            // The await happens inside the using block, so the dialog is disposed only after all
            // installs finish or fail.
            using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                openFileDialog.Title = LanguageReader.GetValue("ChooseFile");
                openFileDialog.Filter = "File(.apk)|*.apk";

                string appPath = string.Empty;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    appPath = openFileDialog.FileName;
                }
                else return;

                try
                {
                    Messenger.Default.Send<bool>(true, MessengerToken.IsProgmaming);

                    IList<DeviceModel> canWriteDeviceModels = RecorderOperation.Instance.GetCanWriteDeviceModels();
                    foreach (var item in canWriteDeviceModels)
                    {
                        await item.InstallApkAsync(appPath);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Warn(ex.ToString());
                }
                finally
                {
                    Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
                }
            }
        }

        /// <summary>
        /// After an OK/Cancel confirmation, a real device (SeqNum above 0) is reset alone and its
        /// parameters are reloaded into the view. For the batch entry every writable device is
        /// reset, each in its own try, so one failing device does not stop the others, and no
        /// result dialog is shown.
        /// </summary>
        private async void OnRestoreDefaultCommand()
        {
            if (CurrentDeviceModel == null)
                return;

            CMessageBoxResult result = CMessageBox.Show
            (
                 LanguageReader.GetValue("RestoreDefaultsConfirmation"),
                LanguageReader.GetValue("Tip"),
               CMessageBoxButton.OkCancel,
              CMessageBoxImage.Question
            );

            if (result != CMessageBoxResult.OK)
                return;

            try
            {
                LoadTips = LanguageReader.GetValue("LoadingWait");
                Messenger.Default.Send<bool>(true, MessengerToken.IsProgmaming);
                if (CurrentDeviceModel.SeqNum > 0)
                {
                    bool isFactoryReset = await CurrentDeviceModel.SetDeviceDefaultAsync();

                    // A false result returns without a dialog; the finally block still lowers the
                    // overlay.
                    if (!isFactoryReset) return;
                    // Clearing IsWriteAPN means the next write won't push an APN file until it is
                    // enabled again, and the reload copies the device's parameter collections back
                    // into the view.
                    IsWriteAPN = false;
                    UpdateDeviceDetailParamModels();

                    // The overlay is lowered before the result dialog is sent; finally lowers it
                    // once more.
                    Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
                    // Success is judged by the OperationStatus the device model sets,
                    // FactoryDefaultsSucceeded, not by the returned bool.
                    var operationStatus = CurrentDeviceModel.OperationStatus;
                    if (operationStatus == OperationStatus.FactoryDefaultsSucceeded)
                    {
                        DialogMessage message = new DialogMessage(LanguageReader.GetValue("FactoryResetSucceeded"), null);
                        message.Icon = MessageBoxImage.Information;
                        Messenger.Default.Send(message, Token.MessageBox);
                    }
                    else
                    {
                        DialogMessage message = new DialogMessage(LanguageReader.GetValue("FactoryResetFailed"), null);
                        message.Icon = MessageBoxImage.Error;
                        Messenger.Default.Send(message, Token.MessageBox);
                    }
                }
                else
                {
                    var canWriteDeviceModels = RecorderOperation.Instance.GetCanWriteDeviceModels();
                    foreach (var item in canWriteDeviceModels)
                    {
                        try
                        {
                            await item.SetDeviceDefaultAsync();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Warn(ex.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
            finally
            {
                Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
            }
        }

        /// <summary>
        /// The command's predicate requires a selected device, which this method uses without
        /// checking. The temp APN file is deleted before loading, so afterwards its presence tells
        /// whether the template carried APN data.
        /// </summary>
        private async void OnImportParameterCommand()
        {
            using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                openFileDialog.Title = LanguageReader.GetValue("ChooseFile");
                openFileDialog.Filter = "File(.tpl)|*.tpl";
                // Opens in plug\Template under the application base folder; the path is built by
                // string concatenation with a backslash.
                openFileDialog.InitialDirectory = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\plug\\Template";

                string filePath = string.Empty;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    filePath = openFileDialog.FileName;
                }
                else return;

                try
                {
                    if (File.Exists(ApnConfigFilePathTemp))
                    {
                        File.Delete(ApnConfigFilePathTemp);
                    }
                    bool success = await CurrentDeviceModel.LoadTemplateAsync(filePath, ApnConfigFilePathTemp);
                    if (success)
                    {
                        // If LoadTemplateAsync left a file at the temp path, APN writing is
                        // switched on; if not, it is switched off. Example: a template without APN
                        // data leaves no file, so IsWriteAPN becomes false.
                        IsWriteAPN = File.Exists(ApnConfigFilePathTemp);
                        UpdateDeviceDetailParamModels();

                        CMessageBox.Show
                        (
                             LanguageReader.GetValue("ImportSucceed"),
                             LanguageReader.GetValue("Tip"),
                            CMessageBoxImage.Information
                        );
                    }
                    else
                    {
                        CMessageBox.Show
                        (
                            LanguageReader.GetValue("ImportFail"),
                            LanguageReader.GetValue("Tip"),
                           CMessageBoxImage.Error
                        );
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                    CMessageBox.Show
                    (
                         LanguageReader.GetValue("ImportFail"),
                         LanguageReader.GetValue("Tip"),
                        CMessageBoxImage.Error
                    );
                }
            }
        }

        /// <summary>
        /// 启动批量推送应用程序
        /// </summary>
        private void OnStartBulkPushCommand()
        {

            // An empty install folder, from a missing key or a failed read, ends the command with
            // nothing started.
            string appInstallPath = GetBulkPushAppFileInstallPath();
            if (string.IsNullOrWhiteSpace(appInstallPath))
            {
                return;
            }
            // The executable name is fixed and joined to the install folder from the registry;
            // ProcessStart does nothing if the file is absent. This application is then shut down.
            string bulkPushExePath = Path.Combine(appInstallPath, "JALREVAN.BulkPush.exe");
            ProcessStart(bulkPushExePath);
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Reads InstallLocation from a fixed uninstall key under HKLM in the 32-bit registry view.
        /// A missing key returns an empty string, and so does a value that is not of kind String.
        /// Exceptions are logged and also return an empty string, for example the IOException
        /// GetValueKind throws when the value does not exist.
        /// </summary>
        private string GetBulkPushAppFileInstallPath()
        {
            string registeryPath = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{AE6591B6-937F-4D0E-A6F8-58EEDB87FF8F}_is1";

            try
            {
                var localMachine = Microsoft.Win32.Registry.LocalMachine;
                var backupPath = localMachine.OpenSubKey(registeryPath);

                if (backupPath == null)
                {
                    return string.Empty;
                }
                object value = backupPath.GetValue("InstallLocation");
                Microsoft.Win32.RegistryValueKind valueKind = backupPath.GetValueKind("InstallLocation");

                if (valueKind == Microsoft.Win32.RegistryValueKind.String)
                {
                    return Convert.ToString(value);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e.ToString());
            }

            return string.Empty;
        }

        private void ProcessStart(string appPath)
        {
            // Returns without error when the path is blank or the file does not exist, so callers
            // get no signal that nothing started.
            if (string.IsNullOrWhiteSpace(appPath) || !System.IO.File.Exists(appPath))
                return;

            System.Diagnostics.Process.Start(new ProcessStartInfo { FileName = appPath, WindowStyle = ProcessWindowStyle.Normal, CreateNoWindow = true, UseShellExecute = false, Verb = "RunAs" });
        }

        private void OnSaveParameterCommand()
        {
            // Opens the save-template dialog modally with a fresh view model. Writing the file
            // happens in the SaveTemplate handler registered in RegisterSaveTemplate, which
            // expects the target path as its payload.
            SaveParameterTemplateWindow window = new SaveParameterTemplateWindow();
            saveParameterViewModel = new SaveParameterViewModel() { };
            window.DataContext = saveParameterViewModel;
            window.Owner = System.Windows.Application.Current.MainWindow;
            window.ShowDialog();
        }

        /// <summary>
        /// Steps in order: disable the UI, check the device date/time, raise the overlay, push the
        /// APN file if enabled, write (batch or single), lower the overlay, then report. A failed
        /// APN push returns before any parameter is written. The success dialog depends on
        /// CurrentDeviceModel.WriteState, which for a batch run is the batch entry's own state.
        /// </summary>
        private async void OnWriteCommand()
        {
            IsEnable = false;
            LoadTips = LanguageReader.GetValue("ProgamingWait");
            try
            {
                // A failed date/time check returns before the overlay is raised; finally still
                // sets IsEnable back to true and sends the overlay-off message.
                if (!CurrentDeviceModel.ValidateDateTime())
                {
                    DialogMessage message = new DialogMessage(LanguageReader.GetValue("DateTimeOutOfRange"), null);
                    message.Icon = MessageBoxImage.Error;
                    Messenger.Default.Send(message, Token.MessageBox);
                    return;
                }

                Messenger.Default.Send<bool>(true, MessengerToken.IsProgmaming);

                if (IsWriteAPN)
                {
                    bool success = await OnSendAPNInfoToTerminal();
                    if (!success)
                    {
                        DialogMessage message = new DialogMessage(LanguageReader.GetValue("AddAPNFailed"), null);
                        message.Icon = MessageBoxImage.Error;
                        Messenger.Default.Send(message, Token.MessageBox);
                        return;
                    }
                }

                if (CurrentDeviceModel.SeqNum == 0)
                {
                    // The batch entry hands the current unwritten-user queue to
                    // BatchWriteDataAsync, which pairs users with writable devices.
                    await BatchWriteDataAsync(this.userViewModel.UnWritedUsers);
                }
                else
                {
                    var result = await CurrentDeviceModel.WriteDataAsync();

                    // A false result shows Programmingfail. The success message below is decided
                    // separately by WriteState, not by this bool.
                    if (!result)
                    {
                        DialogMessage message = new DialogMessage(LanguageReader.GetValue("Programmingfail"), null);
                        message.Icon = MessageBoxImage.Error;
                        Messenger.Default.Send(message, Token.MessageBox);
                    }
                }

                Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
                if (CurrentDeviceModel.WriteState == WriteState.WriteSucceeded)
                {
                    DialogMessage message = new DialogMessage(LanguageReader.GetValue("Programmingsucceed"), null);
                    message.Icon = MessageBoxImage.Information;
                    Messenger.Default.Send(message, Token.MessageBox);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
            finally
            {
                IsEnable = true;
                Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
            }
        }

        private async void OnRecoveryCommand()
        {
            CMessageBoxResult result = CMessageBox.Show
            (
                LanguageReader.GetValue("ReadConfirmTip"),
                LanguageReader.GetValue("Tip"),
                Controls.CMessageBoxButton.OkCancel,
               Controls.CMessageBoxImage.Question
            );

            // Anything other than OK leaves the device untouched.
            if (result == CMessageBoxResult.OK)
                await ReadRecorderAsync();
        }

        /// <summary>
        /// 批量写
        /// </summary>
        /// <param name="unWritedUserModels"></param>
        /// <returns></returns>
        private async Task BatchWriteDataAsync(IList<UserModel> unWritedUserModels)
        {
            // Pairs users with devices in order: user i goes to the i-th writable device, and each
            // device is used once whether its write succeeded or not, so a failed user is not
            // retried on another device. Example: 3 users and 2 devices write users 1 and 2; the
            // loop breaks before user 3, whose status is never changed.
            if (unWritedUserModels == null || unWritedUserModels.Count == 0)
                return;

            // devices.Remove below changes this list as the loop goes on.
            var devices = RecorderOperation.Instance.GetCanWriteDeviceModels();
            if (devices == null || devices.Count == 0)
                return;

            foreach (var user in unWritedUserModels)
            {
                if (devices.Count == 0) break;

                user.WriteStatus = UserWriteStatus.Writing;
                // The Writing status is published before the device write starts, and
                // BatchWritedUser is published after a successful save, so listeners can follow
                // each user.
                Messenger.Default.Send<UserModel>(user, MessengerToken.BatchWritingUser);

                DeviceModel dv = devices.First();
                // The selected batch entry is passed along with the user to the first remaining
                // device.
                var isSuccess = await dv.BatchWriteDataAsync(user, CurrentDeviceModel);
                if (isSuccess)
                {
                    // After a successful write, the locally stored unwritten list is searched by
                    // both UserName and UserNo, and the match is marked as written.
                    UserModelCollection unwriteUsers = await UserConfigOperation.Instance.GetLocalunwriteUsersAsync();
                    UserModel wu = unwriteUsers.UserModels.Find(u => u.UserName.Equals(user.UserName) && u.UserNo.Equals(user.UserNo));
                    if (wu != null)
                    {
                        wu.IsWrited = true;
                        wu.WriteStatus = UserWriteStatus.Writed;
                    }

                    UserModelCollection uc = await UserConfigOperation.Instance.GetLocalwriteUsersAsync();
                    if (uc.UserModels == null)
                    {
                        uc.UserModels = new List<UserModel>();
                        uc.UserModels.Add(wu);
                    }
                    else
                    {
                        // Upsert by UserNo: the first matching record is removed and the new one
                        // is appended at the end. Example: stored [U2, U1] with U2 rewritten
                        // becomes [U1, U2']. A null UserModels list is replaced with a new list
                        // holding only this user.
                        var resultUsers = uc.UserModels.Where(u => u.UserNo.Equals(wu.UserNo)).ToList();
                        if (resultUsers.Count > 0)
                        {
                            uc.UserModels.Remove(resultUsers[0]);
                            uc.UserModels.Add(wu);
                        }
                        else
                        {
                            uc.UserModels.Add(wu);
                        }
                    }

                    await UserConfigOperation.Instance.SaveLocalwriteUsersAsync(uc);
                    user.WriteStatus = UserWriteStatus.Writed;
                    Messenger.Default.Send<UserModel>(user, MessengerToken.BatchWritedUser);

                    // Records which user was written to which device SeqNum; a later write to the
                    // same SeqNum replaces the entry. RemoveDevice uses it when that device is
                    // unplugged.
                    if (_writtedBatchUserDic.ContainsKey(dv.SeqNum))
                    {
                        _writtedBatchUserDic[dv.SeqNum] = user.UserNo;
                    }
                    else
                    {
                        _writtedBatchUserDic.Add(dv.SeqNum, user.UserNo);
                    }
                }
                devices.Remove(dv);
            }
        }

        /// <summary>
        /// 读取记录器
        /// </summary>
        /// <returns></returns>
        private async Task ReadRecorderAsync()
        {
            // Only a real device is read; for the batch entry this just raises and lowers the
            // overlay. The parameter views are refreshed only on ReadSucceeded; on any other
            // status they keep their previous values. Exceptions are logged as warnings.
            LoadTips = LanguageReader.GetValue("LoadingWait");
            Messenger.Default.Send<bool>(true, MessengerToken.IsProgmaming);
            try
            {
                if (CurrentDeviceModel.SeqNum > 0)
                {
                    await CurrentDeviceModel.ReadDataAsync();
                    if (CurrentDeviceModel.OperationStatus == OperationStatus.ReadSucceeded)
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
                Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
            }
        }

        private void OnLoadedCommand()
        {
            // Check status is refreshed before the device collection is taken, so the right panel
            // decision in RefreshRightView sees current statuses. Batch-entry visibility is
            // refreshed last.
            RecorderOperation.Instance.RefreshDeviceModelsCheckStatus();
            DeviceModels = RecorderOperation.Instance.DeviceModels;
            RefreshRightView();
            RecorderOperation.Instance.RefreshBatchDeviceModelVisibility();
        }

        private async void OnSelectionChangedCommand()
        {
            // No selection means nothing to do; the error texts and panels are left as they are.
            if (CurrentDeviceModel == null)
                return;

            this.ValidErrorMessage = string.Empty;
            this.ValidErrorMessageWithoutApn = string.Empty;
            // RecorderOperation's selection is updated before the early returns, so it follows the
            // user's choice even for devices that are then shown only as a tip.
            RecorderOperation.Instance.CurrentSelectDevice = CurrentDeviceModel;
            // Three states skip reading and show a tip instead, checked in this order: disk mode,
            // failed check, and a previous read failure. A device with ReadFailed is not read
            // again by selecting it.
            if (CurrentDeviceModel.DeviceMode == DeviceMode.DiskMode)
            {
                ShowDiskModeTipView();
                return;
            }

            if (CurrentDeviceModel.CheckStatus == CheckStatus.CheckFailed)
            {
                ShowCheckFaildTipView();
                return;
            }

            if (CurrentDeviceModel.OperationStatus == OperationStatus.ReadFailed)
            {
                ShowReadFaildTipView();
                return;
            }

            LoadTips = LanguageReader.GetValue("LoadingWait");
            Messenger.Default.Send<bool>(true, MessengerToken.IsProgmaming);

            try
            {
                if (CurrentDeviceModel.SeqNum > 0)
                {
                    // APK and other-setting support are taken before reading; APN support is taken
                    // after ReadDataAsync returns.
                    IsShowAppManagerView = CurrentDeviceModel.IsSupportedApkInstall();
                    IsShowOtherSetting = CurrentDeviceModel.IsSupportedOtherSettiong();
                    IsWriteAPN = false;

                    // Bulk push is disabled while a real device is selected and enabled for the
                    // batch entry below.
                    Messenger.Default.Send<bool>(false, MessengerToken.EnableBulkPush);

                    await CurrentDeviceModel.ReadDataAsync();
                    IsShowAPNSetting = CurrentDeviceModel.IsSupportedApnSetting();
                    OperationStatus result = CurrentDeviceModel.OperationStatus;
                    // ReadSucceeded copies the parameters and shows the content panel, and also
                    // sends AppInfoChanged if APK install is supported. ReadFailed and
                    // NoSupportedConfigVersion both show ReadingInfofail with their own tip view.
                    // Any other status leaves the panels unchanged.
                    switch (result)
                    {
                        case OperationStatus.ReadSucceeded:
                            UpdateDeviceDetailParamModels();
                            ShowRecorderContentView();
                            if (CurrentDeviceModel.IsSupportedApkInstall())
                            {
                                Messenger.Default.Send<string>(string.Empty, MessengerToken.AppInfoChanged);
                            }
                            break;
                        case OperationStatus.ReadFailed:
                            {
                                DialogMessage message = new DialogMessage(LanguageReader.GetValue("ReadingInfofail"), null);
                                message.Icon = MessageBoxImage.Error;
                                Messenger.Default.Send(message, Token.MessageBox);
                                ShowReadFaildTipView();
                            }
                            break;
                        case OperationStatus.NoSupportedConfigVersion:
                            {
                                DialogMessage message = new DialogMessage(LanguageReader.GetValue("ReadingInfofail"), null);
                                message.Icon = MessageBoxImage.Error;
                                Messenger.Default.Send(message, Token.MessageBox);
                                ShowNoSupportConfigVersionTipView();
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    IsShowAppManagerView = false;
                    IsShowOtherSetting = false;
                    IsShowAPNSetting = false;
                    IsWriteAPN = false;

                    Messenger.Default.Send<bool>(true, MessengerToken.EnableBulkPush);

                    // Batch branch: users are loaded for the batch entry's model name, model
                    // number and config version, then the default template is loaded into the
                    // batch entry before parameter 4125 is adjusted.
                    await this.userViewModel.OnLoadedUsersAsync(CurrentDeviceModel.ModelName, CurrentDeviceModel.ModelNumber, CurrentDeviceModel.ConfigVersion);


                    await CurrentDeviceModel.LoadDefaultTemplateAsync();
                    // First throws when no device has a non-empty SN; that exception reaches the
                    // catch below and shows ReadingInfofail.
                    var deviceModel = DeviceModels.First(d => !string.IsNullOrEmpty(d.SN));

                    if (deviceModel != null)
                    {
                        var controlPlatformType = deviceModel.GetControlPlatformType();
                        if (controlPlatformType != -1)
                        {
                            // The value from GetControlPlatformType is written into parameter 4125
                            // of the batch entry's template. Example: a return of 2 sets "2"; -1
                            // leaves the template value as it was.
                            var detail = CurrentDeviceModel.DetailParamModels.FirstOrDefault(p => p.ParamId == 4125);

                            if (detail != null)
                            {
                                detail.SetParamValue(controlPlatformType.ToString());
                            }
                        }
                    }

                    UpdateDeviceDetailParamModels();
                    ShowRecorderContentView();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
                DialogMessage message = new DialogMessage(LanguageReader.GetValue("ReadingInfofail"), null);
                message.Icon = MessageBoxImage.Error;
                Messenger.Default.Send(message, Token.MessageBox);
            }
            finally
            {
                Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
            }
        }

        private void OnImportUserCommand()
        {

        }

        private async void OnUpGradeCommand(DeviceModel obj)
        {
            try
            {
                // The settings file is <assembly path>.config next to this assembly. If it is
                // missing, a FileNotFoundException goes to the catch, which looks up its message
                // text with LanguageReader.GetValue for the dialog.
                string configFilePath = string.Format("{0}.config", GetType().Assembly.Location);
                if (!File.Exists(configFilePath))
                    throw new FileNotFoundException("Can't find the config file");

                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                fileMap.ExeConfigFilename = configFilePath;
                var configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = LanguageReader.GetValue("FmUp");
                openFileDialog.Filter = "Upgrade File(*.bin;*.zip)|*.bin;*.zip";

                // appSettings must contain a UserTemplatePath key. An empty value or a folder that
                // no longer exists falls back to plug\Template.
                string firmwareFilePath = configuration.AppSettings.Settings["UserTemplatePath"].Value;
                if (string.IsNullOrEmpty(firmwareFilePath) || !Directory.Exists(firmwareFilePath))
                {
                    openFileDialog.InitialDirectory = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\plug\\Template";
                }
                else
                {
                    openFileDialog.InitialDirectory = firmwareFilePath;
                }

                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // The chosen file's folder is stored back into UserTemplatePath and saved, so the
                // next upgrade dialog opens there.
                configuration.AppSettings.Settings["UserTemplatePath"].Value = Path.GetDirectoryName(openFileDialog.FileName);
                configuration.Save();

                LoadTips = LanguageReader.GetValue("LoadingWait");
                Messenger.Default.Send<bool>(true, MessengerToken.IsProgmaming);
                // The device exposes a disk path for the file copy. An empty path is logged, the
                // overlay is lowered, and the method returns without a message box.
                string diskDriver = await obj.GetDeviceDiskDriverAsync();
                if (string.IsNullOrEmpty(diskDriver))
                {
                    LogHelper.Error("OnUSBToMSDCCommand:USB To MSDC Failed");
                    Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
                    return;
                }

                // The copy runs on a pool thread. The overlay-off message and the result text are
                // sent from inside that task, as plain strings on Token.MessageBox, before
                // ShowDiskModeTipView runs.
                await Task.Run(async () =>
                {
                    bool isCopied = await Task.Run(() => FileHelper.CopyFile(openFileDialog.FileName, diskDriver));
                    Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
                    if (isCopied)
                        Messenger.Default.Send<string>(LanguageReader.GetValue("UpdateFirmwareSuccess"), Token.MessageBox);
                    else
                        Messenger.Default.Send<string>(LanguageReader.GetValue("UpdateFirmwareFail"), Token.MessageBox);
                });
                // The disk-mode tip is shown after the copy, whether it succeeded or not.
                ShowDiskModeTipView();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
                DialogMessage message = new DialogMessage(LanguageReader.GetValue(ex.Message), null);
                message.Icon = MessageBoxImage.Error;
                Messenger.Default.Send(message, Token.MessageBox);
            }
        }

        /// <summary>
        /// 发送APN文件
        /// </summary>
        private async Task<bool> OnSendAPNInfoToTerminal()
        {
            // Any exception, including the one ConstructAPNInfoToXml throws with the original
            // message, is logged by message only and becomes false, which OnWriteCommand reports
            // as AddAPNFailed.
            try
            {
                // The file is removed and rewritten on every push. SendAPNFile then checks that it
                // exists, so an empty APN set leaves no file and the push fails.
                if (File.Exists(ApnConfigFilePath))
                    File.Delete(ApnConfigFilePath);
                if (ApnInfoToFile(ApnConfigFilePath))
                {
                    return await SendAPNFile(ApnConfigFilePath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("OnSendAPNInfoToTerminal: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 创建APN配置xml文件
        /// </summary>
        /// <param name="apnFileName"></param>
        private bool ApnInfoToFile(string apnFileName)
        {
            // Returns true without writing anything when GetApnDetail gives null (APN writing off)
            // or an empty list. A validation error in GetApnDetail produces an empty list, not
            // null, so it also ends here with true and no file.
            var apnDetails = GetApnDetail();
            if (apnDetails != null && apnDetails.Count > 0)
            {
                return ConstructAPNInfoToXml(apnFileName, apnDetails);
            }
            return true;
        }

        private List<APNDetail> GetApnDetail()
        {
            // Null means no APN data to write, either because writing is off or because there is
            // no collection.
            if (APNDetailParamModels == null || !IsWriteAPN)
            {
                return null;
            }
            List<APNDetail> detailList = new List<APNDetail>();
            try
            {
                // One APNDetail is filled from the whole collection, keyed by ParamId. Unknown ids
                // are ignored, and if an id repeats, the later value wins. Name, apn, mcc and mnc
                // must not be blank; a blank one throws, and the catch returns the list without
                // this detail.
                APNDetail apnDetail = new APNDetail();
                foreach (ParamModel detail in APNDetailParamModels)
                {
                    switch (detail.ParamId)
                    {
                        case 0x1194:
                            apnDetail.name = detail.ParamValue;
                            if (string.IsNullOrWhiteSpace(apnDetail.name))
                            {
                                throw new Exception("name cannot be empty.");
                            }
                            break;
                        case 0x1195:
                            apnDetail.apn = detail.ParamValue;
                            if (string.IsNullOrWhiteSpace(apnDetail.apn))
                            {
                                throw new Exception("apn cannot be empty.");
                            }
                            break;
                        case 0x1196:
                            apnDetail.proxy = detail.ParamValue;
                            break;
                        case 0x1197:
                            apnDetail.port = detail.ParamValue;
                            break;
                        case 0x1198:
                            apnDetail.user = detail.ParamValue;
                            break;
                        case 0x1199:
                            apnDetail.password = detail.ParamValue;
                            break;
                        case 0x119a:
                            apnDetail.server = detail.ParamValue;
                            break;
                        case 0x119b:
                            apnDetail.mmsc = detail.ParamValue;
                            break;
                        case 0x119c:
                            apnDetail.mmsproxy = detail.ParamValue;
                            break;
                        case 0x119d:
                            apnDetail.mmsport = detail.ParamValue;
                            break;
                        case 0x119e:
                            apnDetail.mcc = detail.ParamValue;
                            if (string.IsNullOrWhiteSpace(apnDetail.mcc))
                            {
                                throw new Exception("mcc cannot be empty.");
                            }
                            break;
                        case 0x119f:
                            apnDetail.mnc = detail.ParamValue;
                            if (string.IsNullOrWhiteSpace(apnDetail.mnc))
                            {
                                throw new Exception("mnc cannot be empty.");
                            }
                            break;
                        case 0x11a0:
                            apnDetail.authtype = detail.ParamValue;
                            break;
                        case 0x11a1:
                            // A blank type becomes the literal default.
                            apnDetail.type = string.IsNullOrWhiteSpace(detail.ParamValue) ? "default" : detail.ParamValue;
                            break;
                        case 0x11a2:
                            // The stored number is cast to NetProtocol and written as its enum
                            // name. An unparseable value becomes 0 through ConvertToInt32; a
                            // number with no matching member is written as digits.
                            apnDetail.protocol = ((NetProtocol)ConvertToInt32(detail.ParamValue)).ToString();
                            break;
                        case 0x11a3:
                            apnDetail.roaming_protocol = ((NetProtocol)ConvertToInt32(detail.ParamValue)).ToString();
                            break;
                        case 0x11a4:
                            // Only the exact string 1 gives true; anything else, including empty,
                            // gives false, both written in lower case.
                            apnDetail.carrier_enabled = (detail.ParamValue == "1").ToString().ToLower();
                            break;
                        case 0x11a6:
                            // A parameter that is not a multi-select model yields an empty bitmask
                            // string.
                            apnDetail.bearer_bitmask = CombineBearerBitmask(detail);
                            break;
                        case 0x11a7:
                            // Same number-to-enum-name conversion as protocol, using MVNOType.
                            apnDetail.mvno_type = ((MVNOType)ConvertToInt32(detail.ParamValue)).ToString();
                            break;
                        case 0x11a8:
                            apnDetail.mvno_match_data = detail.ParamValue;
                            break;
                        default:
                            break;
                    }
                }
                // Reached only if no required field threw, so the list holds either one detail or
                // none.
                detailList.Add(apnDetail);
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetApnDetail: get apn info failed " + ex.Message);
            }
            return detailList;
        }

        /// <summary>
        /// 将所有选中的频段转换为bitmask
        /// </summary>
        /// <param name="detail"></param>
        /// <returns></returns>
        private string CombineBearerBitmask(ParamModel detail)
        {
            // ORs one bit per selected range value: value v sets bit v-1. Example: selected 1, 3
            // and 14 give 1 | 4 | 8192 = 8197, returned as "8197". Blank, unparseable or
            // non-positive values are skipped, and nothing selected gives "0". C# masks int shift
            // counts to five bits, so only values 1 to 32 map to distinct bits.
            MultSelectParamModel mulSelectDetail = detail as MultSelectParamModel;
            if (mulSelectDetail == null)
            {
                return string.Empty;
            }

            int result = 0;
            foreach (UIMultiRangeValue item in mulSelectDetail.RangeValues)
            {
                if (item.IsSelected && !string.IsNullOrWhiteSpace(item.Value))
                {
                    int value = ConvertToInt32(item.Value);
                    if (value > 0)
                    {
                        result = result | (1 << (value - 1));
                    }
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Falls back to defaultValue whenever Convert.ToInt32 throws, for example on text such as
        /// x or 1.5 or on an out-of-range number; a null object gives 0 without throwing.
        /// </summary>
        private int ConvertToInt32(object obj, int defaultValue = 0)
        {
            try
            {
                return Convert.ToInt32(obj);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }


        /// <summary>
        /// 使用linq创建xml配置文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="detailList"></param>
        private bool ConstructAPNInfoToXml(string filePath, List<APNDetail> detailList)
        {
            // Writes <apns><apn .../></apns> with one attribute per APNDetail member, named by
            // GetPropertyName. Fields left null, such as parameters absent from the collection,
            // produce no attribute because SetAttributeValue with null omits it. A null list
            // returns false; errors are rethrown as a new Exception carrying only the original
            // message.
            try
            {
                if (detailList == null)
                {
                    return false;
                }
                string root = "apns";
                string node = "apn";
                XDocument xmlDoc = new XDocument();
                XElement rootElement = new XElement(root);
                XElement nameElement = new XElement(node);
                foreach (APNDetail detail in detailList)
                {
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.name), detail.name);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.apn), detail.apn);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.proxy), detail.proxy);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.port), detail.port);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.user), detail.user);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.password), detail.password);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.server), detail.server);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.mmsc), detail.mmsc);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.mmsproxy), detail.mmsproxy);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.mmsport), detail.mmsport);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.mcc), detail.mcc);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.mnc), detail.mnc);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.authtype), detail.authtype);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.type), detail.type);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.protocol), detail.protocol);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.roaming_protocol), detail.roaming_protocol);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.carrier_enabled), detail.carrier_enabled);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.bearer_bitmask), detail.bearer_bitmask);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.mvno_type), detail.mvno_type);
                    nameElement.SetAttributeValue(GetPropertyName<APNDetail>(u => u.mvno_match_data), detail.mvno_match_data);
                }
                rootElement.Add(nameElement);
                xmlDoc.Add(rootElement);
                // Save overwrites any existing file at the path.
                xmlDoc.Save(filePath);
                return true;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        public string GetPropertyName<T>(Expression<Func<T, string>> expr)
        {
            // Reads the member name from a lambda such as u => u.name, which gives name. The body
            // must be a plain member access; anything else fails the cast with
            // InvalidCastException.
            return ((MemberExpression)expr.Body).Member.Name;
        }

        /// <summary>
        /// 推送APN信息到记录器
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private async Task<bool> SendAPNFile(string fileName)
        {
            // The device comes from the view model the service locator returns, not from this
            // instance directly, and the file must exist; otherwise false is returned without a
            // push.
            DeviceModel device = GetCurrentDeviceModel();
            if (device != null && File.Exists(fileName))
            {
                return await device.PushAPNInfoFileAsync(fileName);
            }
            return false;
        }

        private DeviceModel GetCurrentDeviceModel()
        {
            // This is the selection of whatever RecorderSettingViewModel the locator supplies,
            // which matches this object's selection only when the locator returns this same
            // instance.
            RecorderSettingViewModel viewModel = ServiceLocator.Current.GetInstance<RecorderSettingViewModel>();
            if (viewModel == null)
                return null;
            return viewModel.CurrentDeviceModel;
        }

        private void OnFormatCommand(DeviceModel obj)
        {
            // The confirmation is a DialogMessage whose callback runs after the user answers. On
            // OK, FormatCard runs on a pool thread, then there is a fixed wait before the overlay
            // is lowered and the result is reported. Other answers do nothing.
            DialogMessage message = new DialogMessage(LanguageReader.GetValue("IsFormatDisk"), async (messageBoxResult) =>
            {
                if (messageBoxResult == MessageBoxResult.OK)
                {
                    LoadTips = LanguageReader.GetValue("LoadingWait");
                    Messenger.Default.Send<bool>(true, MessengerToken.IsProgmaming);
                    bool result = await Task.Run(() => obj.FormatCard());
                    // The wait length depends on the tenth character of ModelNumber: S or F waits
                    // 30 seconds, anything else waits 2. Example: 012345678S waits 30 seconds.
                    // ModelNumber needs at least ten characters for this check.
                    if (obj.ModelNumber.Substring(9, 1).Equals("S") || obj.ModelNumber.Substring(9, 1).Equals("F"))
                    {
                        await Task.Delay(TimeSpan.FromSeconds(30));
                    }
                    else
                    {
                        await Task.Delay(TimeSpan.FromSeconds(2));
                    }

                    Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);

                    if (result)
                    {
                        DialogMessage message1 = new DialogMessage(LanguageReader.GetValue("FormattingSucceeded"), null);
                        message1.Icon = MessageBoxImage.Information;
                        Messenger.Default.Send(message1, Token.MessageBox);
                    }
                    else
                    {
                        DialogMessage message2 = new DialogMessage(LanguageReader.GetValue("FormattingFailed"), null);
                        message2.Icon = MessageBoxImage.Error;
                        Messenger.Default.Send(message2, Token.MessageBox);
                    }

                }
            });
            message.Icon = MessageBoxImage.Question;
            Messenger.Default.Send(message, Token.MessageBox);
        }

        private void OnPowerOffCommand()
        {
            // Confirmation works like the format command: the callback acts only on OK. The
            // one-second delay runs before the overlay is lowered and the result dialog is sent.
            DialogMessage message = new DialogMessage(LanguageReader.GetValue("IsPowerOffDevice"), async (messageBoxResult) =>
            {
                if (messageBoxResult == MessageBoxResult.OK)
                {
                    LoadTips = LanguageReader.GetValue("LoadingWait");

                    Messenger.Default.Send<bool>(true, MessengerToken.IsProgmaming);
                    // Power off applies only to a real device. For the batch entry the overlay
                    // raised above is cleared at once.
                    if (CurrentDeviceModel.SeqNum > 0)
                    {
                        bool result = await Task.Run<bool>(() => PowerOff());
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);

                        if (result)
                        {
                            DialogMessage message1 = new DialogMessage(LanguageReader.GetValue("PowerOffSucceeded"), null);
                            message1.Icon = MessageBoxImage.Information;
                            Messenger.Default.Send(message1, Token.MessageBox);
                        }
                        else
                        {
                            DialogMessage message2 = new DialogMessage(LanguageReader.GetValue("PowerOffFailed"), null);
                            message2.Icon = MessageBoxImage.Error;
                            Messenger.Default.Send(message2, Token.MessageBox);
                        }
                    }
                    else
                    {
                        Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
                    }
                }
            });
            message.Icon = MessageBoxImage.Question;
            Messenger.Default.Send(message, Token.MessageBox);
        }

        private bool PowerOff()
        {
            // Reads CurrentDeviceModel when the pool task runs, so the device powered off is the
            // selection at that moment, not a reference captured when the dialog opened.
            return CurrentDeviceModel.PowerOff();
        }

        private async void OnUSBToMSDCCommand(DeviceModel obj)
        {
            try
            {
                // The batch entry has no disk of its own, so SeqNum 0 returns before the overlay
                // is raised.
                if (obj.SeqNum == 0) return;
                LoadTips = LanguageReader.GetValue("LoadingWait");
                Messenger.Default.Send<bool>(true, MessengerToken.IsProgmaming);
                string diskDriver = await obj.GetDeviceDiskDriverAsync();

                if (string.IsNullOrEmpty(diskDriver))
                {
                    Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
                    LogHelper.Error("OnUSBToMSDCCommand:USB To MSDC Failed");
                    return;
                }
                // After a disk path is obtained, the right panel switches to the disk-mode tip and
                // Explorer opens at that path. An exception lowers the overlay and shows
                // Switchingfail.
                ShowDiskModeTipView();
                Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
                Process.Start(@"Explorer.exe", diskDriver);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
                Messenger.Default.Send<bool>(false, MessengerToken.IsProgmaming);
                DialogMessage message = new DialogMessage(LanguageReader.GetValue("Switchingfail"), null);
                message.Icon = MessageBoxImage.Error;
                Messenger.Default.Send(message, Token.MessageBox);
            }
        }

        private void UpdateDeviceDetailParamModels()
        {
            // Requires a selected device. The three collections are taken from the device, and
            // both validity flags go back to true before command availability is re-queried.
            UserParamModels = CurrentDeviceModel.UserParamModels;
            DetailParamModels = CurrentDeviceModel.DetailParamModels;
            APNDetailParamModels = CurrentDeviceModel.APNDetailParamModels;
            IsValid = true;
            IsValidAPN = true;
            InvalidateRequerySuggested();
        }

        private void ShowDiskModeTipView()
        {
            // Every tip view hides the content panel and the welcome panel and shows the status
            // panel, then sends a key on TipInfoHandle that names the tip for the receiving view:
            // DiskMode here.
            ShowRecorderContent = false;
            ShowDeviceStatus = true;
            ShowWelcomeForm = false;

            Messenger.Default.Send<string>("DiskMode", MessengerToken.TipInfoHandle);
            InvalidateRequerySuggested();
        }

        private void ShowReadFaildTipView()
        {
            ShowRecorderContent = false;
            ShowDeviceStatus = true;
            ShowWelcomeForm = false;

            // Same panel layout as the disk-mode tip, with the ReadFaild key.
            Messenger.Default.Send<string>("ReadFaild", MessengerToken.TipInfoHandle);
            InvalidateRequerySuggested();
        }

        private void ShowNoSupportConfigVersionTipView()
        {
            ShowRecorderContent = false;
            ShowDeviceStatus = true;
            ShowWelcomeForm = false;
            // Same panel layout, with the NoSupportConfigVersion key, used when the device reports
            // a config version that is not supported.
            Messenger.Default.Send<string>("NoSupportConfigVersion",
                MessengerToken.TipInfoHandle);
            InvalidateRequerySuggested();
        }
        private void ShowCheckFaildTipView()
        {
            ShowRecorderContent = false;
            ShowDeviceStatus = true;
            ShowWelcomeForm = false;

            // Same panel layout, with the CheckFaild key, for devices whose check status failed.
            Messenger.Default.Send<string>("CheckFaild", MessengerToken.TipInfoHandle);
            InvalidateRequerySuggested();
        }

        private void ShowUnCheckedTipView()
        {
            // The no-device tip also hides the install button and sends NoDevices.
            ShowRecorderContent = false;
            ShowDeviceStatus = true;
            ShowWelcomeForm = false;
            IsShowInstallAppButton = false;

            Messenger.Default.Send<string>("NoDevices", MessengerToken.TipInfoHandle);
            InvalidateRequerySuggested();
        }

        private void ShowWelcomeTipView()
        {
            // The welcome panel sends no tip key; it only switches the three panel flags.
            ShowWelcomeForm = true;
            ShowRecorderContent = false;
            ShowDeviceStatus = false;
            InvalidateRequerySuggested();
        }

        private void ShowRecorderContentView()
        {
            // The install-button visibility is computed before the status and welcome panels are
            // hidden, and the re-query at the end picks up the newly visible content for the
            // command predicates.
            ShowRecorderContent = true;
            ShowInstallAppButton();
            ShowDeviceStatus = false;
            ShowWelcomeForm = false;
            InvalidateRequerySuggested();
        }

        private void ShowInstallAppButton()
        {
            // With the batch entry selected, the button follows whether the first device with a
            // serial supports APK install; First throws if no device has a serial. Otherwise it
            // needs more than one real device with a serial, all in one group of ModelNumber,
            // ModelName and ConfigVersion. Example: two identical devices form one group and show
            // the button if supported; two with different ConfigVersion form two groups and hide
            // it; a single device hides it.
            if (CurrentDeviceModel != null && CurrentDeviceModel.SeqNum == 0)
            {
                DeviceModel device = DeviceModels.First(d => !string.IsNullOrEmpty(d.SN));
                IsShowInstallAppButton = device != null && device.IsSupportedApkInstall();
            }
            else
            {
                if (DeviceModels != null && DeviceModels.Where(dv => dv.SeqNum > 0 && !string.IsNullOrEmpty(dv.SN)).Count() > 1)
                {
                    var models = DeviceModels.Where(dv => dv.SeqNum > 0 && !string.IsNullOrEmpty(dv.SN))
                        .GroupBy(dv => new { dv.ModelNumber, dv.ModelName, dv.ConfigVersion }).ToList();
                    if (models == null || models.Count != 1)
                    {
                        IsShowInstallAppButton = false;
                        return;
                    }
                    DeviceModel device = DeviceModels.First(d => !string.IsNullOrEmpty(d.SN));
                    IsShowInstallAppButton = device != null && device.IsSupportedApkInstall();
                }
                else
                {
                    IsShowInstallAppButton = false;
                }
            }
        }

        private void Instance_UsbLinked(object sender, UsbLinkedEventArgs e)
        {
            // LinkUp and LinkDown carry the device SeqNum; any other link status is ignored.
            switch (e.DeviceLinkStatus)
            {
                case DeviceLinkStatus.LinkUp:
                    AddDevice(e.SeqNum);
                    break;
                case DeviceLinkStatus.LinkDown:
                    RemoveDevice(e.SeqNum);
                    break;
                default:
                    break;
            }
        }

        private void RemoveDevice(int seqNum)
        {
            if (CurrentDeviceModel != null)
            {
                // Selection is reset when the unplugged device is the selected one, or when the
                // batch entry is selected but no longer visible. In that case
                // NotificationSelectAll is sent with true, the error texts are cleared, and the
                // welcome panel is shown if RecorderOperation asks for it.
                if (CurrentDeviceModel.SeqNum == seqNum ||
                    (CurrentDeviceModel.SeqNum == 0 && !CurrentDeviceModel.Visibility))
                {
                    Messenger.Default.Send<bool>(true, MessengerToken.NotificationSelectAll);
                    this.ValidErrorMessage = string.Empty;
                    this.ValidErrorMessageWithoutApn = string.Empty;
                    if (RecorderOperation.Instance.IsShowWelcomeView())
                    {
                        ShowWelcomeTipView();
                    }
                }
            }
            RefreshRightView();

            // If a batch user was written to this SeqNum, its UserNo is sent on
            // RefreshUsersAndReloadWrited and the pair is forgotten. Example: user 007 written to
            // device 3, then device 3 unplugged, sends 007 and removes key 3.
            if (_writtedBatchUserDic.ContainsKey(seqNum))
            {
                Messenger.Default.Send<string>(_writtedBatchUserDic[seqNum], MessengerToken.RefreshUsersAndReloadWrited);
                _writtedBatchUserDic.Remove(seqNum);
            }
        }

        private void AddDevice(int seqNum)
        {
            // A newly linked device only triggers a right-panel refresh; it is neither selected
            // nor read here.
            RefreshRightView();
        }

        /// <summary>
        /// 根据条件刷新右边展现
        /// </summary>
        private void RefreshRightView()
        {
            // The install button is recomputed first. The no-device view takes priority over
            // welcome, welcome is shown only when nothing is selected, and otherwise the current
            // panel is kept.
            ShowInstallAppButton();
            if (RecorderOperation.Instance.IsShowNoDeviceView())
            {
                ShowUnCheckedTipView();
            }
            else if (RecorderOperation.Instance.IsShowWelcomeView() && CurrentDeviceModel == null)
            {
                ShowWelcomeTipView();
            }
            InvalidateRequerySuggested();
        }


        public override void Cleanup()
        {
            // Detaches the UsbLinked handler and removes the SaveTemplate and Language
            // registrations after the base cleanup.
            base.Cleanup();
            RecorderOperation.Instance.UsbLinked -= Instance_UsbLinked;
            Messenger.Default.Unregister<string>(this, MessengerToken.SaveTemplate);
            Messenger.Default.Unregister<string>(this, MessengerToken.Language);
        }

        public void ApplyAssociation(ParamModel paramModel)
        {
            if (CurrentDeviceModel != null)
            {

                // Parameter 4125 triggers the device's parameterless ApplyAssociation; every other
                // parameter is passed on as is. With no device selected, nothing happens.
                if (paramModel.ParamId == 4125)
                {
                    CurrentDeviceModel.ApplyAssociation();
                }
                else
                {
                    CurrentDeviceModel.ApplyAssociation(paramModel);
                }
            }
        }

        private void InvalidateRequerySuggested()
        {
            // BeginInvoke queues the re-query on the UI dispatcher, so callers on any thread can
            // use it; CommandManager then asks every command's predicate again.
            // Application.Current must exist when this is called.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                CommandManager.InvalidateRequerySuggested();
            }));
        }
    }
}
