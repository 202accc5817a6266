/*
 * Models one attached device and routes requests to it over one of two channels: in setting mode
 * through an IDeviceClient picked from the SDK type at construction, and in disk mode through SCSI
 * calls (NewScsiApi or USBDiskAPI) sent to DiskVolumePhysicalPath. Initialize reads identity and
 * version data, and the login methods set CheckStatus, which ValidateReadOperation then demands;
 * ValidateSettingMode rejects setting-channel calls while DeviceMode is DiskMode. Mode switches
 * are coordinated through ModeChangeStatus, a lock on _syncObj, background polling of drive
 * letters and labels, and a TaskCompletionSource that WaitForDiskDriveAsync awaits and
 * RestartMonitor faults on timeout. Model checks go through ModelNumberHelper, preferring
 * VirtualModelNumber over ModelNumber, and decide which SCSI API, packet size or command path
 * applies. Files are sent as an info header followed by numbered fixed-size packets, then
 * optionally installed or executed.
 */
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

using GALTANEX.DeviceSDK.Exceptions;
using GALTANEX.DeviceSDK.Models;

using APIException = GALTANEX.DeviceSDK.Exceptions.APIException;
using SdkEncodingType = GALTANEX.DeviceSDK.Models.EncodingType;

using GALTANEX.DeviceSDK.SDKS;
using GALTANEX.DeviceSDK.SDKs;

using GALTANEX.DeviceSDK.Extensions;

using GALTANEX.DeviceService.Exceptions;
using GALTANEX.DeviceService.Extensions;
using GALTANEX.DeviceService.Extensions.DeviceDriver;
using GALTANEX.DeviceService.Model.Authority;
using GALTANEX.DeviceService.Model.DeviceClient;

using AppLogger;
using DeviceAccess;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// Properties with private setters change only through this class's methods, so they hold
    /// whatever the last Initialize, login, refresh or write call stored. The public setters for
    /// disk paths, labels, mode and templates are filled in by callers.
    /// </summary>
    [Serializable]
    public class Device
    {
        /// <summary>
        /// Seconds. RestartMonitor waits this many one-second ticks when WaitForDiskDriveAsync or
        /// StartPreGather gets timeout 0. WaitUtilDiskDriveAppear polls Timeout*2 times at 500 ms,
        /// so 100 gives about 100 seconds in both places.
        /// </summary>
        private const int DefaultTimeout = 100;
        /// <summary>
        /// Milliseconds that Initialize sleeps before its first client read. Every constructor
        /// copies this into PreOperationDelayTime.
        /// </summary>
        private const int DefalutPreOperationDelayTime = 1500;
        /// <summary>
        /// Packet payload size in bytes for file transfers. AppOperationHelper passes
        /// PacketMaxDataSize, which is set from this constant, unless IsVM690HKPFDevice selects
        /// LenFlashHkpf. The same number drives both the packet count in SendFirmwareInfo and the
        /// buffer size in SendFilePackages, so one transfer must use one value for both.
        /// </summary>
        private const int LenFlashStd = 4081;
        private const int LenFlashHkpf = 4080;

        /// <summary>
        /// Per-instance copy of DefaultTimeout in seconds; see RestartMonitor and
        /// WaitUtilDiskDriveAppear for how it becomes a poll count.
        /// </summary>
        private int Timeout;
        private int PreOperationDelayTime;
        private int PacketMaxDataSize;
        /// <summary>
        /// Setting-mode channel. It is chosen from SDKType only in the DeviceDetail constructor;
        /// the other two constructors do not assign it.
        /// </summary>
        private IDeviceClient _client;
        /// <summary>
        /// Charged-time throttle state used by GetChargedTimeMins. It holds the UTC start of the
        /// current read window, the number of empty answers (held at 3 after the first success),
        /// and a flag that is cleared after three empty answers before any success.
        /// </summary>
        private DateTime _lastGetdChargedTime;
        private int _chargedTimeRetryCount;
        private bool _canGetChargeTimeFromDevice;
        /// <summary>
        /// Lock object guarding the Idle check and the switch command in SetDeviceMode, so that two
        /// concurrent callers cannot both send the command.
        /// </summary>
        private object _syncObj;
        /// <summary>
        /// Both come from DeviceDetail. _sdkIdCode is passed to StandardSDKDeviceClient when the
        /// type is RMV.
        /// </summary>
        private SDKType _sdkType;
        private int _sdkIdCode;
        /// <summary>
        /// Completion source for the disk drive wait. WaitForDiskDriveAsync and StartPreGather
        /// replace it, RestartMonitor faults it with TimeoutException and clears it, and Unlink
        /// cancels it. It is exposed through GetDiskDriveTask so a result can be set through that
        /// reference.
        /// </summary>
        private TaskCompletionSource<string> _signatureTaskSource;

        #region property

        public Guid Guid { get; private set; }

        public string IdCode { get; private set; }

        public string ProductId { get; private set; }

        public string SN { get; private set; }

        public string ModelName { get; private set; }

        public string ModelNumber { get; private set; }

        public string VirtualModelName { get; private set; }

        public string VirtualModelNumber { get; private set; }

        public string ConfigurationVersion { get; private set; }

        public string HostVersion { get; private set; }

        public string CSRVersion { get; private set; }

        public string DeviceAlias { get; private set; }

        /// <summary>
        /// Last battery level stored by RefreshBatteryEnergy. That method can also return -1 or
        /// -100 without storing them, so its return value and this property can differ.
        /// </summary>
        public int BatteryEnergy { get; private set; }

        /// <summary>
        /// Charged minutes stored by GetChargedTimeMins. The DeviceDetail and serialization
        /// constructors start it at -1, marking it as not yet read.
        /// </summary>
        public int DeviceChargedMins { get; private set; }

        /// <summary>
        /// Connection number last passed to SetConnectionNumber, which stores it before asking the
        /// device. The serialization constructor restores it.
        /// </summary>
        public int SeqNum { get; private set; }

        /// <summary>
        /// device communication SDK Type
        /// </summary>
        internal SDKType GetSdkType()
        {
            return _sdkType;
        }

        /// <summary>
        /// device information read from sdk
        /// </summary>
        internal int GetSdkIdCode()
        {
            return _sdkIdCode;
        }

        /// <summary>
        /// Reads _sdkType, which only the DeviceDetail constructor assigns. Instances built by the
        /// other constructors report the result for the enum's default value.
        /// </summary>
        public bool IsCalviriaSDK
        {
            get
            {
                // Every SDK type except RMV counts as Calviria.
                if (GetSdkType() == SDKType.RMV)
                {
                    return false;
                }
                return true;
            }
        }

        public int HubIndex { get; set; }
        public int PortIndex { get; set; }

        public string DiskDrive { get; set; }

        /// <summary>
        /// Drive identifier that RestartMonitor watches: the disk wait ends quietly as soon as this
        /// is non-blank. WaitUtilDiskDriveDisappear polls it during the disk-to-setting switch, and
        /// RebootDevice requires it.
        /// </summary>
        public string DiskVolume { get; set; }

        /// <summary>
        /// Target of every disk-mode SCSI command. While it is blank, most disk-mode methods return
        /// false and the capacity refreshes keep their cached values.
        /// </summary>
        public string DiskVolumePhysicalPath { get; set; }

        public int RemainedCapacity { get; set; }

        public int TotalCapacity { get; set; }

        /// <summary>
        /// Checked together with OldVolumeLabel by WaitUtilDiskDriveAppear; either label appearing
        /// as a drive ends that wait.
        /// </summary>
        public string VolumeLabel { get; set; }

        /// <summary>
        /// 旧的VolumeLabel
        /// </summary>
        public string OldVolumeLabel { get; set; }

        public string ConnectionNumber { get; private set; }

        /// <summary>
        /// User and DevicePassword are set together only after a successful LoginAsAdmin or
        /// LoginAsUser. Those methods use them to skip the device round trip when the same password
        /// is used again.
        /// </summary>
        public UserType User { get; private set; }

        public string DevicePassword { get; private set; }

        /// <summary>
        /// Password returned through the ref argument of the client's WriteFrequency, stored by
        /// WriteFrequency and WriteXtplFrequency.
        /// </summary>
        public string UpdatePassword { get; private set; }

        public string UserName { get; private set; }

        public string UserId { get; private set; }

        public string UnitName { get; private set; }

        public string UnitId { get; private set; }

        public Template DefaultTemplate { get; set; }


        /// <summary>
        /// Replaced by ReadFrequency and WriteFrequency only after the client call returns without
        /// an APIException, so a failed call leaves the previous template in place.
        /// </summary>
        public Template Template { get; set; }

        /// <summary>
        /// Returns the current completion source. It may be null before any wait starts or after
        /// RestartMonitor has timed out, so callers in this class null-check it.
        /// </summary>
        internal TaskCompletionSource<string> GetDiskDriveTask()
        {
            return _signatureTaskSource;
        }

        /// <summary>
        /// Set to Linked at the end of a successful Initialize and by the serialization
        /// constructor; set to UnLinked by Unlink.
        /// </summary>
        public DeviceLinkStatus LinkedStatus { get; private set; }

        /// <summary>
        /// Selects the channel for most calls: SettingMode goes through _client and DiskMode
        /// through the SCSI APIs. ValidateSettingMode throws while this is DiskMode.
        /// </summary>
        public DeviceMode DeviceMode { get; set; }

        /// <summary>
        /// Tracks mode switching. SetDeviceMode moves Idle to SettingMode2DiskMode and later to
        /// Finish. SendSwitchDiskModeToSettingModeCommand sets DiskMode2SettingMode and then
        /// Finish. Error paths in SetDeviceMode and StartPreGather return it to Idle. SetDeviceMode
        /// sends its command only while this is Idle.
        /// </summary>
        public ModeChangeStatus ModeChangeStatus { get; set; }

        /// <summary>
        /// Login gate read by ValidateReadOperation: None or CheckedFailed blocks guarded calls.
        /// The login methods set CheckedSuccess, and the serialization constructor starts there.
        /// </summary>
        public CheckStatus CheckStatus { get; private set; }

        /// <summary>
        /// Outcome of the last ReadFrequency, WriteFrequency or WriteXtplFrequency call.
        /// </summary>
        public OperationStatus OperationStatus { get; private set; }

        /// <summary>
        /// Makes the first successful login pull user info exactly once; later logins skip
        /// RefreshUserInfo.
        /// </summary>
        public bool HasReadUserData { get; private set; }
        #endregion

        /// <summary>
        /// Minimal constructor that records only the serial number and the timing defaults. No
        /// client, SDK type or Guid is assigned, so Guid stays empty until ResetGuid runs.
        /// </summary>
        internal Device(string sn)
        {
            Timeout = DefaultTimeout;
            PreOperationDelayTime = DefalutPreOperationDelayTime;
            PacketMaxDataSize = LenFlashStd;
            _lastGetdChargedTime = DateTime.UtcNow;
            _canGetChargeTimeFromDevice = true;
            _syncObj = new object();
            SN = sn;
        }

        /// <summary>
        /// Builds a live device from a detected DeviceDetail, giving it a new Guid and choosing the
        /// setting-mode client from the SDK type.
        /// </summary>
        internal Device(DeviceDetail deviceDetail)
        {
            Timeout = DefaultTimeout;
            PreOperationDelayTime = DefalutPreOperationDelayTime;
            PacketMaxDataSize = LenFlashStd;
            _lastGetdChargedTime = DateTime.UtcNow;
            _canGetChargeTimeFromDevice = true;
            _syncObj = new object();
            SN = deviceDetail.SN;
            ProductId = deviceDetail.ProductId;
            HubIndex = deviceDetail.HubIndex;
            PortIndex = deviceDetail.PortIndex;
            _sdkType = deviceDetail.SDKType;
            _sdkIdCode = deviceDetail.SDKIdCode;
            Guid = Guid.NewGuid();

            DeviceChargedMins = -1;
            ModeChangeStatus = ModeChangeStatus.Idle;
            // HID clients are keyed by ProductId, RMV clients by SN plus the SDK id code, and SC
            // and every other type by SN alone.
            switch (deviceDetail.SDKType)
            {
                case SDKType.SC:
                    _client = new DeviceClientImpl(SN);
                    break;
                case SDKType.RMV:
                    _client = new StandardSDKDeviceClient(SN, GetSdkIdCode());
                    break;
                case SDKType.HID:
                    _client = new CalviriaSDKDeviceClient(ProductId);
                    break;
                default:
                    _client = new DeviceClientImpl(SN);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds a device from saved state without touching hardware. It assumes disk mode, an
        /// established link and a successful login, and assigns no client or SDK type.
        /// </summary>
        internal Device(DeviceSerialization deviceSeria)
        {
            Timeout = DefaultTimeout;
            PreOperationDelayTime = DefalutPreOperationDelayTime;
            PacketMaxDataSize = LenFlashStd;
            _lastGetdChargedTime = DateTime.UtcNow;
            _canGetChargeTimeFromDevice = true;
            _syncObj = new object();

            Guid = deviceSeria.Guid;
            SN = deviceSeria.SN;
            IdCode = deviceSeria.IdCode;
            ProductId = deviceSeria.ProductId;
            SN = deviceSeria.SN;
            ModelName = deviceSeria.ModelName;
            ModelNumber = deviceSeria.ModelNumber;
            VirtualModelNumber = deviceSeria.VirtualModelNumber;
            ConfigurationVersion = deviceSeria.ConfigurationVersion;
            HostVersion = deviceSeria.HostVersion;
            CSRVersion = deviceSeria.CSRVersion;
            DeviceAlias = deviceSeria.DeviceAlias;
            SeqNum = deviceSeria.SeqNum;

            HubIndex = deviceSeria.HubIndex;
            PortIndex = deviceSeria.PortIndex;
            DiskDrive = deviceSeria.DiskDrive;
            DiskVolume = deviceSeria.DiskVolume;
            VolumeLabel = deviceSeria.VolumeLabel;
            OldVolumeLabel = deviceSeria.OldVolumeLabel;
            UserName = deviceSeria.UserName;
            UserId = deviceSeria.UserId;
            UnitName = deviceSeria.UnitName;
            UnitId = deviceSeria.UnitId;

            // Fixed to DiskMode, so ValidateSettingMode rejects setting-channel calls on a
            // restored instance.
            DeviceMode = DeviceMode.DiskMode;

            LinkedStatus = DeviceLinkStatus.Linked;
            CheckStatus = CheckStatus.CheckedSuccess;
            ModeChangeStatus = ModeChangeStatus.Idle;
            DeviceChargedMins = -1;
        }

        #region check & read information tools method

        internal bool IsAvailable()
        {
            return true;
        }
        internal void ResetGuid()
        {
            Guid = Guid.NewGuid();
        }

        internal bool IsSupported()
        {
            return true;
        }

        /// <summary>
        /// Cancels any pending disk drive wait first, so an awaiting WaitForDiskDriveAsync sees a
        /// canceled task, then marks the device UnLinked.
        /// </summary>
        internal void Unlink()
        {
            if (GetDiskDriveTask() != null)
            {
                GetDiskDriveTask().TrySetCanceled();
            }
            LinkedStatus = DeviceLinkStatus.UnLinked;
        }

        #endregion

        #region 生命周期

        /// <summary>
        /// 初始化设备信息
        /// </summary>
        internal void Initialize()
        {
            // Reads identity and version data through _client without the login or mode checks
            // that other methods use, so it can run right after construction. An APIException from
            // these reads becomes a DeviceServiceException, and LinkedStatus is left unchanged.
            LogHelper.LogDebug("[Initialize()]--------------------------------------------------Begin Initialize Device------------------------------------------");
            //避免敲打读写
            Thread.Sleep(PreOperationDelayTime);
            try
            {
                SN = _client.GetSN();//因为第一次获取的Device里SN为""

                ProductId = _client.GetProductId();
                ModelName = _client.GetModelName();
                ModelNumber = _client.GetModelNumber();
                VolumeLabel = _client.GetVolumeLabel();
                // OldVolumeLabel takes the serial number, so WaitUtilDiskDriveAppear also matches
                // a drive labeled with the SN when VolumeLabel differs.
                OldVolumeLabel = SN;
                IdCode = _client.GetIdCode();
                HostVersion = _client.GetHostVersion();
                CSRVersion = _client.GetCSRVersion();
                // Virtual model data is derived only when name, number and host version are all
                // present. If the helper maps to the same name, the real number is kept; otherwise
                // the number is looked up from the converted name. When any input is missing, the
                // real values are copied. The model-check helpers prefer VirtualModelNumber, so
                // this mapping decides which model the device counts as.
                if (!string.IsNullOrEmpty(ModelName) && !string.IsNullOrEmpty(ModelNumber) && !string.IsNullOrEmpty(HostVersion))
                {
                    VirtualModelName = ModelNumberHelper.GetConvertedModelName(ModelName, ModelNumber, HostVersion);
                    if (VirtualModelName == ModelName)
                    {
                        VirtualModelNumber = ModelNumber;
                    }
                    else
                    {
                        VirtualModelNumber = ModelNumberHelper.GetModelNumberByModelName(VirtualModelName);
                    }
                }
                else
                {
                    VirtualModelName = ModelName;
                    VirtualModelNumber = ModelNumber;
                }
                //虚拟型号转换调整
                LogHelper.LogInfo(string.Format("[Initialize()]Device:{0},ModelName:{1},ModelNumber:{2},VirtualModelName:{3},VirtualModelNumber:{4},Volume:{5},HostVersion:{6}", SN, ModelName, ModelNumber, VirtualModelName, VirtualModelNumber, VolumeLabel, HostVersion));
                UserId = _client.GetUserNumber();
                UserName = _client.GetUserName();
            }
            catch (APIException ex)
            {
                LogHelper.LogError(string.Format("[Initialize()]Initialize device error:{0}", (ex).ToString()));
                // A communication failure keeps its code; every other API error is reported as
                // InitDeviceFailed.
                if (ex.ErrorCode == MessageCodes.CommunicationError)
                {
                    throw new DeviceServiceException(MessageCodes.CommunicationError, "Initialize device failure.", ex);
                }
                throw new DeviceServiceException(MessageCodes.InitDeviceFailed, "Initialize device failure.", ex);
            }

            // Runs outside the try, so an APIException here is not wrapped. ValidateSettingMode
            // inside GetConfigVersion throws if DeviceMode is already DiskMode.
            ConfigurationVersion = GetConfigVersion();

            // For this model and this exact configuration version string, the device clock is set
            // to DateTime.MinValue. SetDateTime sends only in SettingMode.
            if (IsGC550Device() && ConfigurationVersion == "V2.5.15.800")
            {
                SetDateTime(DateTime.MinValue);
            }

            CheckSCSICommand();
            // Reached only when every step above has succeeded.
            LinkedStatus = DeviceLinkStatus.Linked;
            LogHelper.LogDebug("[Initialize()]--------------------------------------------------End Initialize Device------------------------------------------");
        }

        /// <summary>
        /// Requires a successful login and a non-disk mode. It then refreshes the user, unit,
        /// battery and capacity caches in that order, and an APIException at any step aborts the
        /// rest. The battery and capacity helpers throw DeviceServiceException themselves, which
        /// passes through this catch unwrapped.
        /// </summary>
        internal void RefreshUserInfo()
        {
            CheckSCSICommand();
            ValidateReadOperation();
            ValidateSettingMode();
            try
            {
                UserName = _client.GetUserName();
                UserId = _client.GetUserNumber();
                UnitName = _client.GetUnitName();
                UnitId = _client.GetUnitNumber();
                BatteryEnergy = RefreshBatteryEnergy();
                RemainedCapacity = RefreshRemainedCapacity();
                TotalCapacity = RefreshTotalCapacity();
            }
            catch (APIException ex)
            {
                LogHelper.LogError(string.Format("[RefreshDeviceUserInfo()]sync device error:{0}", (ex).ToString()));
                throw new DeviceServiceException(MessageCodes.SyncDeviceInfoFailed, "sync device info failure.", ex);
            }
        }

        /// <summary>
        /// Applies the same checks as RefreshUserInfo but returns a new ZFYUserInfo without
        /// touching the cached properties.
        /// </summary>
        internal ZFYUserInfo GetZfyUserInfo()
        {
            CheckSCSICommand();
            ValidateReadOperation();
            ValidateSettingMode();
            ZFYUserInfo zfyInfo = new ZFYUserInfo();
            try
            {
                zfyInfo.UserName = _client.GetUserName();
                zfyInfo.UserNo = _client.GetUserNumber();
                zfyInfo.UnitName = _client.GetUnitName();
                zfyInfo.UnitNo = _client.GetUnitNumber();
                return zfyInfo;
            }
            catch (APIException ex)
            {
                LogHelper.LogError(string.Format("[GetZFYInfo()]get zfy information error:{0}", (ex).ToString()));
                throw new DeviceServiceException(MessageCodes.GetZFYInfoFailed, "sync device info failure.", ex);
            }
        }

        internal void SetZFYInfo(ZFYUserInfo zfyInfo)
        {
            CheckSCSICommand();
            ValidateReadOperation();
            ValidateSettingMode();
            // Name and number must both be non-empty; the unit fields are not checked. A name
            // longer than 64 characters is rejected before any device call.
            if (zfyInfo == null || string.IsNullOrEmpty(zfyInfo.UserName) || string.IsNullOrEmpty(zfyInfo.UserNo))
            {
                throw new ArgumentNullException("zfyInfo");
            }
            if (zfyInfo.UserName.Length > 64)
            {
                throw new DeviceServiceException(MessageCodes.UserNameLengthTooLong, "sync device info failure.");
            }

            try
            {
                _client.SetZFYInfo(zfyInfo);
            }
            catch (APIException ex)
            {
                LogHelper.LogError(string.Format("[SetZFYInfo()]set zfy information error:{0}", (ex).ToString()));
                throw new DeviceServiceException(MessageCodes.WriteZFYInfoFailed, "sync device info failure.", ex);
            }
        }

        /// <summary>
        /// Asks the device to switch to disk mode, then waits for the drive; if SetDeviceMode
        /// returns false, the result is an empty string without waiting. Otherwise the await ends
        /// in one of three ways: a result set on the source, a TimeoutException from RestartMonitor
        /// after the timeout in seconds (0 means Timeout, i.e. 100), or cancellation from Unlink.
        /// </summary>
        internal async Task<string> WaitForDiskDriveAsync(int timeout = 0, string strSignatureCode = "")
        {
            if (!SetDeviceMode(strSignatureCode))
            {
                return string.Empty;
            }
            // Must exist before RestartMonitor starts, because the monitor faults whichever source
            // is current when it times out.
            _signatureTaskSource = new TaskCompletionSource<string>();

            if (timeout == 0)
            {
                RestartMonitor(Timeout);
            }
            else
            {
                RestartMonitor(timeout);
            }

            return await GetDiskDriveTask().Task;
        }

        /// <summary>
        /// Starts gathering in one of two ways. If the start-gather command succeeds in the current
        /// mode, it returns true at once. Otherwise it switches the device to disk mode and, in a
        /// background task, waits for the drive before sending the start command and a progress
        /// report. The true returned after a switch only means the background work was started.
        /// </summary>
        internal bool StartPreGather(int timeout = 0, string strSignatureCode = "")
        {
            if (SendStartGatherFlashCommand())
            {
                return true;
            }

            if (!SetDeviceMode(strSignatureCode))
            {
                return false;
            }

            // The background task blocks on Result. A timeout therefore arrives as an
            // AggregateException, and a cancel from Unlink also ends in the catch, which resets
            // ModeChangeStatus to Idle.
            Task.Factory.StartNew(() =>
            {
                _signatureTaskSource = new TaskCompletionSource<string>();
                if (timeout == 0)
                {
                    RestartMonitor(Timeout);
                }
                else
                {
                    RestartMonitor(timeout);
                }

                Task<string> signatureCodeTask = GetDiskDriveTask().Task;
                try
                {
                    // Only a non-blank result triggers the follow-up commands, and their return
                    // values are not checked here. Progress is reported with task type 2 and
                    // progress 0.
                    if (signatureCodeTask != null && !string.IsNullOrWhiteSpace(signatureCodeTask.Result))
                    {
                        SendStartGatherFlashCommand();
                        SendGatherProgress(2, 0);
                    }
                }
                catch (Exception ex)
                {
                    ModeChangeStatus = ModeChangeStatus.Idle;
                    LogHelper.LogError(string.Format("[SendPreGatherCommand()] send pre gather command failed:{0}", ex.ToString()));
                }
            });
            return true;
        }

        /// <summary>
        /// Queries a value through A12API by serial number, independent of DeviceMode and _client;
        /// any exception becomes -1.
        /// </summary>
        internal int GetDeviceMode()
        {
            try
            {
                return A12API.ReadDeviceDetail<int>(SN, CommandCodes.PC_OPERATOR_CODE_GET_POC_TYPE);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// In disk mode the start command goes over SCSI to DiskVolumePhysicalPath; in setting mode
        /// it goes over _client, only for hosts accepted by IsNeedSendStartGatherFlashCmd. Any
        /// failure, exception or other mode yields false rather than throwing, and StartPreGather
        /// relies on this to decide whether a mode switch is needed.
        /// </summary>
        internal bool SendStartGatherFlashCommand()
        {
            CheckSCSICommand();
            SCSICommandResponse response;
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
                    {
                        LogHelper.LogError(string.Format("[SendStartGatherFlashCommand()] Device:{0}-{1} disk Physical Path is empty", SN, DiskVolume));
                        return false;
                    }
                    try
                    {
                        response = null;
                        // Models accepted by IsNewScsiDevice use NewScsiApi; all others use
                        // USBDiskAPI for the same command.
                        if (IsNewScsiDevice())
                        {
                            response = NewScsiApi.SendStartGatherFlashCommand(DiskVolumePhysicalPath);
                        }
                        else
                        {
                            response = USBDiskAPI.SendStartGatherFlashCommand(DiskVolumePhysicalPath);
                        }
                        LogHelper.LogInfo(string.Format("[SendStartGatherFlashCommand()]Device:{0}-{1}, State:{2}", SN, DiskVolumePhysicalPath, response == null ? "null" : response.status.ToString()));
                        // A missing response counts as failure, and any non-zero status counts as
                        // success.
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogErrorWithException(string.Format("[SendStartGatherFlashCommand()] Device:{0}-{1}  send start gather flash command in disk mode failed:", SN, Guid), ex);
                    }
                    break;
                case DeviceMode.SettingMode:
                    try
                    {
                        // When the host does not qualify, the case falls through to false, which
                        // makes StartPreGather switch to disk mode.
                        if (IsNeedSendStartGatherFlashCmd())
                        {
                            bool ret = _client.SendStartGatherFlashCommand();
                            LogHelper.LogInfo(string.Format("[SendStartGatherFlashCommand()] Device:{0}-{1} send SendStartGatherFlashCommand in setting mode {2}", SN, Guid, ret == true ? "successed" : "failed"));
                            return ret;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogErrorWithException(string.Format("[SendStartGatherFlashCommand()] Device:{0}-{1} send SendStartGatherFlashCommand in setting mode failed:", SN, Guid), ex);
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Accepts only IsGC550Device models whose host version has a seventh dot-separated segment
        /// starting with "16" and whose whole version string sorts after the literal below. For
        /// example, "V1.0.02.079.00.A0.1606" gives segment "1606" and compares greater, so the
        /// result is true; the literal itself compares equal, so it gives false.
        /// </summary>
        private bool IsNeedSendStartGatherFlashCmd()
        {
            if (!IsGC550Device())
            {
                return false;
            }
            // Fewer than seven segments leave pocNumber empty, which fails the StartsWith test.
            string[] strings = HostVersion.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            string pocNumber =  strings.Length > 6 ? strings[6] : string.Empty;
            // string.Compare is a culture-sensitive text comparison, not a numeric version
            // comparison.
            if (pocNumber.StartsWith("16") && string.Compare(HostVersion, "V1.0.02.079.00.A0.1605") > 0)
            {
                return true; 
            }
            return false;
        }

        /// <summary>
        /// Switches a disk-mode device back to setting mode, for the models accepted below. Success
        /// is judged not by the command's status but by two checks: the drive disappearing within
        /// 10 seconds, and the client reading back the same SN after a rescan. Requires login and a
        /// non-blank physical path; any mode other than DiskMode returns false.
        /// </summary>
        internal bool SendSwitchDiskModeToSettingModeCommand()
        {
            CheckSCSICommand();
            ValidateReadOperation();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendSwitchDiskModeToSettingModeCommand()] Device:{0}-{1} disk Physical Path is empty", SN, DiskVolume));
                return false;
            }
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    if (!IsVM690HKPFDevice() && !IsSC580Device() && !IsSC780Device() && !IsSC880Device() && !IsGC550Device())
                    {
                        return false;
                    }
                    try
                    {
                        // Set before sending and moved to Finish whether the waits succeed or not.
                        // An exception that reaches the outer catch leaves it at
                        // DiskMode2SettingMode.
                        this.ModeChangeStatus = ModeChangeStatus.DiskMode2SettingMode;
                        try
                        {
                            LogHelper.LogInfo(string.Format("[SendSwitchDiskModeToSettingModeCommand()]Device:{0} start ================================= ", SN));
                            SCSICommandResponse response = null;
                            // NewScsiApi is tried first for every accepted model. A throw or null
                            // response falls back to USBDiskAPI, and a throw there is only logged,
                            // so the waits below still run.
                            try
                            {
                                response = NewScsiApi.SwitchDiskModeToSettingMode(DiskVolumePhysicalPath);
                            }
                            catch (Exception tryExp)
                            {
                                LogHelper.LogWarning(string.Format("[SendSwitchDiskModeToSettingModeCommand()] send new scsi command to Device:{0}-{1}, State:false  error message:{2}", SN, DiskVolumePhysicalPath, tryExp.ToString()));
                            }
                            if (response == null)
                            {
                                response = USBDiskAPI.SwitchDiskModeToSettingMode(DiskVolumePhysicalPath);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.LogError(String.Format("[SendSwitchDiskModeToSettingModeCommand()]Device:{0}-{1}, State:false  error message:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                        }
                        // The response is not inspected; these waits alone decide the result.
                        bool res = WaitUtilDiskDriveDisappear();
                        if (res)
                        {
                            res = CheckDeviceReload();
                            if (res)
                            {
                                Thread.Sleep(4000);//切换到配置模式，延迟4秒，等待配置文件创建好
                            }
                        }
                        this.ModeChangeStatus = ModeChangeStatus.Finish;
                        LogHelper.LogInfo(string.Format("[SendSwitchDiskModeToSettingModeCommand()]Device:{0}-{1},State:{2} ", SN, DiskVolumePhysicalPath, res.ToString()));
                        return res;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendSwitchDiskModeToSettingModeCommand()]catch an err:{0}", ex.ToString()));
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// 判断磁盘符是否还存在
        /// </summary>
        /// <returns></returns>
        private bool WaitUtilDiskDriveDisappear()
        {
            // Polls DiskVolume up to 10 times, one second apart, and returns true as soon as the
            // drive no longer exists. A blank DiskVolume returns false at once, and a drive still
            // present after about 10 seconds also gives false.
            if (string.IsNullOrWhiteSpace(DiskVolume))
            {
                return false;
            }
            bool res = false;
            //10秒
            int retry = 10;

            while (retry-- > 0)
            {
                if (!DiskHelper.DiskDriveExists(DiskVolume))
                {
                    res = true;
                    break;
                }
                Thread.Sleep(1000);
            }
            return res;
        }
        /// <summary>
        /// 等待磁盘卷出现
        /// </summary>
        /// <returns></returns>
        private bool WaitUtilDiskDriveAppear()
        {
            // Returns false at once when both labels are blank; otherwise it polls every 500 ms
            // until either label exists as a drive.
            if (string.IsNullOrWhiteSpace(VolumeLabel) && string.IsNullOrWhiteSpace(OldVolumeLabel))
            {
                return false;
            }
            bool res = false;
            // Timeout*2 polls at 500 ms each; with the default of 100 that is 200 polls, about 100
            // seconds.
            int retry = Timeout * 2;

            while (retry-- > 0)
            {
                if (DiskHelper.DiskDriveExists(VolumeLabel) || DiskHelper.DiskDriveExists(OldVolumeLabel))
                {
                    res = true;
                    break;
                }
                Thread.Sleep(500);
            }
            return res;
        }

        private bool CheckDeviceReload()
        {
            // Runs the rescan tool to completion first. It then tries up to 10 times: wait one
            // second, then compare the client's SN with the cached SN. Exceptions from GetSN are
            // logged and the loop continues, so the result is false only after all 10 tries fail.
            ScanDeviceProcess();
            bool res = false;
            //10秒
            int retry = 10;

            while (retry-- > 0)
            {
                Thread.Sleep(1000);
                try
                {
                    // String.Compare here is culture-sensitive. Equality means the setting-mode
                    // channel answers with this device's serial number.
                    if (_client != null && String.Compare(SN, _client.GetSN()) == 0)
                    {
                        res = true;
                        break;
                    }
                }
                catch (System.Runtime.CompilerServices.RuntimeWrappedException ex)
                {
                    LogHelper.LogError(string.Format("[CheckDeviceReload] RuntimeWrappedException,error msg:{0}.", ex.ToString()));
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("[CheckDeviceReload] error msg:{0}.", ex.ToString()));
                }
            }
            return res;
        }

        /// <summary>
        /// 激活读卡器
        /// </summary>
        private void ScanDeviceProcess()
        {
            // Starts the executable from GetRescanPath with the -rescan argument and blocks until
            // it exits. Any failure to start or wait for it is logged and swallowed, so
            // CheckDeviceReload still goes on to poll.
            try
            {
                LogHelper.LogDebug("[ScanDeviceProcess] rescan device start=====================.");
                ProcessStartInfo ps = new ProcessStartInfo();
                ps.FileName = GetRescanPath();
                ps.Arguments = " -rescan";
                ps.WindowStyle = ProcessWindowStyle.Hidden;
                ps.CreateNoWindow = false;
                // The RunAs verb requests elevated execution when the process is started through
                // the shell.
                ps.Verb = "RunAs";
                Process result = Process.Start(ps);
                result.WaitForExit();
                LogHelper.LogDebug("[ScanDeviceProcess] rescan device end=========================.");
            }
            catch (Exception ex)
            {
                LogHelper.LogErrorWithException("[ScanDeviceProcess] rescan device error.", ex);
            }
        }

        private string GetRescanPath()
        {
            // Picks the 64-bit or 32-bit executable from the application base directory according
            // to the operating system's bitness, not the process's.
            if (Environment.Is64BitOperatingSystem)
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devcon_x64.exe");
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devcon_x86.exe");
        }

        /// <summary>
        /// 发送给设备当前采集进度
        /// </summary>
        /// <param name="taskType"></param>
        /// <param name="process"></param>
        /// <returns></returns>
        internal bool SendGatherProgress(int taskType, int process)
        {
            // Reports progress over SCSI only in disk mode with a non-blank physical path; other
            // modes return false. NewScsiApi receives both taskType and process, while USBDiskAPI
            // receives only process.
            CheckSCSICommand();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendGahterProgress()] Device:{0}-{1} disk Physical Path is empty", SN, DiskVolume));
                return false;
            }
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        SCSICommandResponse response = null;
                        if (IsNewScsiDevice())
                        {
                            response = NewScsiApi.SendGatherProgressCommand(DiskVolumePhysicalPath, taskType, process);
                        }
                        else
                        {
                            response = USBDiskAPI.SendGatherProgressCommand(DiskVolumePhysicalPath, process); 
                        }
                        LogHelper.LogInfo(string.Format("[SendGahterProgress()]Device:{0}-{1} send tasktype {2} process {3} State:{4}", SN, DiskVolumePhysicalPath, taskType, process, response == null ? "null" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendGahterProgress()]Device:{0}-{1} send gather progress failed:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Reboots only IsVM690Device or IsGC550Device models in disk mode, and requires login. The
        /// guard checks DiskVolume, and the command goes to DiskVolumePhysicalPath through the API
        /// chosen by IsNewScsiDevice. It returns false for an unsupported model, another mode, a
        /// null response, a zero status or an exception.
        /// </summary>
        internal bool RebootDevice()
        {
            CheckSCSICommand();
            ValidateReadOperation();
            if (!IsVM690Device() && !IsGC550Device())
            {
                LogHelper.LogWarning(string.Format("[RebootDevice()]Device:{0}-{1} send reboot command failed, device model:{2} not support ", SN, Guid, ModelName));
                return false;
            }
            if (string.IsNullOrWhiteSpace(DiskVolume))
            {
                LogHelper.LogWarning(string.Format("[RebootDevice()]Device:{0}-{1} send reboot command failed, DiskVolumePhysicalPath is empty ", SN, Guid));
                return false;
            }
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        SCSICommandResponse response = null;
                        if (IsNewScsiDevice())
                        {
                            response = NewScsiApi.SendRebootCommand(DiskVolumePhysicalPath);
                        }
                        else
                        {
                            response = USBDiskAPI.SendRebootCommand(DiskVolumePhysicalPath);
                        }
                        LogHelper.LogInfo(string.Format("[RebootDevice()]Device:{0}-{1}, State:{2}", SN, DiskVolumePhysicalPath, response == null ? "null" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[RebootDevice()] Device:{0}-{1} send reboot device failed:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Follows the same pattern as the disk-mode branch of the start command, with no
        /// setting-mode path. A blank physical path, another mode, a null response, a zero status
        /// or an exception all give false.
        /// </summary>
        internal bool SendStopGatherFlashCommand()
        {
            CheckSCSICommand();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendStopGatherFlashCommand()] Device:{0}-{1} disk Physical Path is empty", SN, DiskVolume));
                return false;
            }
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        SCSICommandResponse response = null;
                        if (IsNewScsiDevice())
                        {
                            response = NewScsiApi.SendStopGatherFlashCommand(DiskVolumePhysicalPath);
                        }
                        else
                        {
                            response = USBDiskAPI.SendStopGatherFlashCommand(DiskVolumePhysicalPath);
                        }
                        LogHelper.LogInfo(string.Format("[SendStopGatherFlashCommand()]Device:{0}-{1}, State:{2}", SN, DiskVolumePhysicalPath, response == null ? "null" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendStopGatherFlashCommand()]Device:{0}-{1} send stop gather flash command failed:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Signals a gathering exception over SCSI in disk mode. NewScsiApi and USBDiskAPI use
        /// differently named calls for it, and the result rules match SendStopGatherFlashCommand.
        /// </summary>
        internal bool SendGatherExceptionFlashCommand()
        {
            CheckSCSICommand();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendGatherExceptionFlashCommand()] Device:{0}-{1} disk Physical Path is empty", SN, DiskVolume));
                return false;
            }

            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        SCSICommandResponse response = null;
                        if (IsNewScsiDevice())
                        {
                            response = NewScsiApi.SendGatherExceptionCommand(DiskVolumePhysicalPath);
                        }
                        else
                        {
                            response = USBDiskAPI.SendGatherExceptionFlashCommand(DiskVolumePhysicalPath); 
                        }
                        LogHelper.LogInfo(string.Format("[SendGatherExceptionFlashCommand()Device:{0}-{1}, State:{2}", SN, DiskVolumePhysicalPath, response == null ? "null" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendGatherExceptionFlashCommand()]Device:{0}-{1} send gather exception flash command failed:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Reads total capacity from _client in setting mode, or from USBDiskAPI in disk mode for
        /// every model, then stores and returns it. A blank physical path or another mode returns
        /// the cached value unchanged. Only APIException is wrapped, and it keeps its error code.
        /// </summary>
        internal int RefreshTotalCapacity()
        {
            CheckSCSICommand();
            try
            {
                switch (DeviceMode)
                {
                    case DeviceMode.SettingMode:
                        TotalCapacity = _client.GetTFCardCapacity();
                        break;
                    case DeviceMode.DiskMode:
                        if (!string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
                        {
                            TotalCapacity = USBDiskAPI.GetTotalSpace(DiskVolumePhysicalPath);
                        }
                        break;
                }
                return TotalCapacity;
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "get TF card capacity failure.", ex);
            }
        }

        /// <summary>
        /// Mirrors RefreshTotalCapacity for free space and updates RemainedCapacity.
        /// </summary>
        internal int RefreshRemainedCapacity()
        {
            CheckSCSICommand();
            try
            {
                switch (DeviceMode)
                {
                    case DeviceMode.SettingMode:
                        RemainedCapacity = _client.GetTFCardRemainedCapacity();
                        break;
                    case DeviceMode.DiskMode:
                        if (!string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
                        {
                            RemainedCapacity = USBDiskAPI.GetFreeSpace(DiskVolumePhysicalPath);
                        }
                        break;
                }
                return RemainedCapacity;
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "get TF card remained capacity failure.", ex);
            }
        }

        /// <summary>
        /// Chooses between NewScsiApi and USBDiskAPI for disk-mode commands; four model checks
        /// qualify a device.
        /// </summary>
        internal bool IsNewScsiDevice()
        {
            return IsSC580Device() || IsGC550Device() || IsSC880Device() || IsSC780Device();
        }

        /// <summary>
        /// Returns false only for IsGC550Device models whose ModelNumber has 'A' as its eleventh
        /// character (index 10); every other device returns true. RefreshBatteryEnergy can skip the
        /// device query when this is false.
        /// </summary>
        private bool IsBatteryDrained()
        {
            if (!IsGC550Device()) {
                return true;
            }
            string strModelNumber = ModelNumber;
            if (strModelNumber.Substring(10,1) == "A")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the battery level through the channel for the current mode and caches it in
        /// BatteryEnergy. Setting mode parses the client's string; disk mode uses NewScsiApi or
        /// USBDiskAPI. It returns the stored level, -100 for the skipped case, -1 when the device
        /// reports 255, or the previous value when nothing usable came back.
        /// </summary>
        internal int RefreshBatteryEnergy()
        {
            CheckSCSICommand();

            // When IsBatteryDrained is false and the cached level is positive or already -100, it
            // returns -100 without a device call and without updating BatteryEnergy. A cached 0 or
            // other negative still queries the device. Example: a cached 80 returns -100, while a
            // cached 0 reads the device.
            if (IsBatteryDrained() == false)
            {
                if (BatteryEnergy > 0 || BatteryEnergy == -100)
                {
                    return -100;
                }
            }

            LogHelper.LogInfo(string.Format("[GetBatteryEnergy()]Device:{0}-{1} begin Get battery ", SN, Guid.ToString()));
            switch (DeviceMode)
            {
                case DeviceMode.SettingMode:
                    string value;
                    try
                    {                        
                        value = _client.GetBatteryenergy();
                    }
                    catch (APIException ex)
                    {
                        throw new DeviceServiceException(ex.ErrorCode, "device:" + SN + "get battery energy failure.", ex);
                    }
                    LogHelper.LogInfo(string.Format("[GetBatteryEnergy()]Device:{0}-{1} Get battery in setting mode, bc value {2} ", SN, Guid.ToString(), value));
                    // int.Parse throws FormatException on a non-numeric string, and that is not
                    // caught here.
                    BatteryEnergy = int.Parse(value);
                    break;
                case DeviceMode.DiskMode:
                    if (!string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
                    {
                        GALTANEX.DeviceSDK.Models.BatteryEnergy battery = null;
                        if (IsNewScsiDevice())
                        {
                            try
                            {
                                battery = NewScsiApi.ReadDeviceBatteryDumpEnergy(DiskVolumePhysicalPath, true);
                                if (battery == null)
                                {
                                    LogHelper.LogInfo(String.Format("[GetBatteryEnergy()]Device:{0}-{1} {2} Get battery in disk mode, return a null obj", SN, Guid.ToString(), DiskVolumePhysicalPath));
                                }
                                else
                                {
                                    // A bc of 255 is treated as invalid: -1 is returned and
                                    // BatteryEnergy is left unchanged.
                                    if (battery.bc == 255)
                                    {
                                        LogHelper.LogWarning(String.Format("[GetBatteryEnergy()]Device:{0}-{1} {2} Get battery in disk mode invalid, ds {3} sn {4} bc value {5} ", SN, Guid.ToString(), DiskVolumePhysicalPath, battery.ds, battery.sn, battery.bc));
                                        return -1; // should stop Get battery
                                    }
                                    else
                                    {
                                        LogHelper.LogInfo(String.Format("[GetBatteryEnergy()]Device:{0}-{1} {2} Get battery in disk mode. ds {3} sn {4} bc value {5} ", SN, Guid.ToString(), DiskVolumePhysicalPath, battery.ds, battery.sn, battery.bc));
                                        // The level is stored only when the reply's sn or ds field
                                        // equals this device's SN, so a reply carrying another
                                        // serial leaves the cache as it was.
                                        if (battery.sn == SN || battery.ds == SN)
                                        {
                                            BatteryEnergy = battery.bc;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors on the new SCSI path are logged and the cached value is
                                // returned, unlike setting mode, which throws.
                                LogHelper.LogErrorWithException(String.Format("[GetBatteryEnergy()]Device:{0}-{1} {2} Get battery in disk mode failed", SN, Guid.ToString(), DiskVolumePhysicalPath), ex);
                            }
                        }
                        else
                        {
                            // Old SCSI devices try ReadDeviceBatteryDumpEnergy2 first and fall
                            // back to ReadDeviceBatteryDumpEnergy only on null; exceptions here
                            // are not caught. Unlike the new path, no serial match is required
                            // before storing.
                            battery = USBDiskAPI.ReadDeviceBatteryDumpEnergy2(DiskVolumePhysicalPath);
                            if (battery == null)
                            {
                                battery = USBDiskAPI.ReadDeviceBatteryDumpEnergy(DiskVolumePhysicalPath);
                            }
                            if (battery == null)
                            {
                                LogHelper.LogInfo(String.Format("[GetBatteryEnergy()]Device:{0}-{1} {2} Get battery in disk mode failed", SN, Guid.ToString(), DiskVolumePhysicalPath));
                                return BatteryEnergy;
                            }
                            if (battery.bc == 255)
                            {
                                LogHelper.LogWarning(String.Format("[GetBatteryEnergy()]Device:{0}-{1} {2} Get battery in disk mode invalid, ds {3} sn {4} bc value {5} => -1", SN, Guid.ToString(), DiskVolumePhysicalPath, battery.ds, battery.sn, battery.bc));
                                return -1; // should stop Get battery
                            }
                            else
                            {
                                LogHelper.LogInfo(String.Format("[GetBatteryEnergy()]Device:{0}-{1} {2} Get battery in disk mode, ds {3} sn {4} bc value {5}", SN, Guid.ToString(), DiskVolumePhysicalPath, battery.ds, battery.sn, battery.bc));
                                BatteryEnergy = battery.bc;
                            }
                        }
                    }
                    break;
            }
            return BatteryEnergy;
        }

        /// <summary>
        /// Returns charged minutes for IsSC580DDevice models in disk mode, with throttled reads.
        /// Three empty answers before any success disable reads for this instance, and after a
        /// success at most one read is attempted per 60 minutes. Other models, other modes, a blank
        /// path or any exception return the cached DeviceChargedMins.
        /// </summary>
        internal int GetChargedTimeMins()
        {
            CheckSCSICommand();
            if (!IsSC580DDevice())
            {
                LogHelper.LogDebug(string.Format("[GetChargedTimeMins()]Device:{0}-{1} is not support get charged times command ", SN, Guid.ToString()));
                return DeviceChargedMins;
            }

            LogHelper.LogInfo(string.Format("[GetChargedTimeMins()]Device:{0}-{1} begin get device charged time", SN, Guid.ToString()));
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
                    {
                        LogHelper.LogWarning(string.Format("[GetChargedTimeMins()] Device:{0}-{1} {2} is switching to disk mode", SN, Guid.ToString(), DiskVolumePhysicalPath));
                        break;
                    }
                    try
                    {
                        // Until the first success or the third empty answer, each call resets the
                        // window start to now.
                        if (_chargedTimeRetryCount <= 0)
                        {
                            _lastGetdChargedTime = DateTime.UtcNow;
                        }
                        if (_canGetChargeTimeFromDevice == false)
                        {
                            LogHelper.LogDebug(string.Format("[GetChargedTimeMins()] Device:{0}-{1} {2} not support Get charged times", SN, Guid.ToString(), DiskVolumePhysicalPath));
                            break;
                        }
                        // A count of 3 here is only possible after a success, because three empty
                        // answers clear the flag checked above first. Example: a success on the
                        // first call at 10:00 sets the count to 3 with the window at 10:00. A call
                        // at 10:30 then skips, while a call at 11:05 moves the window to 11:05 and
                        // reads again.
                        if (_chargedTimeRetryCount >= 3)
                        {
                            if (_lastGetdChargedTime.AddMinutes(60) > DateTime.UtcNow)
                            {
                                LogHelper.LogDebug(string.Format("[GetChargedTimeMins()] Device:{0}-{1} {2} Get charged times Less than 1 hour interval, skip... ", SN, Guid.ToString(), DiskVolumePhysicalPath));
                                break;
                            }
                            LogHelper.LogInfo(string.Format("[GetChargedTimeMins()] Device:{0}-{1} {2} Get charged times over 1 hour interval, get charged time right now ", SN, Guid.ToString(), DiskVolumePhysicalPath));
                            _lastGetdChargedTime = DateTime.UtcNow;
                        }
                        ChangedTimesMins chargedtimes = NewScsiApi.ReadDeviceChargedTimeMins(DiskVolumePhysicalPath, false);
                        if (chargedtimes == null)
                        {
                            LogHelper.LogInfo(string.Format("[GetChargedTimeMins()] Device:{0}-{1} {2} get charged times command return empty ", SN, Guid.ToString(), DiskVolumePhysicalPath));
                            // Empty answers are counted only while the count is below 3. The first
                            // two log a retry; the third clears _canGetChargeTimeFromDevice, after
                            // which every call stops at the flag check. After a success the count
                            // stays at 3, so later empty answers change nothing.
                            if (_chargedTimeRetryCount < 3)
                            {
                                _chargedTimeRetryCount++;
                                if (_chargedTimeRetryCount >= 3)
                                {
                                    LogHelper.LogInfo(string.Format("[GetChargedTimeMins()] Device:{0}-{1} {2} set device not support get charged times state ", SN, Guid.ToString(), DiskVolumePhysicalPath));
                                    _canGetChargeTimeFromDevice = false;
                                }
                                else
                                {
                                    LogHelper.LogInfo(string.Format("[GetChargedTimeMins()] Device:{0}-{1} {2} get charged times command return empty, retry count {3}", SN, Guid.ToString(), DiskVolumePhysicalPath, _chargedTimeRetryCount));
                                }
                            }
                            break;
                        }
                        // Setting the count to 3 moves later calls onto the hourly schedule.
                        _chargedTimeRetryCount = 3;
                        DeviceChargedMins = chargedtimes.value;
                        LogHelper.LogInfo(string.Format("[GetChargedTimeMins()] Device:{0}-{1} {2} Get charged times(min) in disk mode, ds: {3} sn: {4} value: {5}", SN, Guid.ToString(), DiskVolumePhysicalPath, chargedtimes.ds, chargedtimes.sn, chargedtimes.value));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogErrorWithException(String.Format("[GetChargedTimeMins()] Device:{0}-{1} {2} Get charged times(min) in disk mode failed", SN, Guid.ToString(), DiskVolumePhysicalPath), ex);
                    }
                    break;
            }
            return DeviceChargedMins;
        }

        /// <summary>
        /// Sends the user id over USBDiskAPI in disk mode, for every model, and requires login. A
        /// blank physical path gives false, while a blank userid gives true without sending
        /// anything. Other modes, a null response, a zero status or an exception give false.
        /// </summary>
        internal bool SendUserIdCommand(string userid)
        {
            CheckSCSICommand();
            ValidateReadOperation();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendUserIdCommand()] Device:{0}-{1} disk Physical Path is empty", SN, Guid));
                return false;
            }
            if (string.IsNullOrWhiteSpace(userid))
            {
                LogHelper.LogInfo(string.Format("[SendUserIdCommand()] Device:{0}-{1} send userID is empty.", SN, Guid));
                return true;
            }
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        LogHelper.LogInfo(string.Format("[SendUserIdCommand()] Device:{0}-{1} begin send user ID", SN, DiskVolumePhysicalPath));
                        SCSICommandResponse response = USBDiskAPI.SendUserIDCommand(DiskVolumePhysicalPath, userid);
                        LogHelper.LogInfo(string.Format("[SendUserIdCommand()] Device:{0}-{1} send user ID end, State:{2}", SN, DiskVolumePhysicalPath, response == null ? "" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendUserIdCommand()]Device:{0}-{1}send user no command failed:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Same rules as SendUserIdCommand, applied to the user name.
        /// </summary>
        internal bool SendUserNameCommand(string username)
        {
            CheckSCSICommand();
            ValidateReadOperation();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendUserNameCommand()] Device:{0}-{1} disk Physical Path is empty", SN, Guid));
                return false;
            }
            if (string.IsNullOrWhiteSpace(username))
            {
                LogHelper.LogInfo(string.Format("[SendUserNameCommand()] Device:{0}-{1} send userName is empty.", SN, Guid));
                return true;
            }
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        LogHelper.LogInfo(string.Format("[SendUserIdCommand()] Device:{0}-{1} begin send user name", SN, DiskVolumePhysicalPath));
                        SCSICommandResponse response = USBDiskAPI.SendUserNameCommand(DiskVolumePhysicalPath, username);
                        LogHelper.LogInfo(string.Format("[SendUserNameCommand()]Device:{0}-{1}, State:{2}", SN, DiskVolumePhysicalPath, response == null ? "" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendUserNameCommand()]Device:{0}-{1} send user name command failed:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// 发送单位ID信息
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        internal bool SendUnitIdCommand(string unitId)
        {
            // Same rules as SendUserIdCommand, applied to the unit id.
            CheckSCSICommand();
            ValidateReadOperation();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendUnitIdCommand()] Device:{0}-{1} disk Physical Path is empty", SN, Guid));
                return false;
            }
            if (string.IsNullOrWhiteSpace(unitId))
            {
                LogHelper.LogInfo(string.Format("[SendUserNameCommand()]Device:{0}-{1} unit no is empty.", SN, Guid));
                return true;
            }

            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        SCSICommandResponse response = USBDiskAPI.SendUnitIDCommand(DiskVolumePhysicalPath, unitId);
                        LogHelper.LogInfo(string.Format("[SendUnitIdCommand()]Device:{0}-{1}, State:{2}", SN, DiskVolumePhysicalPath, response == null ? "" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendUnitIdCommand()]Device:{0}-{1} send unit no command failed:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// 发送单位名称信息
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        internal bool SendUnitNameCommand(string unitName)
        {
            // Same rules as SendUserIdCommand, applied to the unit name.
            CheckSCSICommand();
            ValidateReadOperation();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendUnitNameCommand()] Device:{0}-{1} disk Physical Path is empty", SN, Guid));
                return false;
            }
            if (string.IsNullOrWhiteSpace(unitName))
            {
                LogHelper.LogInfo(string.Format("[SendUnitNameCommand()] Device:{0}-{1} unitName is empty.", SN, Guid));
                return true;
            }
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        SCSICommandResponse response = USBDiskAPI.SendUnitNameCommand(DiskVolumePhysicalPath, unitName);
                        LogHelper.LogInfo(string.Format("[SendUnitNameCommand()]Device:{0}-{1}, State:{2}", SN, DiskVolumePhysicalPath, response == null ? "" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendUnitNameCommand()] Device:{0}-{1} send unit name failed:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// 发送警综用户名
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        internal bool SendPocUserNameCommand(string unitName)
        {
            // Same rules as SendUserIdCommand; the parameter named unitName carries the value sent
            // as the POC user name.
            CheckSCSICommand();
            ValidateReadOperation();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendPocUserNameCommand()] Device:{0}-{1} disk Physical Path is empty", SN, Guid));
                return false;
            }
            if (string.IsNullOrWhiteSpace(unitName))
            {
                LogHelper.LogInfo(string.Format("[SendPocUserNameCommand()]Device:{0}-{1} POC user name is empty.", SN, Guid));
                return true;
            }
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        SCSICommandResponse response = USBDiskAPI.SendPocUserNameCommand(DiskVolumePhysicalPath, unitName);
                        LogHelper.LogInfo(string.Format("[SendPocUserNameCommand()]Device:{0}-{1}, State:{2}", SN, DiskVolumePhysicalPath, response == null ? "" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendPocUserNameCommand()]Device:{0}-{1} send  POC user name failed:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// 发送警综用户密码
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        internal bool SendPocPasswordCommand(string password)
        {
            // Same rules as SendUserIdCommand, applied to the POC password.
            CheckSCSICommand();
            ValidateReadOperation();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendPocPasswordCommand()] Device:{0}-{1} disk Physical Path is empty", SN, Guid));
                return false;
            }
            if (string.IsNullOrWhiteSpace(password))
            {
                LogHelper.LogInfo(string.Format("[SendPocPasswordCommand()] Device:{0}-{1} POC password is empty.", SN, Guid));
                return true;
            }
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        SCSICommandResponse response = USBDiskAPI.SendPocPasswordCommand(DiskVolumePhysicalPath, password);
                        LogHelper.LogInfo(string.Format("[SendPocPasswordCommand()]Device:{0}-{1}, State:{2}", SN, DiskVolumePhysicalPath, response == null ? "" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendPocPasswordCommand()] Device:{0}-{1} send POC password failed:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// 发送用户名
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        internal bool SendDemUserNameCommand(string unitName)
        {
            // Same rules as SendUserIdCommand; the parameter named unitName carries the value sent
            // by SendDemUserNameCommand.
            CheckSCSICommand();
            ValidateReadOperation();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendDemUserNameCommand()] Device:{0}-{1} disk Physical Path is empty", SN, Guid));
                return false;
            }
            if (string.IsNullOrWhiteSpace(unitName))
            {
                LogHelper.LogInfo(string.Format("[SendDemUserNameCommand()] Device:{0}-{1} dem user name is empty.", SN, Guid));
                return true;
            }
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        SCSICommandResponse response = USBDiskAPI.SendDemUserNameCommand(DiskVolumePhysicalPath, unitName);
                        LogHelper.LogInfo(string.Format("[SendDemUserNameCommand()] Device:{0}-{1}, State:{2}", SN, DiskVolumePhysicalPath, response == null ? "" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendDemUserNameCommand()] Device:{0}-{1} send dem user name failed:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }


        /// <summary>
        /// 发送用户密码
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        internal bool SendDemPasswordCommand(string password)
        {
            // Same rules as SendUserIdCommand, applied to the password sent by
            // SendDemPasswordCommand.
            CheckSCSICommand();
            ValidateReadOperation();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendDemPasswordCommand()] Device:{0}-{1} disk Physical Path is empty", SN, Guid));
                return false;
            }
            if (string.IsNullOrWhiteSpace(password))
            {
                LogHelper.LogInfo(string.Format("[SendDemPasswordCommand()]Device:{0}-{1} dem password is empty.", SN, Guid));
                return true;
            }
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        SCSICommandResponse response = USBDiskAPI.SendDemPasswordCommand(DiskVolumePhysicalPath, password);
                        LogHelper.LogInfo(string.Format("[SendDemPasswordCommand()]Device:{0}-{1}  State:{2}", SN, DiskVolumePhysicalPath, response == null ? "" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendDemPasswordCommand()]Device:{0}-{1} send dem password failed:{2}", SN, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }


        /// <summary>
        /// 发送域名
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        internal bool SendDemDomainCommand(string domain)
        {
            // Same rules as SendUserIdCommand, applied to the domain; its log lines also carry the
            // Guid.
            CheckSCSICommand();
            ValidateReadOperation();
            if (string.IsNullOrWhiteSpace(DiskVolumePhysicalPath))
            {
                LogHelper.LogError(string.Format("[SendDemDomainCommand()] Device:{0}-{1} disk Physical Path is empty", SN, Guid));
                return false;
            }
            if (string.IsNullOrWhiteSpace(domain))
            {
                LogHelper.LogInfo(string.Format("[SendDemDomainCommand()]Device:{0}-{1} dem domain is empty.", SN, Guid));
                return true;
            }
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    try
                    {
                        SCSICommandResponse response = USBDiskAPI.SendDemDomainCommand(DiskVolumePhysicalPath, domain);
                        LogHelper.LogInfo(string.Format("[SendDemDomainCommand()] Device:{0}-{1} volume:{2}, State:{3}", SN, Guid, DiskVolumePhysicalPath, response == null ? "" : response.status.ToString()));
                        return (response != null) && (response.status != 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[SendDemDomainCommand()] Device:{0}-{1} volume:{2}, send dem domain  failed:{3}", SN, Guid, DiskVolumePhysicalPath, ex.ToString()));
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Setting mode only, and unlike most setting calls it has no login check, so it can run
        /// before a password is known. An APIException keeps its code.
        /// </summary>
        internal string GetSecurityCode()
        {
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                return _client.GetSecurityCode();
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "get security code failure.", ex);
            }
        }

        /// <summary>
        /// Rejects an empty code before any mode check; no login is required.
        /// </summary>
        internal string FindPassword(string securityCode)
        {
            if (string.IsNullOrEmpty(securityCode))
            {
                throw new ArgumentNullException("security code is null or empty");
            }
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                return _client.FindPassword(securityCode);
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "find password failure.", ex);
            }
        }

        /// <summary>
        /// Logs in as admin over _client, reusing a cached success when the same password was
        /// already accepted for an admin. On success it records CheckedSuccess, pulls user info on
        /// the first login only, and stores the password both here and as the client's
        /// OperationPassword. A false answer changes no state.
        /// </summary>
        internal bool LoginAsAdmin(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password is not null or empty");
            }
            CheckSCSICommand();
            ValidateSettingMode();
            if (password.Equals(DevicePassword) && User == UserType.Admin && CheckStatus == CheckStatus.CheckedSuccess)
            {
                return true;
            }
            bool res = false;
            try
            {
                res = _client.AdminLogin(password);
            }
            catch (APIException ex)
            {
                // An SDK CommunicationFailed code is reported as PasswordError; every other API
                // error is reported as LoginFailed.
                if (ex.ErrorCode == GALTANEX.DeviceSDK.Models.SDKCodes.CommunicationFailed)
                {
                    throw new DeviceAuthorticationExcption(MessageCodes.PasswordError, "password error.", ex);

                }
                throw new DeviceAuthorticationExcption(MessageCodes.LoginFailed, "login failure.", ex);
            }
            if (res)
            {
                // CheckStatus must be set before RefreshUserInfo, whose ValidateReadOperation
                // throws while it is None or CheckedFailed. A throw from that refresh escapes
                // before User and the password are stored.
                CheckStatus = CheckStatus.CheckedSuccess;
                if (!HasReadUserData)
                {
                    RefreshUserInfo();
                    HasReadUserData = true;
                }
                User = UserType.Admin;
                DevicePassword = password;
                _client.OperationPassword = password;
            }
            return res;
        }

        /// <summary>
        /// Same flow as LoginAsAdmin for the user role. Its shortcut accepts a cached password
        /// whatever role is stored in User.
        /// </summary>
        internal bool LoginAsUser(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password is not null or empty");
            }
            CheckSCSICommand();
            ValidateSettingMode();
            if (password.Equals(DevicePassword) && CheckStatus == CheckStatus.CheckedSuccess)
            {
                return true;
            }
            bool res = false;
            try
            {
                res = _client.UserLogin(password);
            }
            catch (APIException ex)
            {
                if (ex.ErrorCode == GALTANEX.DeviceSDK.Models.SDKCodes.CommunicationFailed)
                {
                    throw new DeviceAuthorticationExcption(MessageCodes.PasswordError, "password error.", ex);

                }
                throw new DeviceAuthorticationExcption(GALTANEX.DeviceSDK.Models.SDKCodes.LoginFailed, "login failure.", ex);
            }
            if (res)
            {
                CheckStatus = CheckStatus.CheckedSuccess;
                if (!HasReadUserData)
                {
                    RefreshUserInfo();
                    HasReadUserData = true;
                }
                User = UserType.User;
                DevicePassword = password;
                _client.OperationPassword = password;
            }
            return res;
        }

        /// <summary>
        /// Requires login and setting mode. On success the new password becomes the client's
        /// OperationPassword, while DevicePassword keeps the old value, so a later login with the
        /// new password goes to the device.
        /// </summary>
        internal bool ChangeAdminPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password is not null or empty");
            }

            CheckSCSICommand();
            ValidateReadOperation();
            ValidateSettingMode();
            try
            {
                bool res = _client.ChangeAdminPassword(password);
                if (res)
                {
                    _client.OperationPassword = password;
                }
                return res;
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "change admin password failure.", ex);
            }
        }

        /// <summary>
        /// Setting mode only, with no login check, and no cached password is updated.
        /// </summary>
        internal bool ChangeUserPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password is not null or empty");
            }
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                return _client.ChangeUserPassword(password);
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "change user password failure.", ex);
            }
        }

        /// <summary>
        /// For IsGC550Device models the check is an AdminLogin call; other models use
        /// CheckAdminPassword. Neither path updates CheckStatus or the cached password.
        /// </summary>
        internal bool CheckAdminPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password is not null or empty");
            }
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                if (IsGC550Device())
                {
                    return _client.AdminLogin(password);
                }
                return _client.CheckAdminPassword(password);
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "check admin password failure.", ex);
            }
        }

        /// <summary>
        /// Makes the same choice as CheckAdminPassword, but without the setting-mode check.
        /// </summary>
        internal bool CheckUserPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password is not null or empty");
            }
            CheckSCSICommand();
            try
            {
                if (IsGC550Device())
                {
                    return _client.UserLogin(password);
                }
                return _client.CheckUserPassword(password);
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "check user password failure.", ex);
            }
        }

        /// <summary>
        /// Requires login and setting mode; an APIException keeps its code.
        /// </summary>
        internal bool FormatTFCard()
        {
            CheckSCSICommand();
            ValidateReadOperation();
            ValidateSettingMode();
            try
            {
                return _client.FormatTFCard();
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "format TF card failure.", ex);
            }
        }

        /// <summary>
        /// Logs both the start and the end; the end entry is written even when the call throws.
        /// </summary>
        internal bool RestoreFactorySetting()
        {
            CheckSCSICommand();
            ValidateReadOperation();
            ValidateSettingMode();
            try
            {
                LogHelper.LogInfo(string.Format("[RestoreFactorySetting()]Device:{0}-{1} begin restore factory setting", SN, Guid));
                return _client.RestoreFactorySetting();
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, SN + " restore factory setting failure.", ex);
            }
            finally
            {
                LogHelper.LogInfo(string.Format("[RestoreFactorySetting()]Device:{0}-{1} end restore factory setting", SN, Guid));
            }
        }

        /// <summary>
        /// Same client call as FindPassword, but without the empty-code check.
        /// </summary>
        internal string FindAdminPassword(string securityCode)
        {
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                return _client.FindPassword(securityCode);
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "find admin password failure.", ex);
            }
        }

        /// <summary>
        /// SeqNum is updated before the device call, so it holds the new number even when the call
        /// fails or throws. IsGC550Device models report success without sending anything.
        /// </summary>
        internal bool SetConnectionNumber(int validatorNum)
        {
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                SeqNum = validatorNum;
                if (IsGC550Device())
                {
                    return true;
                }

                if (_client.SetConnectionNumber(validatorNum))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "set device connection number failure.", ex);
            }
        }

        /// <summary>
        /// Asks the device to leave setting mode through AppExit; an APIException keeps its code.
        /// </summary>
        internal bool ExitSettingMode()
        {
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                return _client.AppExit();
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "exit device setting mode failure.", ex);
            }
        }

        internal bool ClearWatermarkLogo()
        {
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                return _client.ClearWatermarkLogo();
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "delete watermark logo failure.", ex);
            }
        }

        /// <summary>
        /// Any APIException is reported as the device lacking hardware info support, keeping the
        /// original code.
        /// </summary>
        internal HardwareInfo GetHardwareInfo()
        {
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                return _client.GetHardwareInfo();
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, string.Format("device {0} not support hardware Info.", SN), ex);
            }
        }

        /// <summary>
        /// Returns 0 without asking for devices matched by IsBrazilVM750Device or IsGC550Device,
        /// and also returns 0 on any exception, so 0 is both a possible answer and the fallback.
        /// DiskMode still throws from ValidateSettingMode, which sits outside the try.
        /// </summary>
        internal int GetDeviceUsingMode()
        {
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                // brazil vm750 device does not support this one
                if (IsBrazilVM750Device() || IsGC550Device())
                {
                    LogHelper.LogDebug(string.Format("Brazil vm750D device {0} not support GetDeviceUsingMode.", SN));
                    return 0;
                }
                return _client.GetDeviceUsingMode();
            }
            catch (APIException)
            {
                LogHelper.LogError(string.Format("device {0} not support GetDeviceUsingMode.", SN));
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("device {0} send GetDeviceUsingMode error. error={1}", SN, ex.ToString()));

            }
            return 0;
        }

        /// <summary>
        /// Returns false both when the device refuses and on any exception; DiskMode throws from
        /// ValidateSettingMode before the try.
        /// </summary>
        internal bool DisableBussinessInMixedMode()
        {
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                return _client.DisableBussinessInMixedMode();
            }
            catch (APIException ex)
            {
                LogHelper.LogError(string.Format("device {0} not support DisableBussinessInMixedMode. error={1}", SN, ex.ToString()));
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("device {0} send DisableBussinessInMixedMode error. error={1}", SN, ex.ToString()));
            }
            return false;
        }


        /// <summary>
        /// Reads the frequency into the passed template and requires login; in disk mode it records
        /// ReadFailed and throws. Template and ReadSuccess are stored only after the client
        /// returns, and ReadSuccess is recorded even when the returned bool is false.
        /// </summary>
        internal bool ReadFrequency(Template template)
        {
            CheckSCSICommand();
            ValidateReadOperation();
            if (DeviceMode == DeviceMode.DiskMode)
            {
                OperationStatus = OperationStatus.ReadFailed;
                throw new DeviceServiceException(MessageCodes.DiskModeNotSupportSetting, "read data failure:disk mode not support setting.");
            }
            try
            {
                bool res = _client.ReadFrequency(template);
                Template = template;
                OperationStatus = OperationStatus.ReadSuccess;
                return res;
            }
            catch (APIException ex)
            {
                OperationStatus = OperationStatus.ReadFailed;
                throw new DeviceServiceException(ex.ErrorCode, ex.Message, ex);
            }
        }

        /// <summary>
        /// Writes the template and returns true whenever the client call does not throw. Afterwards
        /// it caches the returned password and the template, marks WriteSuccess, and refreshes user
        /// info. Disk mode records WriteFailed and throws.
        /// </summary>
        internal bool WriteFrequency(Template template, string signatureCode = "")
        {
            CheckSCSICommand();
            ValidateReadOperation();
            if (DeviceMode == DeviceMode.DiskMode)
            {
                OperationStatus = OperationStatus.WriteFailed;
                throw new DeviceServiceException(MessageCodes.DiskModeNotSupportSetting, "write data failure:disk mode not support setting.");
            }
            try
            {
                string password = string.Empty;
                LogHelper.LogInfo(string.Format("[WriteFrequency] device {0}-{1} write frequency  begin", SN, Guid));
                _client.WriteFrequency(template, ref password);
                LogHelper.LogInfo(string.Format("[WriteFrequency] device {0}-{1} write frequency  end", SN, Guid));
                UpdatePassword = password;
                Template = template;
                OperationStatus = OperationStatus.WriteSuccess;
                RefreshUserInfo();
                return true;
            }
            catch (APIException ex)
            {
                OperationStatus = OperationStatus.WriteFailed;
                throw new DeviceServiceException(ex.ErrorCode, ex.Message, ex);
            }
        }

        /// <summary>
        /// Only a true result from the client stores the password, marks WriteSuccess and refreshes
        /// user info; a false result leaves OperationStatus as it was. Template is not assigned
        /// here.
        /// </summary>
        internal bool WriteXtplFrequency(XTPLTemplate template, string signatureCode = "")
        {
            CheckSCSICommand();
            ValidateReadOperation();
            if (DeviceMode == DeviceMode.DiskMode)
            {
                OperationStatus = OperationStatus.WriteFailed;
                throw new DeviceServiceException(MessageCodes.DiskModeNotSupportSetting, "write data failure:disk mode not support setting.");
            }
            try
            {
                string password = string.Empty;
                LogHelper.LogInfo(string.Format("[WriteFrequency] device {0}-{1} write frequency  begin", SN, Guid));
                bool result = _client.WriteFrequency(template, ref password);
                if (result)
                {
                    LogHelper.LogInfo(string.Format("[WriteFrequency] device {0}-{1} write frequency  end", SN, Guid));
                    UpdatePassword = password;
                    OperationStatus = OperationStatus.WriteSuccess;
                    RefreshUserInfo();
                }
                return result;
            }
            catch (APIException ex)
            {
                OperationStatus = OperationStatus.WriteFailed;
                throw new DeviceServiceException(ex.ErrorCode, ex.Message, ex);
            }
        }

        /// <summary>
        /// DiskMode already throws in ValidateSettingMode, so the ternary sends only in SettingMode
        /// and returns true for any other mode value.
        /// </summary>
        internal bool SetDateTime(DateTime dateTime)
        {
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                return (DeviceMode == DeviceMode.SettingMode) ? _client.SetDateTime(dateTime) : true;
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "synchronizer system time failure.", ex);
            }
        }

        /// <summary>
        /// Writes the string through A12API by serial number with Stream encoding and a 1024
        /// argument. On success it issues the save-setting command, whose result does not change
        /// the return value. Modes other than SettingMode return false.
        /// </summary>
        internal bool SetWlanStaInfo(string wlan)
        {
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                switch (DeviceMode)
                {
                    case DeviceMode.SettingMode:
                        bool result = A12API.WriteDeviceDetail(SN, CommandCodes.PC_OPERATOR_CODE_SET_WLAN_INFO, wlan, SdkEncodingType.Stream, 1024);
                        if (result)
                        {
                            A12API.WriteDeviceDetail(SN, CommandCodes.PC_OPERATOR_CODE_SAVE_SETTING_DATA);
                        }
                        return result;
                }
                return false;
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "SetWLANSTAInfo failure.", ex);
            }
        }

        /// <summary>
        /// Same sequence as SetWlanStaInfo, using the VPN command code.
        /// </summary>
        internal bool SetVpnInfo(string cert)
        {
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                switch (DeviceMode)
                {
                    case DeviceMode.SettingMode:
                        bool result = A12API.WriteDeviceDetail(SN, CommandCodes.PC_OPERATOR_CODE_SET_VPN_INFO, cert, SdkEncodingType.Stream, 1024);
                        if (result)
                        {
                            A12API.WriteDeviceDetail(SN, CommandCodes.PC_OPERATOR_CODE_SAVE_SETTING_DATA);
                        }
                        return result;
                }
                return false;
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "SetWLANSTAInfo failure.", ex);
            }
        }

        /// <summary>
        /// Throws in disk mode; an APIException from the client is not wrapped here.
        /// </summary>
        internal string GetConfigVersion()
        {
            ValidateSettingMode();
            return _client.GetConfigVersion();
        }

        /// <summary>
        /// 安装应用到设备
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        internal int InstallApkFromFile(string path)
        {
            // Refuses to install a package when a conflicting one is already on the device.
            // Installing the package in the first case returns 103 if the device holds either
            // package named in the second case, or 105 if it holds the one in the third.
            // Installing a second-case package over the first-case one returns 104, and the
            // third-case package returns 106. Otherwise it transfers and installs, returning 0 on
            // success or -1 on failure.
            string appPackageName = GetApkPackageName(path);
            if (!string.IsNullOrWhiteSpace(appPackageName))
            {
                switch (appPackageName.ToLower())
                {
                    case "com.selrarix.mpu":
                        IList<ApkInfo> aList = GetApkList();
                        if (aList != null && aList.Count > 0)
                        {
                            // Names are compared in lower case, and blank names in the device list
                            // are skipped. 103 takes precedence over 105 when both packages are
                            // present.
                            ApkInfo hByDetail = aList.FirstOrDefault(hc => !string.IsNullOrWhiteSpace(hc.PackageName) && (hc.PackageName.ToLower().Equals("com.calviria.ocean") || hc.PackageName.ToLower().Equals("com.hytalkpro.ocean")));
                            if (hByDetail != null)
                            {
                                return 103;
                            }
                            ApkInfo zByDetail = aList.FirstOrDefault(hc => !string.IsNullOrWhiteSpace(hc.PackageName) && hc.PackageName.ToLower().Equals("com.sc580.policerecorder"));
                            if (zByDetail != null)
                            {
                                return 105;
                            }
                        }
                        break;
                    case "com.calviria.ocean":
                    case "com.hytalkpro.ocean":
                        IList<ApkInfo> bList = GetApkList();
                        if (bList != null && bList.Count > 0)
                        {
                            ApkInfo mpuByDetail = bList.FirstOrDefault(hc => !string.IsNullOrWhiteSpace(hc.PackageName) && hc.PackageName.ToLower().Equals("com.selrarix.mpu"));
                            if (mpuByDetail != null)
                            {
                                return 104;
                            }
                        }
                        break;
                    case "com.sc580.policerecorder":
                        IList<ApkInfo> dList = GetApkList();
                        if (dList != null && dList.Count > 0)
                        {
                            ApkInfo mpuByDetail = dList.FirstOrDefault(hc => !string.IsNullOrWhiteSpace(hc.PackageName) && hc.PackageName.ToLower().Equals("com.selrarix.mpu"));
                            if (mpuByDetail != null)
                            {
                                return 106;
                            }
                        }
                        break;
                }
            }
            // Flag 1 with execute type 1 transfers the file and then installs it under its package
            // name.
            if (!AppOperationHelper(path, 1, 1, ""))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Uses flag 2 with execute type 0, so the file is transferred but no Excute call is made.
        /// </summary>
        internal bool ExecuteFile(string path)
        {
            return AppOperationHelper(path, 2, 0, "");
        }

        /// <summary>
        /// Flag 3 with execute type 0: transfer only.
        /// </summary>
        internal bool SendFile(string path)
        {
            return AppOperationHelper(path, 3, 0, "");
        }

        /// <summary>
        /// Flag 4 with execute type 0: transfer only.
        /// </summary>
        internal bool WriteCommonData(string path)
        {
            return AppOperationHelper(path, 4, 0, "");
        }

        /// <summary>
        /// Flag 0 with execute type 0: transfer only.
        /// </summary>
        internal bool SendFileRaw(string path)
        {
            return AppOperationHelper(path, 0, 0, "");
        }

        /// <summary>
        /// Caller-chosen flag with execute type 0. A non-empty destinationName becomes the file
        /// name announced to the device.
        /// </summary>
        internal bool SendFileWithFlag(string path, int flag, string destinationName = "")
        {
            return AppOperationHelper(path, flag, 0, destinationName);
        }

        /// <summary>
        /// Sends with flag 11 and execute type 2, so the file is executed under its device-side
        /// name after transfer.
        /// </summary>
        internal bool SendLogFile(string path, string destinationName = "")
        {
            if (!string.IsNullOrWhiteSpace(destinationName) && IsSC580Device())
            {
                // For IsSC580Device, every ".xml" in the name gets a local-time stamp inserted
                // before it; for example, "log.xml" becomes "log_yyyyMMddHHmmss.xml" filled with
                // the current digits.
                destinationName = destinationName.Replace(".xml", DateTime.Now.ToString("_yyyyMMddHHmmss") + ".xml");
            }
            return AppOperationHelper(path, 11, 2, destinationName);
        }

        /// <summary>
        /// Execute type 3 calls Excute with the source file name after transfer, even when
        /// destinationName renamed the announced file. SendFileWithFlagFour does the same with type
        /// 4.
        /// </summary>
        internal bool SendFileWithFlagThree(string path, int flag, string destinationName = "")
        {
            return AppOperationHelper(path, flag, 3, destinationName);
        }

        internal bool SendFileWithFlagFour(string path, int flag, string destinationName = "")
        {
            return AppOperationHelper(path, flag, 4, destinationName);
        }

        internal bool SendFileWithFlagTwelve(string path)
        {
            return AppOperationHelper(path, 12, 0, "");
        }

        /// <summary>
        /// 读取本机上传程序列表，即应用列表
        /// </summary>
        /// <returns></returns>
        internal IList<ApkInfo> GetApkList()
        {
            // Passes straight through to the client, with no mode or login checks.
            return _client.GetApkList();
        }

        internal bool UninstallApk(ApkInfo apk)
        {
            return _client.UnInstallApk(apk);
        }

        /// <summary>
        /// Announces a transfer: the name on the device, the byte length and the packet count.
        /// packageCount is the ceiling of length divided by packageLength; for example, 10000 bytes
        /// at 4081 per packet gives 2 full packets plus a 1838-byte remainder, so 3. The FileInfo
        /// length is cast to int.
        /// </summary>
        private bool SendFirmwareInfo(string firmwareName, int flag, string destinationName = "", int packageLength = 0)
        {
            LogHelper.LogInfo(string.Format("begin send file {0} to device {1}, flag={2}", firmwareName, SN, flag));

            string file = string.Empty;
            if (string.IsNullOrEmpty(destinationName))
            {
                file = Path.GetFileName(firmwareName);
            }
            else
            {
                file = destinationName;
            }

            FileInfo info = new FileInfo(firmwareName);
            int length = (int)info.Length;
            int packageCount = length / packageLength + (length % packageLength > 0 ? 1 : 0);

            bool result = _client.SendFileInfo(file, length, packageCount, flag);

            LogHelper.LogInfo(string.Format("end send file to device {0},result:{1}", SN, result));

            return result;
        }

        /// <summary>
        /// Streams the file in packets numbered from 1: full packets are sent with the buffer
        /// length, and the last with the bytes actually read. For 10000 bytes and 4081-byte
        /// packets, packets 1 and 2 send 4081 each (8162 in total). Then 1838 remain, fewer than
        /// 4081, so packet 3 sends 1838 and the loop ends. Exceptions propagate after the stream is
        /// closed.
        /// </summary>
        private bool SendFilePackages(string filePath, int maxPackageLength)
        {
            FileInfo file = null;
            FileStream stream = null;
            try
            {
                file = new FileInfo(filePath);
                byte[] data = new byte[maxPackageLength];
                stream = file.OpenRead();
                int size = Convert.ToInt32(file.Length);
                int length = 0;
                int readLength = 0;
                int packageNum = 0;
                while (true)
                {
                    packageNum++;
                    if (size - length < data.Length)
                    {
                        readLength = stream.Read(data, 0, (size - length));
                        _client.SendPackageData(packageNum, (short)readLength, data);
                        break;
                    }
                    else
                    {
                        readLength = stream.Read(data, 0, data.Length);
                        length += readLength;
                        _client.SendPackageData(packageNum, (short)data.Length, data);
                        // Pauses 1 ms between full packets.
                        Thread.Sleep(1);
                    }
                }
                return true;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Central transfer routine. It returns false for a missing file, then sends the info
        /// header and the packets using the model's packet size. By executeType it then installs
        /// (1), runs under a name (2), or runs by file name (3 and 4); other types only transfer.
        /// On overall success, flag 16 also triggers ReWriteFrequencyForVM750B9PT.
        /// </summary>
        private bool AppOperationHelper(string path, int flag, int executeType = 0, string destinationName = "")
        {
            if (!File.Exists(path))
            {
                return false;
            }

            bool res = true;
            if (IsVM690HKPFDevice())
            {
                // The && stops the packet stream when the header is refused.
                res &= SendFirmwareInfo(path, flag, destinationName, LenFlashHkpf) && SendFilePackages(path, LenFlashHkpf);
            }
            else
            {
                res &= SendFirmwareInfo(path, flag, destinationName, PacketMaxDataSize) && SendFilePackages(path, PacketMaxDataSize);
            }
            if (res)
            {
                switch (executeType)
                {
                    // Install needs the package name from the file; without one the method returns
                    // false even though the file was already sent.
                    case 1:
                        string packageName = GetApkPackageName(path);
                        if (string.IsNullOrEmpty(packageName))
                        {
                            return false;
                        }
                        LogHelper.LogInfo(string.Format("[ExcuteFileOperate] device {0}-{1} install apk:{2} begin", SN, Guid, path));
                        res = _client.Excute(Path.GetFileName(path), (byte)executeType, packageName);
                        LogHelper.LogInfo(string.Format("[ExcuteFileOperate] device {0}-{1} install apk:{2} end, result={3}", SN, Guid, path, res));
                        break;
                    // A given destinationName is used for both name arguments, matching the name
                    // announced in SendFirmwareInfo.
                    case 2:
                        if (string.IsNullOrWhiteSpace(destinationName))
                        {
                            res = _client.Excute(Path.GetFileName(path), (byte)executeType, Path.GetFileName(path));
                        }
                        else
                        {
                            res = _client.Excute(destinationName, (byte)executeType, destinationName);
                        }
                        break;
                    case 3:
                    case 4:
                        res = _client.Excute(Path.GetFileName(path), (byte)executeType, Path.GetFileName(path));
                        break;
                    default:
                        break;
                }
            }

            if (res)
            {
                ReWriteFrequencyForVM750B9PT(flag);
            }

            return res;
        }

        /// <summary>
        /// Writes an empty Template through the client only for flag 16 and discards the returned
        /// password. An exception from the client propagates to AppOperationHelper's caller.
        /// </summary>
        private void ReWriteFrequencyForVM750B9PT(int flag)
        {
            if (flag != 16)
            {
                return;
            }
            string password = "";
            _client.WriteFrequency(new Template(), ref password);
        }


        #endregion
        #region method for specail demond

        /// <summary>
        /// Parses the package with AndroidPackage first, and falls back to running the tool at
        /// AAPT_Path when no name comes out.
        /// </summary>
        private string GetApkPackageName(string apkPath)
        {
            AndroidPackage aPackage = new AndroidPackage(apkPath);
            AndroidPackage.AndroidPackageInfo apkInfo = aPackage.GetPackageInfo();
            if (apkInfo != null && apkInfo.PackageName != null)
            {
                return apkInfo.PackageName;
            }

            return GetApkPackageNameByCMD(apkPath);
        }

        /// <summary>
        /// Cached once per process and built from the application base directory on first use.
        /// </summary>
        private static string m_AAPT_Path = string.Empty;
        private static string AAPT_Path
        {
            get
            {
                if (string.IsNullOrWhiteSpace(m_AAPT_Path))
                {
                    m_AAPT_Path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aapt.exe");
                }
                return m_AAPT_Path;
            }
        }
        /// <summary>
        /// Runs "dump badging" and takes the name from the first line that contains package:name='
        /// once spaces are removed. Example: the line "package: name='com.example.app'
        /// versionCode='1'" splits on spaces, and the token "name='com.example.app'" yields
        /// com.example.app. A null tool result or no matching line gives an empty string.
        /// </summary>
        private string GetApkPackageNameByCMD(string apkPath)
        {
            string[] result = ExcuteAppHelper.RunCmd(AAPT_Path, new string[] { "dump", "badging", apkPath });
            if (result == null)
            {
                return string.Empty;
            }

            foreach (string line in result)
            {
                if (line.Replace(" ", "").Contains("package:name='"))
                {
                    string[] temp = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string str in temp)
                    {
                        if (str.StartsWith("name="))
                        {
                            return str.Replace("name=", "").Trim(new char[] { '\'' });
                        }
                    }
                    // Only the first package line is examined; if it has no name= token, the
                    // search stops and returns an empty string.
                    break;
                }
            }

            return string.Empty;
        }

        #endregion
        #region helper method
        private bool CheckSCSICommand()
        {
            return true;
        }

        /// <summary>
        /// Throws InvalidOperationException unless a login has succeeded; any CheckStatus value
        /// other than None and CheckedFailed passes.
        /// </summary>
        private void ValidateReadOperation()
        {
            if (CheckStatus == CheckStatus.CheckedFailed)
            {
                throw new InvalidOperationException(string.Format("Device:{0} login failed", SN));
            }
            if (CheckStatus == CheckStatus.None)
            {
                throw new InvalidOperationException(string.Format("Device:{0} not login", SN));
            }
        }

        /// <summary>
        /// Sends the switch-to-disk-mode command once per Idle period and starts a background wait
        /// for the drive label. Requires login and a non-disk mode. The ValidateSettingMode throw
        /// is a DeviceServiceException, so it passes the APIException catch without resetting the
        /// status.
        /// </summary>
        private bool SetDeviceMode(string strSignatureCode)
        {
            CheckSCSICommand();
            ValidateReadOperation();
            try
            {
                ValidateSettingMode();
                bool result = true;
                lock (_syncObj)
                {
                    // When the status is not Idle, nothing is sent and result stays true, so the
                    // caller proceeds and another background wait starts.
                    if (this.ModeChangeStatus == ModeChangeStatus.Idle)
                    {
                        this.ModeChangeStatus = ModeChangeStatus.SettingMode2DiskMode;
                        LogHelper.LogInfo(string.Format("[SetMSDC()] send switch disk mode to device:{0}", SN));
                        int strCodeLen = strSignatureCode.Length;
                        // A six-character signature code selects SetMSDCEx for hosts accepted by
                        // IsSupportSetMSDCEx; a false answer or an unsupported host falls back to
                        // plain SetMSDC. Any other length uses SetMSDC directly.
                        if (strCodeLen == 6)
                        {
                            bool switchedEx = false;
                            if (IsSupportSetMSDCEx())
                            {
                                result = _client.SetMSDCEx(strSignatureCode);
                                LogHelper.LogInfo(string.Format("[SetMSDCEx()] send switch disk mode to device:{0} return {1}", SN, result));
                                switchedEx = result;
                            }
                            if (!switchedEx)
                            {
                                result = _client.SetMSDC();
                                LogHelper.LogInfo(string.Format("[SetMSDC()] send switch disk mode to device:{0} return {1}", SN, result));
                            }
                        }
                        else
                        {
                            result = _client.SetMSDC();
                            LogHelper.LogInfo(string.Format("[SetMSDC()] send switch disk mode to device:{0} return {1}", SN, result));
                        }
                    }
                }
                // The background task waits up to about Timeout seconds for a volume label, then
                // marks Finish whether or not the drive appeared; a refused command marks Finish
                // at once.
                if (result)
                {
                    Task.Factory.StartNew(() =>
                    {
                        WaitUtilDiskDriveAppear();
                        this.ModeChangeStatus = ModeChangeStatus.Finish;
                    });
                }
                else
                {
                    this.ModeChangeStatus = ModeChangeStatus.Finish;
                }
                return result;
            }
            catch (APIException ex)
            {
                // An APIException from either switch call resets the status to Idle, so a later
                // call can send again.
                this.ModeChangeStatus = ModeChangeStatus.Idle;
                LogHelper.LogErrorWithException(string.Format("[SetMSDC()] send switch disk mode to device:{0} error, ", SN), ex);
                throw new DeviceServiceException(MessageCodes.SetMSDCFailed, "set MSDC failure.", ex);
            }
        }

        /// <summary>
        /// Accepts IsGC550Device models with a non-blank host version whose seventh dot-separated
        /// segment starts with "05"; for example, a seventh segment of "0512" qualifies.
        /// </summary>
        private bool IsSupportSetMSDCEx()
        {
            if (IsGC550Device() == false)
            {
                return false;
            }

            if(string.IsNullOrWhiteSpace(HostVersion))
            {
                return false;
            }
            string[] strings = HostVersion.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            string pocNumber = strings.Length > 6 ? strings[6] : string.Empty;
            if (pocNumber.StartsWith("05"))
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Fire-and-forget task that checks DiskVolume once a second for retryInSeconds seconds. A
        /// non-blank DiskVolume ends it without touching the completion source. Otherwise it faults
        /// the current source with TimeoutException and clears the field. Example: 100 gives up to
        /// 100 checks, the first one after one second.
        /// </summary>
        private void RestartMonitor(int retryInSeconds)
        {
            Task.Run(async () =>
            {
                int retry = retryInSeconds;

                while (retry-- > 0)
                {
                    await Task.Delay(1000);

                    if (!string.IsNullOrWhiteSpace(DiskVolume))
                    {
                        return;
                    }
                }
                if (GetDiskDriveTask() != null)
                {
                    TimeoutException timeOut = new TimeoutException(string.Format("Device:{0} get disk drive timeout after {1} seconds.", SN, retryInSeconds));
                    GetDiskDriveTask().TrySetException(timeOut);
                    // Clearing the field makes later GetDiskDriveTask calls return null until a
                    // new wait starts.
                    _signatureTaskSource = null;
                }
            });
        }

        /// <summary>
        /// Guard used by setting-channel calls; only DiskMode throws, so any other DeviceMode value
        /// passes.
        /// </summary>
        private void ValidateSettingMode()
        {
            if (DeviceMode == DeviceMode.DiskMode)
            {
                throw new DeviceServiceException(MessageCodes.DiskModeNotSupportSetting, "Setting data failure:disk mode not support setting.");
            }
        }

        /// <summary>
        /// Each model check below passes VirtualModelNumber to ModelNumberHelper, or ModelNumber
        /// when the virtual number is blank, so the mapping done in Initialize decides which model
        /// a device counts as.
        /// </summary>
        private bool IsVM780HHSDevice()
        {
            return ModelNumberHelper.IsVM780HHSDevice(string.IsNullOrWhiteSpace(VirtualModelNumber) ? ModelNumber : VirtualModelNumber);
        }

        private bool IsVM690Device()
        {
            return ModelNumberHelper.IsVM690Device(string.IsNullOrWhiteSpace(VirtualModelNumber) ? ModelNumber : VirtualModelNumber);
        }

        private bool IsVM690HKPFDevice()
        {
            return ModelNumberHelper.IsVM690HKPFDevice(string.IsNullOrWhiteSpace(VirtualModelNumber) ? ModelNumber : VirtualModelNumber);
        }

        private bool IsVM750Device()
        {
            return ModelNumberHelper.IsVM750Device(string.IsNullOrWhiteSpace(VirtualModelNumber) ? ModelNumber : VirtualModelNumber);
        }

        private bool IsVM750DDevice()
        {
            return ModelNumberHelper.IsVM750DDevice(string.IsNullOrWhiteSpace(VirtualModelNumber) ? ModelNumber : VirtualModelNumber);
        }
        
        private bool IsSC580DDevice()
        {
            return ModelNumberHelper.IsVM580DDevice(string.IsNullOrWhiteSpace(VirtualModelNumber) ? ModelNumber : VirtualModelNumber);
        }
        
        private bool IsGC550Device()
        {
            return ModelNumberHelper.IsGC550Device(string.IsNullOrWhiteSpace(VirtualModelNumber) ? ModelNumber : VirtualModelNumber);
        }
        
        private bool IsSC580Device()
        {
            return ModelNumberHelper.IsSC580Device(string.IsNullOrWhiteSpace(VirtualModelNumber) ? ModelNumber : VirtualModelNumber);
        }

        private bool IsSC780Device()
        {
            return ModelNumberHelper.IsSC780Device(string.IsNullOrWhiteSpace(VirtualModelNumber) ? ModelNumber : VirtualModelNumber);
        }

        private bool IsSC880Device()
        {
            return ModelNumberHelper.IsSC880Device(string.IsNullOrWhiteSpace(VirtualModelNumber) ? ModelNumber : VirtualModelNumber);
        }
        /// <summary>
        /// Returns the client's answer; an APIException keeps its code.
        /// </summary>
        internal bool SendFirmwareInstallNotice(int notice)
        {
            CheckSCSICommand();
            ValidateSettingMode();
            try
            {
                if (_client.SendFirmwareCanInstallNotice(notice))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (APIException ex)
            {
                throw new DeviceServiceException(ex.ErrorCode, "send Firmware can install notice failure.", ex);
            }
        }
        /// <summary>
        /// Applies only to IsGC550Device or IsVM690Device models, with no login check. Disk mode
        /// uses NewScsiApi for both and turns exceptions into false; setting mode wraps an
        /// APIException in DeviceServiceException.
        /// </summary>
        internal bool PowerOff()
        {
            CheckSCSICommand();
            if ((IsGC550Device() || IsVM690Device()) == false)
            {
                return false;
            }
            SCSICommandResponse response;
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    response = null;
                    try
                    {
                        response = NewScsiApi.SendPowerOffCommand(DiskVolumePhysicalPath);
                        LogHelper.LogInfo(string.Format("send power off  to device {0} on disk mode. status code: {1}", SN, response == null ? -1 : response.status));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogErrorWithException(string.Format("send power off  to device {0} on disk mode failed", SN), ex);
                    }
                    return (response != null) && (response.status != 0);
                case DeviceMode.SettingMode:
                    bool result;
                    try
                    {
                        bool r = _client.PowerOff();
                        LogHelper.LogInfo(string.Format("send power off command to device {0} in setting mode. result:{1}", SN, r));

                        result = r;
                    }
                    catch (APIException ex)
                    {
                        LogHelper.LogError("send power off command to device {0} failed");

                        throw new DeviceServiceException(ex.ErrorCode, "send power off command failure.", ex);
                    }
                    return result;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Returns false in disk mode and on APIException; other exceptions propagate, and there is
        /// no login check.
        /// </summary>
        internal bool SetSettingMode(int strSettingMode)
        {
            if (DeviceMode == DeviceMode.DiskMode)
            {
                LogHelper.LogInfo(string.Format("[{0}] device:{1} In disk mode, not support this function", System.Reflection.MethodBase.GetCurrentMethod().Name, SN));
                return false;
            }
            try
            {
                return _client.SetSettingMode(strSettingMode);

            }
            catch (APIException ex)
            {
                LogHelper.LogError(string.Format("[{0}] device:{1} set setting mode error:{2}", System.Reflection.MethodBase.GetCurrentMethod().Name, SN, ex.ToString()));

            }
            return false;
        }

        /// <summary>
        /// Returns -1 in disk mode and on APIException, the same value it uses for failure; other
        /// exceptions propagate.
        /// </summary>
        internal int GetSettingMode()
        {
            if (DeviceMode == DeviceMode.DiskMode)
            {
                LogHelper.LogInfo(string.Format("[{0}] device:{1} In disk mode, not support this function", System.Reflection.MethodBase.GetCurrentMethod().Name, SN));
            
                return -1;
            }
            try
            {
                return _client.GetSettingMode();

            }
            catch (APIException ex)
            {
                LogHelper.LogError(string.Format("[{0}] device:{1} get setting mode error:{2}", System.Reflection.MethodBase.GetCurrentMethod().Name, SN, ex.ToString()));

            }
            return -1;
        }

        /// <summary>
        /// Same pattern as SetSettingMode, applied to the location mode.
        /// </summary>
        internal bool SetLocationMode(int locationMode)
        {
            if (DeviceMode == DeviceMode.DiskMode)
            {
                LogHelper.LogInfo(string.Format("[{0}] device:{1} In disk mode, not support set location mode", System.Reflection.MethodBase.GetCurrentMethod().Name, SN));

                return false;
            }
            try
            {
                return _client.SetLocationMode(locationMode);

            }
            catch (APIException ex)
            {
                LogHelper.LogError(string.Format("[{0}] device:{1} set setting mode error:{2}", System.Reflection.MethodBase.GetCurrentMethod().Name, SN, ex.ToString()));

            }
            return false;
        }
        /// <summary>
        /// Same pattern as GetSettingMode: -1 in disk mode or on APIException.
        /// </summary>
        internal int GetLocationMode()
        {
            if (DeviceMode == DeviceMode.DiskMode)
            {
                LogHelper.LogInfo(string.Format("[{0}] device:{1} In disk mode, not support get location mode", System.Reflection.MethodBase.GetCurrentMethod().Name, SN));

                return -1;
            }
            try
            {
                return _client.GetLocationMode();
            }
            catch (APIException ex)
            {
                LogHelper.LogError(string.Format("[{0}] device:{1} get location mode error:{2}", System.Reflection.MethodBase.GetCurrentMethod().Name, SN, ex.ToString()));

            }
            return -1;
        }

        /// <summary>
        /// Same pattern as SetSettingMode; the parameter named locationMode carries the amplifier
        /// value.
        /// </summary>
        internal bool SetVolumeAmplifier(int locationMode)
        {
            if (DeviceMode == DeviceMode.DiskMode)
            {
                LogHelper.LogInfo(string.Format("[{0}] device:{1} In disk mode, not support set location mode", System.Reflection.MethodBase.GetCurrentMethod().Name, SN));

                return false;
            }
            try
            {
                return _client.SetVolumeAmplifierValue(locationMode);

            }
            catch (APIException ex)
            {
                LogHelper.LogError(string.Format("[{0}] device:{1} set setting mode error:{2}", System.Reflection.MethodBase.GetCurrentMethod().Name, SN, ex.ToString()));

            }
            return false;
        }
        /// <summary>
        /// Same pattern as GetSettingMode, applied to the amplifier value.
        /// </summary>
        internal int GetVolumeAmplifierValue()
        {
            if (DeviceMode == DeviceMode.DiskMode)
            {
                LogHelper.LogInfo(string.Format("[{0}] device:{1} In disk mode, not support get location mode", System.Reflection.MethodBase.GetCurrentMethod().Name, SN));

                return -1;
            }
            try
            {
                return _client.GetVolumeAmplifierValue();
            }
            catch (APIException ex)
            {
                LogHelper.LogError(string.Format("[{0}] device:{1} get location mode error:{2}", System.Reflection.MethodBase.GetCurrentMethod().Name, SN,  ex.ToString()));
            }
            return -1;
        }

        /// <summary>
        /// Cuts the host version at the first underscore (when the underscore is not the first
        /// character), then requires the form V d.d.dd.ddd.dddd. The result is true only when the
        /// third group is 17 and the fifth is 0103. Example: "V1.2.17.345.0103_x" becomes
        /// "V1.2.17.345.0103" and matches.
        /// </summary>
        private bool IsBrazilVM750Device()
        {

            Regex reg = new Regex(@"^V([0-9]{1})\.([0-9]{1})\.([0-9]{2})\.([0-9]{3})\.([0-9]{4})$");

            Match result = reg.Match(HostVersion.IndexOf("_") > 0 ? HostVersion.Substring(0, HostVersion.IndexOf("_")) : HostVersion);
            if (result.Success && result.Groups[3].Value == "17" && (result.Groups[5].Value == "0103"))
            {
                return true;
            }
            return false;
        }

        private bool ConfigVersionNotNullAndGreatThanOrEqualWithVersion(string version)
        {
            return ConfigurationVersion != null && !(ConfigurationVersion.CompareTo(version) < 0);
        }
        /// <summary>
        /// Heartbeat start and stop proceed only when all three checks pass.
        /// </summary>
        private bool NeedSetRecordBitrate()
        {
            return IsVM750DDevice() && IsBrazilVM750Device()&& ConfigVersionNotNullAndGreatThanOrEqualWithVersion("V2.5.15.900");
        }

        /// <summary>
        /// Returns -2 when NeedSetRecordBitrate is false, and -10 for modes other than disk and
        /// setting. In disk and setting mode it returns 0 whatever the device answers, even after
        /// an API error; only the log records the outcome. A non-API exception in setting mode
        /// propagates.
        /// </summary>
        internal int SendHeartbeat(UInt64 seqNumber)
        {
            CheckSCSICommand();
            if (NeedSetRecordBitrate()==false)
            {
                return -2;
            }
            SCSICommandResponse response;
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    response = null;
                    try
                    {
                        response = NewScsiApi.SendHeartbeatCommand(DiskVolumePhysicalPath, seqNumber);
                        LogHelper.LogDebug(string.Format("send heartbeat  to device {0} on disk mode. status code: {1}", SN, response == null ? -3 : response.status));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogErrorWithException(string.Format("send heartbeat  to device {0} on disk mode failed, ",SN), ex);
                    }
                    return 0;
                case DeviceMode.SettingMode:

                    try
                    {
                        bool result = _client.SendHeartbeatCommand(seqNumber);
                        LogHelper.LogDebug(string.Format("send heartbeat  to device {0} on setting mode. status code: {1}", SN, result));
                        return 0;
                    }
                    catch (APIException ex)
                    {
                        LogHelper.LogErrorWithException(string.Format("send heartbeat to device on setting mode {0} failed", SN), ex);
                        return 0;
                    }
                default:
                    return -10;
            }

        }

        /// <summary>
        /// Result codes: -2 when heartbeats do not apply, and -10 for other modes. In disk mode: -3
        /// for no response (including after an exception), -4 for a status other than 1, and 0
        /// otherwise. In setting mode: 0 for true, -5 for false, and -6 on APIException.
        /// </summary>
        internal int StopHeartbeat()
        {
            CheckSCSICommand();
            if (NeedSetRecordBitrate() == false)
            {
                return -2;
            }
            SCSICommandResponse response;
            switch (DeviceMode)
            {
                case DeviceMode.DiskMode:
                    response = null;
                    try
                    {
                        response = NewScsiApi.SendStopHeartbeatCommand(DiskVolumePhysicalPath);
                        LogHelper.LogInfo(string.Format("send stop heartbeat  to device {0} on disk mode. status code: {1}", SN, response == null ? -3 : response.status));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogErrorWithException(string.Format("send stop heartbeat to device {0} on disk mode failed", SN), ex);
                    }
                    if (response != null)
                    {
                        // Disk mode requires a status of exactly 1 here, unlike the other disk
                        // commands, which accept any non-zero status.
                        if (response.status != 1)
                        {
                            return -4;
                        }
                        return 0;
                    }
                    return -3;
                case DeviceMode.SettingMode:
                    try
                    {
                        bool result = _client.SendStopHeartbeat();
                        LogHelper.LogInfo(string.Format("send stop heartbeat to device {0} on setting mode. status code: {1}", SN, result));
                        return result ? 0 : -5;
                    }
                    catch (APIException ex)
                    {
                        LogHelper.LogErrorWithException(string.Format("send stop heartbeat to device on setting mode {0} failed,", SN), ex);
                        return -6;
                    }
                default:
                    return -10;
            }

        }
        #endregion
    }
}
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
