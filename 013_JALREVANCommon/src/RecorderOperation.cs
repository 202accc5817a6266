using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GALTANEX.DeviceService;
using GALTANEX.DeviceService.Exceptions;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.Model.Authority;
using JALREVAN.Common.Models.RecorderData;
using CheckStatus = JALREVAN.Common.Models.RecorderData.CheckStatus;
using DeviceMode = JALREVAN.Common.Models.RecorderData.DeviceMode;
using OperationStatus = JALREVAN.Common.Models.RecorderData.OperationStatus;
using Service = GALTANEX.DeviceService.DeviceService;
using ServiceLinkStatus = GALTANEX.DeviceService.Extensions.DeviceDriver.DeviceLinkStatus;

namespace JALREVAN.Common
{
    /// <summary>
    /// The recorders the plug-ins work on. The first use starts the device service with the
    /// signed-in account (AuthorityManager) and its password, which then opens every recorder;
    /// the program creates it on its UI thread after sign-in. The device list and the UsbLinked
    /// event change on the thread that created it (through its SynchronizationContext, when it
    /// has one).
    /// </summary>
    public class RecorderOperation
    {
        private static readonly Lazy<RecorderOperation> instance = new Lazy<RecorderOperation>(() => new RecorderOperation());

        private readonly SynchronizationContext _context;
        private readonly object _lock = new object();

        /// <summary>
        /// The recorders linked, guarded by _lock (DeviceModels follows it on the context).
        /// </summary>
        private readonly List<DeviceModel> _devices = new List<DeviceModel>();
        private readonly DeviceModel _batch;
        private Template _publicTemplate;

        private RecorderOperation()
        {
            _context = SynchronizationContext.Current;
            UserType = AuthorityManager.Instance.CurrentSysAccount == "User" ? UserType.User : UserType.Admin;
            Password = AuthorityManager.Instance.SysPassword;
            _batch = new DeviceModel { Visibility = false };
            DeviceModels = new ObservableCollection<DeviceModel> { _batch };
            Service.Instance.UsbLinkChanged += OnUsbLinkChanged;
            // The password opens the SDK recorders too, which only an administrator may.
            Service.Instance.RegisterDeviceService(UserType, UserType == UserType.Admin ? Password : string.Empty);
            foreach (Device device in Service.Instance.GetCurrentDevices())
            {
                OnLinked(device);
            }
        }

        public static RecorderOperation Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// A recorder was plugged in (LinkUp) or pulled out (LinkDown).
        /// </summary>
        public event EventHandler<UsbLinkedEventArgs> UsbLinked;

        /// <summary>
        /// The batch entry (SeqNum 0, always there; listed while its Visibility is true), then the
        /// recorders by SeqNum.
        /// </summary>
        public ObservableCollection<DeviceModel> DeviceModels { get; private set; }

        public DeviceModel CurrentSelectDevice { get; set; }

        internal UserType UserType { get; private set; }

        /// <summary>
        /// The signed-in account's password, which the recorders are opened with.
        /// </summary>
        internal string Password { get; set; }

        /// <summary>
        /// The recorders linked now, by SeqNum.
        /// </summary>
        public List<DeviceModel> GetDeviceModels()
        {
            lock (_lock)
            {
                return _devices.OrderBy(d => d.SeqNum).ToList();
            }
        }

        public int GetDevicesCount()
        {
            lock (_lock)
            {
                return _devices.Count;
            }
        }

        /// <summary>
        /// The recorders in setting mode that the password opened, in a new list.
        /// </summary>
        public IList<DeviceModel> GetCanWriteDeviceModels()
        {
            return GetDeviceModels().Where(d => d.CheckStatus == CheckStatus.Checked && d.DeviceMode == DeviceMode.JALREVAN222).ToList();
        }

        public IList<DeviceModel> GetCheckSuccessDeviceModels()
        {
            return GetDeviceModels().Where(d => d.CheckStatus == CheckStatus.Checked).ToList();
        }

        public DeviceModel GetDeviceModelBySeqNum(int seqNum)
        {
            return seqNum == 0 ? _batch : GetDeviceModels().FirstOrDefault(d => d.SeqNum == seqNum);
        }

        public DeviceModel GetFirstDeviceModel()
        {
            return GetDeviceModels().FirstOrDefault();
        }

        /// <summary>
        /// Opens every recorder again with the password.
        /// </summary>
        public void RefreshDeviceModelsCheckStatus()
        {
            foreach (DeviceModel model in GetDeviceModels())
            {
                Device device = Service.Instance.FindDeviceBySN(model.SN);
                if (device != null)
                {
                    Check(model, device);
                }
            }
        }

        /// <summary>
        /// The batch entry is listed while two or more writable recorders, all of one model and
        /// config version, are linked; it takes their identity.
        /// </summary>
        public void RefreshBatchDeviceModelVisibility()
        {
            IList<DeviceModel> devices = GetCanWriteDeviceModels();
            bool visible = devices.Count > 1 && devices.Select(d => d.ModelName + "|" + d.ModelNumber + "|" + d.ConfigVersion).Distinct().Count() == 1;
            if (visible)
            {
                _batch.ModelName = devices[0].ModelName;
                _batch.ModelNumber = devices[0].ModelNumber;
                _batch.ConfigVersion = devices[0].ConfigVersion;
            }
            _batch.Visibility = visible;
        }

        /// <summary>
        /// Recorders are linked, none chosen yet.
        /// </summary>
        public bool IsShowWelcomeView()
        {
            return GetDevicesCount() > 0;
        }

        public bool IsShowNoDeviceView()
        {
            return GetDevicesCount() == 0;
        }

        /// <summary>
        /// The User account works on the first recorder (SeqNum 1) only.
        /// </summary>
        public bool IsShowUserNoDeviceView()
        {
            return GetDeviceModelBySeqNum(1) == null;
        }

        /// <summary>
        /// Sets a recorder's User password (the administrator does, without the old one).
        /// </summary>
        public bool ChangeUserPassword(string sn, string password)
        {
            try
            {
                return Service.Instance.ChangePassword(sn, password, UserType.User);
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("change user password {0}: {1}", sn, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Pushes an APN file (apns XML) to the recorder.
        /// </summary>
        public Task<bool> PushApn(string sn, string apnFilePath)
        {
            return Task.Run(() =>
            {
                try
                {
                    return Service.Instance.PushApnFile(sn, apnFilePath);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(string.Format("push APN {0}: {1}", sn, ex.Message));
                    return false;
                }
            });
        }

        /// <summary>
        /// Loads the public template that WritePublicData writes. A template that fails to load
        /// leaves the one loaded before.
        /// </summary>
        public bool LoadImportedPublicTemplate(string templateFilePath)
        {
            try
            {
                Template template = Service.Instance.LoadTemplate(templateFilePath, string.Empty);
                if (template == null)
                {
                    return false;
                }
                _publicTemplate = template;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("load public template {0}: {1}", templateFilePath, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Writes the officer identity to the recorder (groupCode and groupName are the unit's).
        /// </summary>
        public bool SetZFYInfo(string sn, string userName, string userNumber, string groupCode, string groupName)
        {
            try
            {
                var info = new ZFYUserInfo { UserName = userName, UserNo = userNumber, UnitNo = groupCode, UnitName = groupName };
                Service.Instance.SetZFYInfo(sn, info, Password);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("officer info {0}: {1}", sn, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Writes the officer's own settings (by ParamIDDefinition id) that the recorder's model
        /// has. -1 when the write failed, 0 when there is nothing more to write (no public
        /// template loaded), 1 when WritePublicData follows.
        /// </summary>
        public int WritePersonalData(string sn, Dictionary<int, string> personalData)
        {
            try
            {
                if (personalData != null && personalData.Count > 0)
                {
                    Device device = Service.Instance.FindDevice(sn);
                    Template template = Service.Instance.GetDefaultTemplate(device.ModelNumber, device.ConfigurationVersion);
                    if (template != null)
                    {
                        template.Params.RemoveAll(p => !personalData.ContainsKey(p.ParamId));
                        DeviceModel.SetValues(template, personalData);
                        if (template.Params.Count > 0 && !Service.Instance.WriteFrequency(sn, Password, template))
                        {
                            return -1;
                        }
                    }
                }
                return _publicTemplate == null ? 0 : 1;
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("personal data {0}: {1}", sn, ex.Message));
                return -1;
            }
        }

        /// <summary>
        /// Writes the public template to the recorder with the officer's own settings laid over
        /// it. False when no public template is loaded.
        /// </summary>
        public Task<bool> WritePublicData(string sn, Dictionary<int, string> personalData)
        {
            Template publicTemplate = _publicTemplate;
            if (publicTemplate == null)
            {
                return Task.FromResult(false);
            }
            return Task.Run(() =>
            {
                try
                {
                    var template = (Template)publicTemplate.Clone();
                    DeviceModel.SetValues(template, personalData ?? new Dictionary<int, string>());
                    return Service.Instance.WriteFrequency(sn, Password, template);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(string.Format("public data {0}: {1}", sn, ex.Message));
                    return false;
                }
            });
        }

        private void OnUsbLinkChanged(object sender, UsbLinkChangedEventArgs e)
        {
            try
            {
                if (e.Device.LinkedStatus == ServiceLinkStatus.Linked)
                {
                    OnLinked(e.Device);
                }
                else
                {
                    OnUnlinked(e.Device.SN);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("link of {0}: {1}", e.Device.SN, ex));
            }
        }

        /// <summary>
        /// A recorder linked (or linked again in another mode): it keeps its place, or takes the
        /// lowest free SeqNum, and is opened with the password.
        /// </summary>
        private void OnLinked(Device device)
        {
            DeviceModel model;
            lock (_lock)
            {
                model = _devices.FirstOrDefault(d => d.SN == device.SN);
                if (model == null)
                {
                    int seqNum = 1;
                    while (_devices.Any(d => d.SeqNum == seqNum))
                    {
                        seqNum++;
                    }
                    model = new DeviceModel { SeqNum = seqNum };
                    _devices.Add(model);
                }
                model.SN = device.SN;
                model.ModelName = device.ModelName;
                model.ModelNumber = device.ModelNumber;
                model.ConfigVersion = device.ConfigurationVersion;
            }
            Check(model, device);
            Dispatch(() =>
            {
                if (!DeviceModels.Contains(model))
                {
                    DeviceModels.Insert(DeviceModels.Count(d => d.SeqNum < model.SeqNum), model);
                }
                RaiseUsbLinked(model, DeviceLinkStatus.LinkUp);
            });
        }

        private void OnUnlinked(string sn)
        {
            DeviceModel model;
            lock (_lock)
            {
                model = _devices.FirstOrDefault(d => d.SN == sn);
                if (model == null)
                {
                    return;
                }
                _devices.Remove(model);
            }
            if (CurrentSelectDevice == model)
            {
                CurrentSelectDevice = null;
            }
            Dispatch(() =>
            {
                DeviceModels.Remove(model);
                RaiseUsbLinked(model, DeviceLinkStatus.LinkDown);
            });
        }

        /// <summary>
        /// Logs in to a recorder in setting mode with the password: Checked, PasswordError when it
        /// refused the password, else CheckFailed (OperationStatus CheckFailed for both). The
        /// recorder is told its place in the list.
        /// </summary>
        private void Check(DeviceModel model, Device device)
        {
            if (device.DeviceMode == GALTANEX.DeviceService.Model.DeviceMode.DiskMode)
            {
                return;
            }
            try
            {
                model.CheckStatus = Service.Instance.Login(model.SN, Password, UserType) ? CheckStatus.Checked : CheckStatus.CheckFailed;
            }
            catch (DeviceAuthorticationExcption ex) when (ex.ErrorCode == MessageCodes.PasswordError)
            {
                model.CheckStatus = CheckStatus.PasswordError;
            }
            catch (Exception ex)
            {
                LogHelper.Warn(string.Format("check {0}: {1}", model.SN, ex.Message));
                model.CheckStatus = CheckStatus.CheckFailed;
            }
            if (model.CheckStatus != CheckStatus.Checked)
            {
                model.OperationStatus = OperationStatus.CheckFailed;
                return;
            }
            if (model.OperationStatus == OperationStatus.CheckFailed)
            {
                model.OperationStatus = OperationStatus.None;
            }
            try
            {
                Service.Instance.SetConnectionNumber(model.SN, model.SeqNum);
            }
            catch (Exception ex)
            {
                LogHelper.Warn(string.Format("connection number {0}: {1}", model.SN, ex.Message));
            }
        }

        private void RaiseUsbLinked(DeviceModel model, DeviceLinkStatus status)
        {
            RefreshBatchDeviceModelVisibility();
            UsbLinked?.Invoke(this, new UsbLinkedEventArgs(model.SeqNum, status, model.SN, model.ModelName, model.ModelNumber));
        }

        /// <summary>
        /// Runs a change of the device list on the creator's context, or at once (one at a time)
        /// when it has none.
        /// </summary>
        private void Dispatch(Action action)
        {
            if (_context != null)
            {
                _context.Post(state => action(), null);
                return;
            }
            lock (DeviceModels)
            {
                action();
            }
        }
    }
}
