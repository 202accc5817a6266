using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GALTANEX.DeviceService.Exceptions;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.Model.Authority;
using GALTANEX.DeviceSDK.Models;
using JALREVAN.Common.Models.Param;
using Service = GALTANEX.DeviceService.DeviceService;
using ServiceDeviceMode = GALTANEX.DeviceService.Model.DeviceMode;

namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// A recorder in the device list (SeqNum 1, 2, ...) or the batch entry (SeqNum 0, the
    /// settings written to every recorder of one model): its identity, state and parameters, and
    /// what can be done on it through the device service, with the signed-in account's password.
    /// </summary>
    public class DeviceModel : ObservableObject
    {
        /// <summary>
        /// The APN parameters (shown apart): ids 4500 to 4520.
        /// </summary>
        private const int FirstApnParamId = 4500, LastApnParamId = 4520;

        private string _sn;
        private string _modelName;
        private string _modelNumber;
        private string _configVersion;
        private int _seqNum;
        private CheckStatus _checkStatus;
        private OperationStatus _operationStatus;
        private WriteState _writeState;
        private bool _visibility = true;
        private ObservableCollection<ParamModel> _detailParamModels = new ObservableCollection<ParamModel>();
        private ObservableCollection<ParamModel> _apnDetailParamModels = new ObservableCollection<ParamModel>();
        private Template _template;

        public DeviceModel()
        {
            UserParamModels = new ObservableCollection<ParamModel>();
        }

        public string SN
        {
            get { return _sn; }
            set { Set(ref _sn, value); }
        }

        public string ModelName
        {
            get { return _modelName; }
            set { Set(ref _modelName, value); }
        }

        /// <summary>
        /// The 50-character model number.
        /// </summary>
        public string ModelNumber
        {
            get { return _modelNumber; }
            set { Set(ref _modelNumber, value); }
        }

        public string ConfigVersion
        {
            get { return _configVersion; }
            set { Set(ref _configVersion, value); }
        }

        /// <summary>
        /// Place in the device list, from 1; 0 is the batch entry.
        /// </summary>
        public int SeqNum
        {
            get { return _seqNum; }
            set { Set(ref _seqNum, value); }
        }

        public CheckStatus CheckStatus
        {
            get { return _checkStatus; }
            internal set { Set(ref _checkStatus, value); }
        }

        public OperationStatus OperationStatus
        {
            get { return _operationStatus; }
            internal set { Set(ref _operationStatus, value); }
        }

        public WriteState WriteState
        {
            get { return _writeState; }
            internal set { Set(ref _writeState, value); }
        }

        /// <summary>
        /// Whether the entry is listed (the batch entry only while there is a batch to write).
        /// </summary>
        public bool Visibility
        {
            get { return _visibility; }
            internal set { Set(ref _visibility, value); }
        }

        /// <summary>
        /// The mode the recorder is linked in now.
        /// </summary>
        public DeviceMode DeviceMode
        {
            get
            {
                Device device = null;
                try
                {
                    device = string.IsNullOrEmpty(SN) ? null : Service.Instance.FindDeviceBySN(SN);
                }
                catch (Exception ex)
                {
                    LogHelper.Warn(ex.Message);
                }
                return device != null && device.DeviceMode == ServiceDeviceMode.DiskMode ? DeviceMode.DiskMode : DeviceMode.JALREVAN222;
            }
        }

        /// <summary>
        /// The officer's identity (user number and name, unit number and name).
        /// </summary>
        public ObservableCollection<ParamModel> UserParamModels { get; private set; }

        public ObservableCollection<ParamModel> DetailParamModels
        {
            get { return _detailParamModels; }
            private set { Set(ref _detailParamModels, value); }
        }

        public ObservableCollection<ParamModel> APNDetailParamModels
        {
            get { return _apnDetailParamModels; }
            private set { Set(ref _apnDetailParamModels, value); }
        }

        private static Service DeviceService
        {
            get { return Service.Instance; }
        }

        private static string Password
        {
            get { return RecorderOperation.Instance.Password; }
        }

        /// <summary>
        /// Reads the recorder's parameters and officer identity into the parameter models.
        /// OperationStatus: ReadSucceeded, NoSupportedConfigVersion (no template for its model and
        /// config version) or ReadFailed.
        /// </summary>
        public async Task ReadDataAsync()
        {
            try
            {
                string sn = SN;
                var read = await Task.Run(() => Tuple.Create(DeviceService.ReadFrequency(sn, Password), DeviceService.GetZFYInfo(sn, Password)));
                SetTemplate(read.Item1);
                SetUserInfo(read.Item2);
                OperationStatus = OperationStatus.ReadSucceeded;
            }
            catch (DeviceServiceException ex) when (ex.ErrorCode == MessageCodes.NotSupportParameterOperate || ex.ErrorCode == MessageCodes.GetDefaultTemplateFailed)
            {
                LogHelper.Warn(string.Format("read {0}: {1}", SN, ex.Message));
                OperationStatus = OperationStatus.NoSupportedConfigVersion;
            }
            catch (Exception ex)
            {
                LogHelper.Warn(string.Format("read {0}: {1}", SN, ex.Message));
                OperationStatus = OperationStatus.ReadFailed;
            }
        }

        /// <summary>
        /// Writes the parameters as edited, then the officer identity when its user name and number
        /// are given.
        /// </summary>
        public async Task<bool> WriteDataAsync()
        {
            bool written = false;
            try
            {
                ApplyAssociation();
                var template = (Template)_template.Clone();
                ZFYUserInfo user = UserInfo();
                string sn = SN;
                written = await Task.Run(() =>
                {
                    bool result = DeviceService.WriteFrequency(sn, Password, template);
                    if (result && user != null)
                    {
                        DeviceService.SetZFYInfo(sn, user, Password);
                    }
                    return result;
                });
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("write {0}: {1}", SN, ex.Message));
            }
            WriteState = written ? WriteState.WriteSucceeded : WriteState.WriteFailed;
            return written;
        }

        /// <summary>
        /// Writes the batch entry's parameters to this recorder with the user's hotspot, title and
        /// rank laid over them, then the user as its officer. The batch entry's WriteState tells
        /// the outcome.
        /// </summary>
        public async Task<bool> BatchWriteDataAsync(UserModel user, DeviceModel batchDevice)
        {
            bool written = false;
            try
            {
                batchDevice.ApplyAssociation();
                var template = (Template)batchDevice._template.Clone();
                SetValues(template, new Dictionary<int, string>
                {
                    { ParamIDDefinition.WLAN_NAME, user.WLANName },
                    { ParamIDDefinition.WLAN_PSW, user.WLANPassword },
                    { ParamIDDefinition.UserTitle, user.Position },
                    { ParamIDDefinition.UserLevel, user.Rank },
                });
                var info = new ZFYUserInfo { UserName = user.UserName, UserNo = user.UserNo, UnitName = user.UnitName, UnitNo = user.UnitNo };
                string sn = SN;
                written = await Task.Run(() =>
                {
                    bool result = DeviceService.WriteFrequency(sn, Password, template);
                    DeviceService.SetZFYInfo(sn, info, Password);
                    return result;
                });
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("batch write {0}: {1}", SN, ex.Message));
            }
            batchDevice.WriteState = written ? WriteState.WriteSucceeded : WriteState.WriteFailed;
            return written;
        }

        /// <summary>
        /// Saves the parameters as edited to a template file (.tpl, .tcf or .xtpl by its
        /// extension), with the APN file when one is given.
        /// </summary>
        public Task<bool> SaveTemplateAsync(string filePath, string apnFilePath)
        {
            if (_template == null)
            {
                return Task.FromResult(false);
            }
            ApplyAssociation();
            var template = (Template)_template.Clone();
            return Task.Run(() => DeviceService.SaveTemplate(template, filePath, apnFilePath ?? string.Empty));
        }

        /// <summary>
        /// Loads a template file into the parameter models (not yet written). A template that
        /// carries an APN file leaves it at apnStorePath.
        /// </summary>
        public async Task<bool> LoadTemplateAsync(string filePath, string apnStorePath)
        {
            try
            {
                Template template = await Task.Run(() => DeviceService.LoadTemplate(filePath, apnStorePath ?? string.Empty));
                if (template == null)
                {
                    return false;
                }
                SetTemplate(template);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("load template {0}: {1}", filePath, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// The batch entry: loads the default parameters of its model and config version.
        /// </summary>
        public async Task LoadDefaultTemplateAsync()
        {
            string modelNumber = ModelNumber, configVersion = ConfigVersion;
            Template template = await Task.Run(() => DeviceService.GetDefaultTemplate(modelNumber, configVersion));
            if (template == null)
            {
                OperationStatus = OperationStatus.NoSupportedConfigVersion;
                template = new Template();
            }
            SetTemplate(template);
        }

        /// <summary>
        /// Restores the recorder's factory settings and reads them. False only when no reset was
        /// attempted (the recorder is gone); the outcome is in OperationStatus
        /// (FactoryDefaultsSucceeded or FactoryDefaultsFailed).
        /// </summary>
        public async Task<bool> SetDeviceDefaultAsync()
        {
            bool reset = false;
            try
            {
                string sn = SN;
                reset = await Task.Run(() => DeviceService.RestoreFactorySetting(sn));
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("factory reset {0}: {1}", SN, ex.Message));
                if (ex is DeviceNotFoundException)
                {
                    return false;
                }
            }
            if (reset)
            {
                await ReadDataAsync();
            }
            OperationStatus = reset ? OperationStatus.FactoryDefaultsSucceeded : OperationStatus.FactoryDefaultsFailed;
            return true;
        }

        /// <summary>
        /// Installs an APK: 0 when installed, else a failure (-1), or 103 to 106 when an app
        /// already there conflicts with it (OperationStatus then says which, else it is None).
        /// </summary>
        public async Task<int> InstallApkAsync(string apkPath)
        {
            int result = -1;
            try
            {
                string sn = SN;
                result = await Task.Run(() => DeviceService.InstallAPK(sn, apkPath));
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("install {0} on {1}: {2}", apkPath, SN, ex.Message));
            }
            switch (result)
            {
                case 103:
                    OperationStatus = OperationStatus.InstallFailedConflictBtwHHSAndPoC;
                    break;
                case 104:
                    OperationStatus = OperationStatus.InstallFailedConflictBtwPoCAndHHS;
                    break;
                case 105:
                    OperationStatus = OperationStatus.InstallFailedConflictBtwHHSAndRecord;
                    break;
                case 106:
                    OperationStatus = OperationStatus.InstallFailedConflictBtwRecordAndHHS;
                    break;
                default:
                    OperationStatus = OperationStatus.None;
                    break;
            }
            return result;
        }

        public Task<bool> UnInstallApkAsync(APKInfo apk)
        {
            string sn = SN;
            return Task.Run(() =>
            {
                try
                {
                    return DeviceService.UninstallApk(sn, apk.Apk ?? new ApkInfo { ApkName = apk.ApkName });
                }
                catch (Exception ex)
                {
                    LogHelper.Error(string.Format("uninstall {0} from {1}: {2}", apk.ApkName, sn, ex.Message));
                    return false;
                }
            });
        }

        /// <summary>
        /// The apps installed on the recorder; null when they could not be read.
        /// </summary>
        public Task<IList<APKInfo>> GetApkListAsync()
        {
            string sn = SN;
            return Task.Run(() =>
            {
                try
                {
                    return (IList<APKInfo>)DeviceService.GetApkInfo(sn).Select(a => new APKInfo { ApkName = a.ApkName, Apk = a }).ToList();
                }
                catch (Exception ex)
                {
                    LogHelper.Error(string.Format("app list of {0}: {1}", sn, ex.Message));
                    return null;
                }
            });
        }

        public Task<bool> PushAPNInfoFileAsync(string filePath)
        {
            return RecorderOperation.Instance.PushApn(SN, filePath);
        }

        /// <summary>
        /// Switches the recorder to disk mode: the path of its mounted volume, or "" when it did
        /// not appear.
        /// </summary>
        public async Task<string> GetDeviceDiskDriverAsync()
        {
            try
            {
                string volume = await DeviceService.GetDiskDriveAsync(SN, Password);
                return string.IsNullOrEmpty(volume) ? string.Empty : DeviceService.FindDeviceBySN(SN).DiskVolumePhysicalPath ?? string.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("disk mode {0}: {1}", SN, ex.Message));
                return string.Empty;
            }
        }

        public bool FormatCard()
        {
            return Try("format", () => DeviceService.FormatTFCard(SN));
        }

        public bool PowerOff()
        {
            return Try("power off", () => DeviceService.PowerOff(SN));
        }

        /// <summary>
        /// Whether every date-time parameter holds a date and time.
        /// </summary>
        public bool ValidateDateTime()
        {
            return DetailParamModels.Where(p => p.UIControlType == UIControlType.Time)
                .All(p => DateTime.TryParse(p.ParamValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime value));
        }

        /// <summary>
        /// Apps can be installed on a recorder that works in Android mode.
        /// </summary>
        public bool IsSupportedApkInstall()
        {
            return Try("using mode", () => DeviceService.GetDeviceUsingMode(SN) == 0);
        }

        /// <summary>
        /// The settings kept outside the template (setting, location and volume modes) are there
        /// when the recorder answers its setting mode.
        /// </summary>
        public bool IsSupportedOtherSettiong()
        {
            return Try("setting mode", () => DeviceService.GetSettingMode(SN) != -1);
        }

        public bool IsSupportedApnSetting()
        {
            return APNDetailParamModels.Count > 0;
        }

        /// <summary>
        /// The control platform the recorder reports; -1 when none.
        /// </summary>
        public int GetControlPlatformType()
        {
            try
            {
                return DeviceService.GetControlPlatformType(SN);
            }
            catch (Exception ex)
            {
                LogHelper.Warn(string.Format("control platform of {0}: {1}", SN, ex.Message));
                return -1;
            }
        }

        /// <summary>
        /// Puts every edited value into the parameters that are written and saved.
        /// </summary>
        public void ApplyAssociation()
        {
            foreach (ParamModel model in AllParamModels())
            {
                model.Apply();
            }
        }

        /// <summary>
        /// Puts one edited value into the parameter that is written and saved.
        /// </summary>
        public void ApplyAssociation(ParamModel paramModel)
        {
            paramModel?.Apply();
        }

        /// <summary>
        /// Shows names and choices in the language of the current culture, keeping the edits.
        /// </summary>
        public void Translate()
        {
            ApplyAssociation();
            TranslateParams();
            foreach (ParamModel model in AllParamModels())
            {
                model.Refresh();
            }
        }

        /// <summary>
        /// Reads the officer identity again (after another screen wrote it).
        /// </summary>
        public void RefreshUserModel()
        {
            try
            {
                SetUserInfo(DeviceService.GetZFYInfo(SN, Password));
            }
            catch (Exception ex)
            {
                LogHelper.Warn(string.Format("officer of {0}: {1}", SN, ex.Message));
            }
        }

        public bool CheckSupPassword(string password)
        {
            return Try("check admin password", () => DeviceService.CheckPassword(SN, password, UserType.Admin));
        }

        public bool ChangeSupPassword(string password)
        {
            return ChangePassword(password, UserType.Admin);
        }

        public bool CheckUserPassword(string password)
        {
            return Try("check user password", () => DeviceService.CheckPassword(SN, password, UserType.User));
        }

        public bool ChangeUserPassword(string password)
        {
            return ChangePassword(password, UserType.User);
        }

        /// <summary>
        /// Sets the values given by parameter id on the template's single-value parameters; blank
        /// values and ids the template lacks are left out.
        /// </summary>
        internal static void SetValues(Template template, IDictionary<int, string> values)
        {
            foreach (ParamItem item in template.Params.OfType<ParamItem>())
            {
                if (values.TryGetValue(item.ParamId, out string value) && !string.IsNullOrWhiteSpace(value))
                {
                    item.SetValue(value);
                }
            }
        }

        private static string Language
        {
            get { return CultureInfo.CurrentCulture.Name; }
        }

        /// <summary>
        /// A changed password of the signed-in account is the one used from then on.
        /// </summary>
        private bool ChangePassword(string password, UserType userType)
        {
            bool changed = Try("change password", () => DeviceService.ChangePassword(SN, password, userType));
            if (changed && RecorderOperation.Instance.UserType == userType)
            {
                RecorderOperation.Instance.Password = password;
            }
            return changed;
        }

        private bool Try(string what, Func<bool> operation)
        {
            try
            {
                return operation();
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0} {1}: {2}", what, SN, ex.Message));
                return false;
            }
        }

        private IEnumerable<ParamModel> AllParamModels()
        {
            return UserParamModels.Concat(DetailParamModels).Concat(APNDetailParamModels);
        }

        private void SetTemplate(Template template)
        {
            _template = template;
            TranslateParams();
            List<ParamModel> models = template.Params.Select(ParamModel.Create).ToList();
            DetailParamModels = new ObservableCollection<ParamModel>(models.Where(m => !IsApn(m.ParamId)));
            APNDetailParamModels = new ObservableCollection<ParamModel>(models.Where(m => IsApn(m.ParamId)));
        }

        private void TranslateParams()
        {
            string language = Language;
            foreach (ParamModel model in UserParamModels)
            {
                model.Param.Translate(language);
            }
            _template?.Traslate(language);
        }

        /// <summary>
        /// Shows the officer identity: the user settings are made on the first read, and refilled
        /// in place after.
        /// </summary>
        private void SetUserInfo(ZFYUserInfo info)
        {
            var values = new Dictionary<int, string>
            {
                { ParamIDDefinition.USER_NO, info.UserNo },
                { ParamIDDefinition.USER_NAME, info.UserName },
                { ParamIDDefinition.UNIT_NO, info.UnitNo },
                { ParamIDDefinition.UNIT_NAME, info.UnitName },
            };
            if (UserParamModels.Count == 0)
            {
                foreach (var name in new[] { Tuple.Create(ParamIDDefinition.USER_NO, "User number", 32), Tuple.Create(ParamIDDefinition.USER_NAME, "User name", 64),
                    Tuple.Create(ParamIDDefinition.UNIT_NO, "Unit number", 32), Tuple.Create(ParamIDDefinition.UNIT_NAME, "Unit name", 64) })
                {
                    var item = new ParamItem { ParamId = name.Item1, ParamName = name.Item2, ParamNameEN = name.Item2, DataLength = name.Item3, ValueType = GALTANEX.DeviceService.Model.ValueType.UnicodeString };
                    item.Translate(Language);
                    UserParamModels.Add(ParamModel.Create(item));
                }
            }
            foreach (ParamModel model in UserParamModels)
            {
                ((ParamItem)model.Param).SetValue(values[model.ParamId] ?? string.Empty);
                model.Refresh();
            }
        }

        /// <summary>
        /// The officer identity as edited, or null when its user name or number is blank.
        /// </summary>
        private ZFYUserInfo UserInfo()
        {
            Func<int, string> value = id => UserParamModels.Where(m => m.ParamId == id).Select(m => m.ParamValue).FirstOrDefault();
            var info = new ZFYUserInfo
            {
                UserNo = value(ParamIDDefinition.USER_NO),
                UserName = value(ParamIDDefinition.USER_NAME),
                UnitNo = value(ParamIDDefinition.UNIT_NO),
                UnitName = value(ParamIDDefinition.UNIT_NAME),
            };
            return string.IsNullOrWhiteSpace(info.UserName) || string.IsNullOrWhiteSpace(info.UserNo) ? null : info;
        }

        private static bool IsApn(int paramId)
        {
            return paramId >= FirstApnParamId && paramId <= LastApnParamId;
        }
    }
}
