/*
 * Keeps a table of USB devices keyed by serial number, found in setting mode through the
 * configured SDK device lists or in disk mode as mounted volumes, and raises events on link
 * changes and communication errors. Start launches long-running loops that each block on a
 * ManualResetEvent. Watchdog loops set those events every 10 or 300 seconds unless a USB detect
 * callback already set them. Added and removed devices pass through bounded queues to consumer
 * loops that fire the link event. A reset loop restarts USB entries in error state, capped per
 * serial. Stop clears _isStarted, and each loop returns at its next check.
 */
using AppLogger;
using App.DeviceStorage;
using App.DiskMonitoring;
using App.PnpMonitoring;
using GALTANEX.DeviceService;
using GALTANEX.DeviceService.Events;
using GALTANEX.DeviceService.Extensions;
using GALTANEX.DeviceService.Extensions.DeviceDriver;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.PortControl;
using SynchronizedStrings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceMonitor
{
    internal class DeviceManager : IDisposable
    {
        /// <summary>
        /// Its handler is attached and detached only in StartPnpDeviceWatching and
        /// StopPnpDeviceWatching. Dispose sets the field to null.
        /// </summary>
        private PnpDeviceWatcher _pnpDeviceWatcher;
        private DiskDriveWatcher _diskDriveWatcher;
        /// <summary>
        /// Bounded to 50 in the constructor. Devices are queued here both when AddDevice succeeds
        /// and when RemoveDevice unlinks them, and ProcessDeviceLinkChangedCaches raises
        /// DeviceLinkChanged for each one. Add blocks the producing thread, such as a scan pass or
        /// a USB callback, while 50 notifications are pending.
        /// </summary>
        private readonly BlockingCollection<Device> _devicesRemoveCaches;
        /// <summary>
        /// Disk removal requests queued by RemoveDiskDrive, also bounded to 50. They are consumed
        /// by ProcessDiskLinkChangedCaches, which turns each into a RemoveDevice call, so the disk
        /// scan thread never removes devices directly.
        /// </summary>
        private readonly BlockingCollection<WMIDeviceLinkChangedEventArgs> _diskLinkChangedCaches;

        private int BusyScanTimeInterval = 2000;

        /// <summary>
        /// Pause in milliseconds after each setting-mode scan pass in RegularlyScanSettingDevice.
        /// InitScanTimeInterval always overwrites the 200 here, with the config value or 500,
        /// before any loop starts.
        /// </summary>
        private int FreeScanTimeInterval = 200;

        /// <summary>
        /// Pause in milliseconds after each disk scan pass in RegularlyScanDiskDevice. Nothing in
        /// this class changes it from 1000.
        /// </summary>
        private int NoDeviceFreeScanInterval = 1000;

        /// <summary>
        /// Pause in milliseconds between CDC polling rounds in RegularlyDetectCDCDevice.
        /// </summary>
        private int ScanInIdlingInterval = 1000;

        private int _newSDKDisk;

        //当连续两次以上上报设备通信超时后，设备hub重置
        private const int SCANERRORTIMEOUT = 2;

        /// <summary>
        /// Control code sent through DeviceIoControl by CycleHubPort, together with a
        /// USB_CYCLE_PORT_PARAMS buffer that names the hub port to restart.
        /// </summary>
        private const int IOCTL_USB_HUB_CYCLE_PORT = 0x220444;

        /// <summary>
        /// Combined with DIGCF_DEVICEINTERFACE in GetDevicePathByDeviceID so SetupDiGetClassDevs
        /// lists only present devices that expose the interface class being searched.
        /// </summary>
        private const uint DIGCF_PRESENT = 0x02;

        private const uint DIGCF_DEVICEINTERFACE = 0x10;

        /// <summary>
        /// Property code passed to CM_Get_DevNode_Registry_PropertyA to read a device node's
        /// location string. GetDevicePortNumber expects that string to begin with port_#.
        /// </summary>
        private const uint CM_DRP_LOCATION_INFORMATION = 0x0E;

        /// <summary>
        /// Set by Start and cleared by Stop. Every background loop started by Start tests it at the
        /// top of each round or for each dequeued item, and returns once it is false.
        /// </summary>
        private bool _isStarted = false;

        /// <summary>
        /// Volume labels that AddDiskDrive accepted. UpdateDeviceStatus compares the current disk
        /// list against a snapshot of this list to find new and lost volumes. RemoveDevice drops
        /// the device's DiskVolume from it, so a volume whose device was removed is offered to
        /// AddDiskDrive again on the next disk scan.
        /// </summary>
        private SynchronizedStringList _diskDeviceDic = new SynchronizedStringList();

        /// <summary>
        /// Count of consecutive communication failures per serial. AddDevice raises it on a
        /// CommunicationError and clears it on a successful add. AddCommErrorSumFromDic raises
        /// UsbLinkError and zeroes it when the count reaches SCANERRORTIMEOUT.
        /// </summary>
        private ConcurrentDictionary<string, int> _deviceCommErrorTimeOut = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// 由设备管理器提供的设备数据集合
        /// </summary>
        private DeviceCollection _devices = new DeviceCollection();

        /// <summary>
        /// Cache behind BasePath, filled on first use.
        /// </summary>
        internal static string _basePath;

        // locations of the devices that are never reset
        private List<string> _ignoreToResetDevices = new List<string>();

        /// <summary>
        /// Created and subscribed in InitHubDetect, and unsubscribed and stopped in
        /// ReleaseHubDetect. Its events drive the setting-mode and disk-mode state changes in
        /// _usbDeviceDetect_USBDeviceLinkedChanged.
        /// </summary>
        private GALTANEX.DeviceService.Extensions.UsbDeviceDetect _usbDeviceDetect;
        /// <summary>
        /// Created in InitHubDetect. Its hub link events can request an error-device reset through
        /// FireUsbDeviceStatusErrorReset.
        /// </summary>
        private GALTANEX.DeviceService.Extensions.HubDetect _usbHubDetect;
        /// <summary>
        /// CDC devices keyed by COM port name, such as COM7. CollectNewCDCDevice adds ports seen in
        /// WMI and drops ports that SerialPortCollection no longer lists.
        /// </summary>
        private ConcurrentDictionary<string, CalviriaDevice> _cdcDevices = new ConcurrentDictionary<string, CalviriaDevice>();

        /// <summary>
        /// Vendor id text compared with device paths in the form #VID_xxxx&amp;PID_0001# to
        /// recognise setting mode, and with WMI ids in the form USB\VID_xxxx to set IsAmbaUsb on
        /// CDC ports.
        /// </summary>
        private string _vid = "4255";

        // when the devices in error state should be reset, set the value to true
        public ManualResetEvent _isResetErrorDevicesEnable = new ManualResetEvent(false);

        //when can read all device of disk mode from device , set the value to true
        public ManualResetEvent _isScanDiskDevicesEnable = new ManualResetEvent(false);

        // when can read all device from device , set the value to true
        public ManualResetEvent _isScanSettingDevicesEnable = new ManualResetEvent(false);

        /// <summary>
        /// Raised by the USB device callback for each setting-mode path event.
        /// ForceScanSettingDevice clears it and skips its timed trigger for that round, because the
        /// callback sets the scan event itself.
        /// </summary>
        private bool _isForceScaningSettingDevice = false;

        /// <summary>
        /// Held by RegularlyScanSettingDevice for the whole of each RegularlyScanSettingDevices
        /// pass, including the wait for all AddDevice tasks started in that pass.
        /// </summary>
        private readonly object _scanDeviceInSettingModeLocker = new object();

        /// <summary>
        /// Raised by FireUsbDeviceStatusErrorReset. CycleDisableHub clears it and restarts its
        /// 300-second wait instead of setting the reset event, since the reset event has just been
        /// set.
        /// </summary>
        private bool _isUsbDeviceErrorStateDetecting = false;

        /// <summary>
        /// Raised by the USB device callback for each disk-mode path event. ForceScanDiskDevice
        /// clears it and skips its timed trigger for that round.
        /// </summary>
        private bool _isForceScaningDiskDevice = false;

        /// <summary>
        /// Reset history keyed by the serial part of a PnP device id. AppendToResetDeviceDic counts
        /// WMI restarts within ThresholdResetInterval minutes. IsOverResetTimes stops further
        /// resets at ThresholdResetTimes. ZeroResetDeviceDic drops entries once their time windows
        /// have passed.
        /// </summary>
        private ConcurrentDictionary<string, ResetTimes> _resetDeviceDic = new ConcurrentDictionary<string, ResetTimes>();

        /// <summary>
        /// Details from type 1 SDKs keyed by serial. While the table is empty, GetCurrentDeviceList
        /// stores the first listed device here. Once a device is tracked, it reports the stored
        /// entry for the first tracked serial instead of the live list.
        /// </summary>
        internal Dictionary<string, GALTANEX.DeviceSDK.Models.DeviceDetail> SdkDevices { get; set; }

        /// <summary>
        /// Passed to SetAdminPassword of the type 1 and type 2 SDKs on every GetCurrentDeviceList
        /// call.
        /// </summary>
        internal string SdkPassword { get; set; }

        /// <summary>
        /// Resolves lazily to a Devices folder beside the application folder, with a subfolder
        /// named after that folder. A base directory of C:\App\Svc\ gives
        /// C:\App\Svc\..\Devices\Svc, left unnormalised. A failure to create the folder is only
        /// logged, so GetCommonSettings checks again that the folder exists.
        /// </summary>
        internal static string BasePath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_basePath))
                {
                    _basePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "Devices", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Name);

                    if (!Directory.Exists(_basePath))
                    {
                        try
                        {
                            Directory.CreateDirectory(_basePath);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.LogErrorWithException("BasePath faild to create folder: " + _basePath, ex);
                        }
                    }
                }
                return _basePath;
            }
        }

        /// <summary>
        /// Number of recorded resets after which IsOverResetTimes skips a serial.
        /// ReadCommonSettings sets it to 0, or to 5 or more. At 0, FireUsbDeviceStatusErrorReset
        /// ignores USB-triggered reset requests.
        /// </summary>
        private int ThresholdResetTimes { get; set; }

        /// <summary>
        /// Window in minutes in which repeated resets of one serial are counted, and after which
        /// ZeroResetDeviceDic may forget them. ReadCommonSettings keeps it at 1 or more.
        /// </summary>
        private int ThresholdResetInterval { get; set; }

        /// <summary>
        /// Age in minutes after which ZeroResetDeviceDic drops a serial's history whatever its
        /// count, so a serial that hit the limit is tried again. ReadCommonSettings keeps it at no
        /// less than 5 and no less than ThresholdResetInterval.
        /// </summary>
        private int ReDetectionDisabledDeviceIntervalMinutes { get; set; }

        /// <summary>
        /// 读取设备复位配置
        /// </summary>
        private List<string> GetCommonSettings()
        {
            // Returns the trimmed lines of CommonSettings.conf under BasePath, skipping blank
            // lines and lines that start with #. When the file is missing, it copies
            // Configs\CommonSettings.conf from the application folder if that exists, but still
            // returns an empty list for this call. The copied settings therefore apply only on the
            // next read. IO errors are logged and give an empty list.
            List<string> result = new List<string>();
            string CommonSettingsFilePath = System.IO.Path.Combine(BasePath, "CommonSettings.conf");
            try
            {
                // BasePath may still be missing if creating it failed, and then there is nowhere
                // to read from or copy to.
                if (!System.IO.Directory.Exists(BasePath))
                {
                    return result;
                }
                if (!System.IO.File.Exists(CommonSettingsFilePath))
                {
                    var defaultFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs", "CommonSettings.conf");
                    if (System.IO.File.Exists(defaultFilePath))
                    {
                        System.IO.File.Copy(defaultFilePath, CommonSettingsFilePath);
                    }
                    return result;
                }
                var array = System.IO.File.ReadAllLines(CommonSettingsFilePath);
                if (array == null)
                {
                    return result;
                }
                foreach (var item in array)
                {
                    // The # test runs on the untrimmed line, so a comment marker preceded by
                    // spaces is kept as a setting line. Such a line matches no key below and is
                    // ignored.
                    if (string.IsNullOrWhiteSpace(item) || item.StartsWith("#"))
                        continue;
                    result.Add(item.Trim());
                }
                return result;
            }
            catch (System.Exception ex)
            {
                LogHelper.LogErrorWithException("[GetCommonSettings] faild read file:" + CommonSettingsFilePath, ex);
            }
            return result;
        }

        /// <summary>
        /// 读取共享配置
        /// </summary>
        private void ReadCommonSettings()
        {
            // Defaults of 5 resets, 5 minutes and 60 minutes are applied first on each call, then
            // overridden by matching key=value lines. Keys match case-insensitively, and values
            // are lowercased with spaces removed.
            LogHelper.LogInfo($"[ReadCommonSettings] start read CommonSettings config");
            ThresholdResetTimes = 5;
            ThresholdResetInterval = 5;
            ReDetectionDisabledDeviceIntervalMinutes = 60;
            var result = GetCommonSettings();
            foreach (var item in result)
            {
                if (item.ToLower().StartsWith("ignoreresetdevices="))
                {
                    // The value is split on & after spaces are removed. For example, "a & b" gives
                    // the entries a and b, and empty pieces are dropped. Entries are lowercased to
                    // match the lowercased location strings compared in IsInIgnoreDeviceList.
                    string str = item.Trim().ToLower().Replace("ignoreresetdevices=", "");
                    LogHelper.LogInfo($"[ReadCommonSettings] IgnoreResetDevices =" + str);
                    var array = str.Replace(" ", "").Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                    if (array == null)
                    {
                        continue;
                    }
                    foreach (var itr in array)
                    {
                        // Entries are appended without clearing earlier ones. The list grows on
                        // every call, which happens once per Start.
                        _ignoreToResetDevices.Add(itr.ToLower());
                    }
                }
                else if (item.ToLower().StartsWith("disableddeviceresettimes="))
                {
                    string str = item.Trim().ToLower().Replace("disableddeviceresettimes=", "").Replace(" ", "");
                    LogHelper.LogInfo($"[ReadCommonSettings] DisabledDeviceResetTimes =" + str);

                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        int temp = 0;
                        // A non-numeric value parses as 0 and so switches resetting off, just like
                        // an explicit 0. Any value from 1 to 4 is raised to 5. For example, 3
                        // becomes 5 and 8 stays 8.
                        int.TryParse(str, out temp);
                        if (temp <= 0)
                        {
                            ThresholdResetTimes = 0;
                        }
                        else
                        {
                            if (temp < 5)
                            {
                                temp = 5;
                            }
                            ThresholdResetTimes = temp;
                        }
                    }
                }
                else if (item.ToLower().StartsWith("disableddevicerecoverydurationminutes="))
                {
                    string str = item.Trim().ToLower().Replace("disableddevicerecoverydurationminutes=", "").Replace(" ", "");
                    LogHelper.LogInfo($"[ReadCommonSettings] DisabledDeviceRecoveryDurationMinutes =" + str);
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        int temp = 0;
                        // A non-numeric value or one below 1 becomes 1 minute, so the counting
                        // window is never zero.
                        int.TryParse(str, out temp);
                        if (temp < 1)
                        {
                            temp = 1;
                        }
                        ThresholdResetInterval = temp;
                    }
                }
                else if (item.ToLower().StartsWith("redetectiondisableddeviceintervalminutes="))
                {
                    string str = item.Trim().ToLower().Replace("redetectiondisableddeviceintervalminutes=", "").Replace(" ", "");
                    LogHelper.LogInfo($"[ReadCommonSettings] ReDetectionDisabledDeviceIntervalMinutes =" + str);
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        int temp = 0;
                        // A non-numeric value or one below 5 becomes 5 minutes.
                        int.TryParse(str, out temp);
                        if (temp < 5)
                        {
                            temp = 5;
                        }
                        ReDetectionDisabledDeviceIntervalMinutes = temp;
                    }
                }
            }
            // Keeps the re-detection age at least as long as the counting window, so
            // ZeroResetDeviceDic's middle band cannot be inverted. For example, a window of 30 and
            // a re-detection age of 10 gives 30 for both.
            if (ReDetectionDisabledDeviceIntervalMinutes < ThresholdResetInterval)
            {
                ReDetectionDisabledDeviceIntervalMinutes = ThresholdResetInterval;
            }
            LogHelper.LogInfo($"[ReadCommonSettings] read CommonSettings config finished. ");
        }

        /// <summary>
        /// Filled by InitSDK from the DefaultPassword config entry. It is used only by
        /// SwitchCDCDevicesToSettingMode to log into CDC devices.
        /// </summary>
        private string DefaultPassword { get; set; }

        #region raise event

        /// <summary>
        /// 提供设备插入或拔除的底层状态事件
        /// </summary>
        internal event EventHandler<UsbLinkChangedEventArgs> DeviceLinkChanged;

        /// <summary>
        /// 提供设备物理状态错误事件
        /// </summary>
        internal event EventHandler<UsbLinkedErrorEventArgs> UsbLinkError;

        /// <summary>
        /// 告诉IDS设备进入插入状态，可识别设备已进入上升沿
        /// </summary>
        internal event EventHandler<PreReportUsbLinkedEventArgs> UsbLinkedPreReport;

        #endregion raise event

        internal DeviceManager()
        {
            // Only builds containers, watchers and the two queues, each with a capacity of 50. No
            // thread, detector or SDK starts until Start is called.
            SdkDevices = new Dictionary<string, GALTANEX.DeviceSDK.Models.DeviceDetail>();
            _diskDriveWatcher = new DiskDriveWatcher();
            _pnpDeviceWatcher = new PnpDeviceWatcher();
            _devicesRemoveCaches = new BlockingCollection<Device>(50);
            _diskLinkChangedCaches = new BlockingCollection<WMIDeviceLinkChangedEventArgs>(50);
        }

        /// <summary>
        /// 初始化设备管理器
        /// </summary>
        /// <param name="sdkPassword">SDK管理密码</param>
        internal DeviceManager(string sdkPassword) : this()
        {
            // Stored for GetCurrentDeviceList, which passes it to the SDKs on every scan.
            SdkPassword = sdkPassword;
        }

        /// <summary>
        /// 根据设备的产品序列号获取设备对象
        /// </summary>
        /// <param name="sn"></param>
        /// <exception cref="ArgumentNullException"/>
        /// <returns></returns>
        internal Device GetDeviceBySN(string sn)
        {
            // Empty serials throw rather than return null. Callers such as RemoveDevice and
            // ProcessDiskLinkChangedCaches pass serials taken from devices or events.
            if (string.IsNullOrEmpty(sn))
            {
                throw new ArgumentNullException("sn");
            }

            return _devices.GetDevice(sn);
        }

        internal Device GetDeviceByVolumeLabel(string volumeLabel)
        {
            if (string.IsNullOrEmpty(volumeLabel))
            {
                throw new ArgumentNullException("volumeLabel");
            }
            // Matches either the current or the previous volume label, ignoring case under the
            // current culture, over a snapshot from GetDevices. The first match in the
            // collection's enumeration order wins.
            return GetDevices().FirstOrDefault(device => device != null
                                                        && (device.VolumeLabel.Equals(volumeLabel, StringComparison.CurrentCultureIgnoreCase)
                                                        || device.OldVolumeLabel.Equals(volumeLabel, StringComparison.CurrentCultureIgnoreCase)));
        }

        /// <summary>
        /// 移除设备
        /// </summary>
        /// <param name="sn"></param>
        /// <exception cref="ArgumentNullException"/>
        internal void RemoveDevice(string sn)
        {
            // An unknown serial is logged and ignored. A known one is unlinked, dropped from the
            // table and from the set of recorded volumes, and queued so
            // ProcessDeviceLinkChangedCaches raises DeviceLinkChanged with the device in its
            // unlinked state.
            if (string.IsNullOrEmpty(sn))
            {
                throw new ArgumentNullException("sn");
            }

            LogHelper.LogInfo(string.Format("[RemoveDevice]Remove device:{0}", sn));

            var device = GetDeviceBySN(sn);

            if (device == null)
            {
                return;
            }

            device.Unlink();
            _devices.RemoveDevice(sn);
            // Forgetting the volume lets the next disk scan treat it as new and run AddDiskDrive
            // for it again. This is how the mode-switch and port-change paths in AddDiskDrive
            // re-add a device from scratch.
            _diskDeviceDic.ThreadSafeRemove(device.DiskVolume);
            // Blocks while 50 notifications are pending.
            _devicesRemoveCaches.Add(device);

        }

        /// <summary>
        /// 检测到新可用设备插入集合中
        /// </summary>
        /// <param name="device"></param>
        /// <exception cref="ArgumentNullException"/>
        internal void AddDevice(Device device)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            
            // Setting-mode devices are initialised first, which may talk to the device. An
            // exception there skips every later step, so the device is neither reported nor added,
            // and the next setting scan sees its serial as new and tries again. Disk-mode devices
            // skip initialisation.
            LogHelper.LogInfo(string.Format("[AddDevice]Add device before Initialize :{0}-{1}-{2}", device.SN, device.Guid.ToString(), device.GetHashCode()));
            try
            {
                //连接上设备，重置相关信息
                if (device.DeviceMode == DeviceMode.SettingMode)
                {
                    device.Initialize();
                }

                // Clears the failure count, so SCANERRORTIMEOUT again needs failures in a row
                // after a success.
                RemoveCommErrorSumFromDic(device.SN);
                //发送设备状态改变信号

                FireDeviceCommSuccess(device);
                LogHelper.LogInfo(string.Format("[AddDevice]Add device after Initialize:{0}-{1}-{2}", device.SN, device.Guid.ToString(), device.GetHashCode()));
                _devices.AddDevice(device);
                _devicesRemoveCaches.Add(device);
            }
            catch (GALTANEX.DeviceService.Exceptions.DeviceServiceException ex)
            {
                LogHelper.LogError(string.Format("[AddDevice]add device error, device:{0}-{1}, ErrorCode:{3} Message:{2}", device.SN, device.Guid.ToString(), ex.ToString(), ex.ErrorCode));
                // Only CommunicationError counts towards SCANERRORTIMEOUT. Other service error
                // codes are only logged.
                if (ex.ErrorCode == MessageCodes.CommunicationError)
                {
                    AddCommErrorSumFromDic(device);
                }
            }
            catch (GALTANEX.DeviceService.Exceptions.DeviceCommException exc)
            {
                // Wakes RegularlyScanSettingDevice at once. The failed device is not in the table,
                // so that pass retries it as a new serial.
                _isScanSettingDevicesEnable.Set();
                LogHelper.LogError(string.Format("[AddDevice]Device Communicate error, device:{0}-{1}, read device sn by command is {2}", device.SN, device.Guid.ToString(), exc.SN));
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("[AddDevice]add device error, device:{0}-{1}, Message:{2}", device.SN, device.Guid.ToString(), ex));
            }

        }

        /// <summary>
        /// A null serial or one with no count is ignored.
        /// </summary>
        private void RemoveCommErrorSumFromDic(string deviceSN)
        {
            if (deviceSN == null)
            {
                return;
            }
            if (_deviceCommErrorTimeOut.ContainsKey(deviceSN))
            {
                _deviceCommErrorTimeOut.TryRemove(deviceSN, out _);
            }
        }

        /// <summary>
        /// Counts failures per serial. With SCANERRORTIMEOUT of 2, the first failure stores 1 and
        /// the second reaches 2, which raises UsbLinkError and sets the count to 0. A third failure
        /// then stores 1 again, so every second consecutive failure raises one event.
        /// </summary>
        private void AddCommErrorSumFromDic(Device device)
        {
            if (device == null || device.SN == null)
            {
                return;
            }
            if (_deviceCommErrorTimeOut.ContainsKey(device.SN))
            {
                _deviceCommErrorTimeOut[device.SN] += 1;
            }
            else
            {
                _deviceCommErrorTimeOut.TryAdd(device.SN, 1);
            }

            if (_deviceCommErrorTimeOut[device.SN] >= SCANERRORTIMEOUT)
            {
                FireDeviceCommError(device);
                _deviceCommErrorTimeOut[device.SN] = 0;
            }
        }

        /// <summary>
        /// 通知设备通信错误
        /// </summary>
        /// <param name="device"></param>
        private void FireDeviceCommError(Device device)
        {
            // The error event is raised synchronously on the thread running AddDevice, which is
            // one of the per-device tasks started by a setting scan.
            OnUsbLinkError(new UsbLinkedErrorEventArgs(device));
            LogHelper.LogInfo(string.Format("[FireDeviceCommError] Device:{0} port:{1}-{2} report communicate timeout to ids", device.SN, device.HubIndex, device.PortIndex));
        }

        private void FireDeviceCommSuccess(Device device)
        {
            // Raises UsbLinkedPreReport synchronously on the calling thread. AddDevice calls this
            // before the device is added to the table.
            LogHelper.LogDebug(string.Format("[FireDeviceCommSuccess] Device:{0} port:{1}-{2} report device linked state to ids **************", device.SN, device.HubIndex, device.PortIndex));
            OnUsbLinkPreReport(new PreReportUsbLinkedEventArgs(device));
            LogHelper.LogInfo(string.Format("[FireDeviceCommSuccess] Device:{0} port:{1}-{2} report device linked state to ids **************end", device.SN, device.HubIndex, device.PortIndex));
        }

        public void Start()
        {
            // A second Start without a Stop does nothing. After Stop, Start runs the whole
            // sequence again and starts a fresh set of loops.
            if (_isStarted)
            {
                return;
            }
            _isStarted = true;
            // Intervals and the CDC password are read from config before any loop starts. The
            // standard SDKs are loaded before scans call GetSDKByIdCode.
            InitScanTimeInterval();
            InitSDK();

            GALTANEX.DeviceSDK.StandardSDKManager.Instance.LoadSDK();

            // Both queue consumers start before anything can enqueue, so the bounded queues drain
            // from the first add.
            StartDeviceLinkChangedTask();
            StartDiskLinkChangedTask();
            // Reads CommonSettings and starts the USB and hub detectors. Detector events can
            // therefore set the scan events before the scan loops exist, and those sets are kept
            // by the ManualResetEvents.
            InitHubDetect();

            // Pauses one second between starting the detectors and starting the scan, watchdog and
            // reset loops.
            System.Threading.Thread.Sleep(1000);

            StartScanDiskDeviceTasks();
            StartScanSettingDeviceTasks();
            StartResetErrorDeviceTasks();
            // The CDC polling loop runs only when the UseCDC config entry parses as true.
            if (IsUseCDC())
            {
                StartReadDeviceTask();
            }
        }

        /// <summary>
        /// 检测主机USB据集线器的复合设备改变、，执行后续动作
        /// </summary>
        private void InitHubDetect()
        {
            // CommonSettings are read before the detectors start, so the reset thresholds and the
            // ignore list are set before the first USB event can request a reset.
            ReadCommonSettings();
            _usbDeviceDetect = new GALTANEX.DeviceService.Extensions.UsbDeviceDetect();
            _usbDeviceDetect.USBDeviceLinkedChanged += _usbDeviceDetect_USBDeviceLinkedChanged;
            _usbDeviceDetect.Start(true);

            _usbHubDetect = new GALTANEX.DeviceService.Extensions.HubDetect();
            _usbHubDetect.USBHubDeviceLinkedChanged += _usbHubDetect_USBHubDeviceLinkedChanged;
            _usbHubDetect.Start(true);
        }

        /// <summary>
        /// 释放USB集线器检测器
        /// </summary>
        private void ReleaseHubDetect()
        {
            // Handlers are detached before each detector is stopped, so later detector events no
            // longer reach this manager. Either detector may be null if Start never ran.
            if (_usbDeviceDetect != null)
            {
                _usbDeviceDetect.USBDeviceLinkedChanged -= _usbDeviceDetect_USBDeviceLinkedChanged;
                _usbDeviceDetect.Stop();
            }
            if (_usbHubDetect != null)
            {
                _usbHubDetect.USBHubDeviceLinkedChanged -= _usbHubDetect_USBHubDeviceLinkedChanged;
                _usbHubDetect.Stop();
            }
        }

        private void _usbDeviceDetect_USBDeviceLinkedChanged(object sender, GALTANEX.DeviceService.Extensions.UsbDeviceLinkChangedEventArgs e)
        {
            // Events with no serial, or whose serial contains 0123456789ABCDEF, return before any
            // state change and do not wake the scans.
            if (string.IsNullOrWhiteSpace(e.DeviceSN) || e.DeviceSN.ToUpper().Contains("0123456789ABCDEF"))
            {
                return;
            }

            // A path containing #VID_0000 requests an error-device reset. Handling then continues,
            // because such a path is classed as disk mode below.
            if (e.DevicePath.ToUpper().Contains("#VID_0000"))
            {
                FireUsbDeviceStatusErrorReset();
            }

            // Paths with the setting-mode vendor and PID_0001 are handled as setting mode, and
            // every other path as disk mode. In both branches a removal seen in the mode being
            // left only flips DeviceMode and waits. An arrival in the mode being entered marks
            // Finish. A Finish device is kept only when it reappears in the mode it already has.
            // Every other case removes the device, so a later scan re-adds it fresh.
            if (e.DevicePath.ToUpper().Contains($"#VID_{_vid}&PID_0001#".ToUpper()))
            {
                // 6 设置模式
                _isForceScaningSettingDevice = true;
                switch (e.LinkState)
                {
                    case 0:
                        // 移除设备处理
                        if (_devices.ContainsKey(e.DeviceSN))
                        {
                            // A missing state ends handling of this event inside the switch, but
                            // the scans are still woken at the end of the method.
                            var deviceState = _devices.GetDeviceStateBySN(e.DeviceSN);
                            if (deviceState == null)
                            {
                                break;
                            }
                            LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} ofline on settings mode, status:{1}", e.DeviceSN, deviceState.ModeChangeStatus));
                            switch (deviceState.ModeChangeStatus)
                            {
                                case ModeChangeStatus.Idle:
                                    // 把设备从列表中移除
                                    RemoveDevice(e.DeviceSN);
                                    LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} ofline on settings mode, status:{1} remove device", e.DeviceSN, deviceState.ModeChangeStatus));
                                    break;

                                case ModeChangeStatus.DiskMode2SettingMode:
                                    // 把设备从列表中移除
                                    RemoveDevice(e.DeviceSN);
                                    LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} ofline on settings mode, status:{1} remove device", e.DeviceSN, deviceState.ModeChangeStatus));
                                    break;

                                case ModeChangeStatus.SettingMode2DiskMode:

                                    // The device was switching from setting to disk mode, so
                                    // losing its setting-mode presence is expected. It stays in
                                    // the table marked DiskMode until the disk-mode arrival sets
                                    // Finish.
                                    _devices.SetDeviceModeBySN(e.DeviceSN, DeviceMode.DiskMode);
                                    //等待设备正常上线为磁盘设备
                                    LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} ofline on settings mode, status:{1}, set device to {2} waiting for device re-online on {2}", e.DeviceSN, deviceState.ModeChangeStatus, DeviceMode.DiskMode));
                                    break;

                                case ModeChangeStatus.Finish:
                                    // 把设备从列表中移除
                                    RemoveDevice(e.DeviceSN);
                                    LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} ofline on settings mode, status:{1} remove device", e.DeviceSN, deviceState.ModeChangeStatus));
                                    break;
                            }
                        }

                        break;
                    case 1:
                        // 重新启动设备或者插入设备相关处理
                        if (_devices.ContainsKey(e.DeviceSN))
                        {
                            // 设备插入处理
                            var deviceState = _devices.GetDeviceStateBySN(e.DeviceSN);
                            if (deviceState == null)
                            {
                                break;
                            }

                            LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} online on settings mode, status:{1}", e.DeviceSN, deviceState.ModeChangeStatus));
                            switch (deviceState.ModeChangeStatus)
                            {
                                case ModeChangeStatus.Idle:
                                    // 把设备从列表中移除
                                    RemoveDevice(e.DeviceSN);
                                    LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} online on settings mode, status:{1}, remove old device", e.DeviceSN, deviceState.ModeChangeStatus));
                                    break;

                                case ModeChangeStatus.DiskMode2SettingMode:

                                    // The switch into setting mode has completed. The device
                                    // stays, and RegularlyScanSettingDevices leaves it alone
                                    // because it only removes Idle devices.
                                    _devices.SetModeChangeStatusBySN(e.DeviceSN, ModeChangeStatus.Finish);
                                    LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} re-online on settings mode, status:{1}, set mode change state to {2}", e.DeviceSN, deviceState.ModeChangeStatus, ModeChangeStatus.Finish));
                                    break;

                                case ModeChangeStatus.SettingMode2DiskMode:
                                    // 把设备从列表中移除
                                    RemoveDevice(e.DeviceSN);
                                    LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} online on settings mode, status:{1}, remove  old device", e.DeviceSN, deviceState.ModeChangeStatus));
                                    break;

                                case ModeChangeStatus.Finish:
                                    {
                                        // After Finish, a setting-mode arrival for a device still
                                        // marked DiskMode is treated as a new connection and the
                                        // old entry is removed. A device already marked
                                        // SettingMode is left unchanged.
                                        if (deviceState.DeviceMode == DeviceMode.DiskMode)
                                        {
                                            // 把设备从列表中移除
                                            RemoveDevice(e.DeviceSN);
                                            LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} online on disk mode status:{1}, remove device", e.DeviceSN, deviceState.ModeChangeStatus));
                                        }
                                    }
                                    break;
                            }
                        }

                        break;
                }
            }
            else
            {
                // 5 磁盘模式
                _isForceScaningDiskDevice = true;
                switch (e.LinkState)
                {
                    case 0:
                        {// 移除设备处理
                            // Untracked serials fall through with no state change. The scans woken
                            // below pick them up as new devices.
                            if (_devices.ContainsKey(e.DeviceSN))
                            {
                                var deviceState = _devices.GetDeviceStateBySN(e.DeviceSN);
                                if (deviceState != null)
                                {
                                    LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} ofline on disk mode status:{1}", e.DeviceSN, deviceState.ModeChangeStatus));
                                    switch (deviceState.ModeChangeStatus)
                                    {
                                        case ModeChangeStatus.Idle:
                                            {
                                                // 把设备从列表中移除
                                                RemoveDevice(e.DeviceSN);
                                                LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} ofline on disk mode status:{1}, remove device", e.DeviceSN, deviceState.ModeChangeStatus));
                                            }
                                            break;

                                        case ModeChangeStatus.DiskMode2SettingMode:
                                            {
                                                // The device was switching from disk to setting
                                                // mode, so losing the disk is expected. It stays in
                                                // the table marked SettingMode until the
                                                // setting-mode arrival sets Finish.
                                                _devices.SetDeviceModeBySN(e.DeviceSN, DeviceMode.SettingMode);
                                                //等待设备正常上线为设置设备
                                                LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} ofline on disk mode status:{1}, set device to {2} and waitting for device re-online on {2}", e.DeviceSN, deviceState.ModeChangeStatus, DeviceMode.SettingMode));
                                            }
                                            break;

                                        case ModeChangeStatus.SettingMode2DiskMode:
                                            {
                                                // 把设备从列表中移除
                                                RemoveDevice(e.DeviceSN);
                                                LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} ofline on disk mode status:{1}, remove device", e.DeviceSN, deviceState.ModeChangeStatus));
                                            }
                                            break;

                                        case ModeChangeStatus.Finish:
                                            {
                                                // 把设备从列表中移除
                                                RemoveDevice(e.DeviceSN);
                                                LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} ofline on disk mode status:{1}, remove device", e.DeviceSN, deviceState.ModeChangeStatus));
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                        break;

                    case 1:
                        {
                            // 重新启动设备或者插入设备相关处理
                            if (_devices.ContainsKey(e.DeviceSN))
                            {
                                // 设备插入处理
                                var deviceState1 = _devices.GetDeviceStateBySN(e.DeviceSN);
                                if (deviceState1 != null)
                                {
                                    LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} online on disk mode statue:{0}", e.DeviceSN, deviceState1.ModeChangeStatus));
                                    switch (deviceState1.ModeChangeStatus)
                                    {
                                        case ModeChangeStatus.Idle:
                                            {
                                                // 把设备从列表中移除
                                                RemoveDevice(e.DeviceSN);
                                                LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} online on disk mode status:{1}, remove device", e.DeviceSN, deviceState1.ModeChangeStatus));
                                            }
                                            break;

                                        case ModeChangeStatus.DiskMode2SettingMode:
                                            {
                                                // 物理移除设备
                                                RemoveDevice(e.DeviceSN);
                                                LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} online on disk mode status:{1}, remove device", e.DeviceSN, deviceState1.ModeChangeStatus));
                                            }
                                            break;

                                        case ModeChangeStatus.SettingMode2DiskMode:
                                            {
                                                // The switch into disk mode has completed.
                                                // AddDiskDrive keeps a device in this state when its
                                                // volume appears.
                                                _devices.SetModeChangeStatusBySN(e.DeviceSN, ModeChangeStatus.Finish);
                                                LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} re-online on disk mode, status:{1}, set mode change state to {2}", e.DeviceSN, deviceState1.ModeChangeStatus, ModeChangeStatus.Finish));
                                            }
                                            break;

                                        case ModeChangeStatus.Finish:
                                            {
                                                // A disk-mode arrival for a Finish device still
                                                // marked SettingMode removes the old entry. A device
                                                // already marked DiskMode is kept.
                                                if (deviceState1.DeviceMode == DeviceMode.SettingMode)
                                                {
                                                    RemoveDevice(e.DeviceSN);
                                                    LogHelper.LogInfo(string.Format("[USBDeviceLinkedChanged] Device:{0} online on disk mode status:{1}, remove device", e.DeviceSN, deviceState1.ModeChangeStatus));
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                        break;
                }

                // Only disk-mode events pause 200 ms on the detector's thread before the scans are
                // woken.
                System.Threading.Thread.Sleep(200);
            }

            // 通知检测线程立刻启动
            _isScanSettingDevicesEnable.Set();_isScanDiskDevicesEnable.Set();
        }

        private void _usbHubDetect_USBHubDeviceLinkedChanged(object sender, GALTANEX.DeviceService.Extensions.UsbHubDeviceLinkChangedEventArgs e)
        {
            // Hub removals always request an error-device reset. A hub arrival requests one only
            // when its path contains #VID_0000. Other arrivals and unknown link states do nothing.
            if (e == null)
            {
                return;
            }

            switch (e.LinkState)
            {
                case 0:

                    HandleScanResultRemove();
                    break;
                case 1:
                    HandleScanResultInsert(e.DevicePath);
                    break;
            }
        }

        private void HandleScanResultRemove()
        {
            FireUsbDeviceStatusErrorReset();
        }

        private void HandleScanResultInsert(string devicePath)
        {
            if (devicePath.ToUpper().Contains("#VID_0000"))
            {
                FireUsbDeviceStatusErrorReset();
            }
        }

        private void FireUsbDeviceStatusErrorReset()
        {
            // With ThresholdResetTimes at 0, USB-triggered requests are dropped. CycleDisableHub
            // still sets the reset event every 300 seconds.
            if (ThresholdResetTimes == 0)
            {
                LogHelper.LogDebug(string.Format("[FireUsbDeviceStatusErrorReset] reset times is zero, not execute reset device. "));
                return;
            }
            // Setting the flag makes CycleDisableHub restart its 300-second wait instead of
            // setting the event a second time. Setting the event wakes RegularlyEnableHubDevices
            // now.
            _isUsbDeviceErrorStateDetecting = true;
            _isResetErrorDevicesEnable.Set();
        }

        private void InitSDK()
        {
            // The DefaultPassword config value is decoded with Base64Helper. A missing key gives
            // an empty string to decode.
            DefaultPassword = GALTANEX.DeviceService.Extensions.Base64Helper.Decrypt(GetConfigValue("DefaultPassword"));
        }

        /// <summary>
        /// 开启循环扫描线程来对设备进行识别处理
        /// </summary>
        private void StartReadDeviceTask()
        {
            Task.Factory.StartNew(RegularlyDetectCDCDevice, TaskCreationOptions.LongRunning);
        }

        private void CollectNewCDCDevice()
        {
            // Adds a CDC device for every USB COM port not yet tracked, and calls GetDeviceInfo
            // once when it is created. RemoveColsed then prunes SerialPortCollection. Any tracked
            // port missing from that collection is dropped, and is recreated on the next round if
            // WMI still lists it.
            List<string> lastCDCDeviceVolumes = GetAllCDCDeviceVolumnes();
            List<string> existedDevice = GetExistedCDCDeviceVolumes(_vid);

            var devicesNotInFile = lastCDCDeviceVolumes.Except(_cdcDevices.Keys);
            foreach (var deviceDiskVolume in devicesNotInFile)
            {
                var calviriaDeviceCDC = new GALTANEX.DeviceService.Model.CalviriaDeviceCDC { DeviceName = deviceDiskVolume, Name = deviceDiskVolume };

                // IsAmbaUsb is true when the port's WMI id carries USB\VID_ followed by _vid.
                calviriaDeviceCDC.IsAmbaUsb = existedDevice.Contains(deviceDiskVolume);
                calviriaDeviceCDC.GetDeviceInfo();
                _cdcDevices.TryAdd(deviceDiskVolume, calviriaDeviceCDC);
            }

            SerialPortCollection.Instance.RemoveColsed();

            var cdcDeviceRemove = _cdcDevices.Keys.Except(SerialPortCollection.Instance.SerialPorts.Keys);
            foreach (var i in cdcDeviceRemove)
            {
                _cdcDevices.TryRemove(i, out _);
                LogHelper.LogInfo(string.Format("cdc device {0} unlink", i));
            }
        }

        private void SwitchCDCDevicesToSettingMode()
        {
            foreach (var calviriaDevice in _cdcDevices.Values)
            {
                // Every round, each tracked device reporting Manufacturer.Calviria that accepts
                // DefaultPassword is asked to switch to setting mode. Others are left untouched.
                if (calviriaDevice.Manufacturer == Manufacturer.Calviria && calviriaDevice.AdminLogin(DefaultPassword))
                {
                    calviriaDevice.SwitchToSettingMode();
                }
            }
        }

        private List<string> GetAllCDCDeviceVolumnes()
        {
            List<string> list = new List<string>();
            try
            {
                // Matches PnP entities whose Name contains (COM and keeps those whose DeviceID
                // contains USB\VID_. Any WMI failure is logged and returns the ports gathered so
                // far.
                string sqlstr = "select * from Win32_PnPEntity where Name like '%(COM%' ";
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(sqlstr))
                {
                    var ManagementObjectCollection = searcher.Get();
                    foreach (ManagementObject managementObj in ManagementObjectCollection)
                    {
                        string name = managementObj.Properties["Name"].Value.ToString();
                        string deviceId = managementObj.Properties["DeviceID"].Value.ToString();

                        if (false == deviceId.Contains("USB\\VID_"))
                        {
                            continue;
                        }

                        // Keeps the text from (COM onward and trims the parentheses. For example,
                        // "USB Serial Device (COM7)" gives COM7, which becomes the key in
                        // _cdcDevices.
                        var temp = name.Substring(name.IndexOf("(COM")).Trim('(', ')');
                        list.Add(temp);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("{0} - {1}  error message:{2}", this.GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return list;
        }

        private List<string> GetExistedCDCDeviceVolumes(string vid)
        {
            List<string> list = new List<string>();
            try
            {
                // Same query as GetAllCDCDeviceVolumnes, but a DeviceID must contain USB\VID_
                // directly followed by the given vid.
                string sqlstr = "select * from Win32_PnPEntity where Name like '%(COM%' ";
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(sqlstr))
                {
                    var ManagementObjectCollection = searcher.Get();
                    foreach (ManagementObject managementObj in ManagementObjectCollection)
                    {
                        string name = managementObj.Properties["Name"].Value.ToString();
                        string deviceId = managementObj.Properties["DeviceID"].Value.ToString();

                        if (false == deviceId.Contains("USB\\VID_" + vid))
                        {
                            continue;
                        }

                        var temp = name.Substring(name.IndexOf("(COM")).Trim('(', ')');
                        list.Add(temp);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("{0} - {1}  error message:{2}", this.GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return list;
        }

        public void Stop()
        {
            // Only clears the flag and detaches the detectors. Loops blocked in WaitOne or on an
            // empty queue stay blocked until their event is set or an item arrives, and then
            // return at their next check.
            if (!_isStarted)
            {
                return;
            }
            _isStarted = false;
            ReleaseHubDetect();
        }

        public void Dispose()
        {
            // Stops if still running, closes all serial ports when UseCDC is true, and disposes
            // both queues.
            if (_isStarted)
            {
                Stop();
            }
            if (IsUseCDC())
            {
                SerialPortCollection.Instance.CloseAll();
            }
            _pnpDeviceWatcher = null;
            _diskDriveWatcher = null;
            _devicesRemoveCaches.Dispose();
            _diskLinkChangedCaches.Dispose();
        }

        #region USB Device

        /// <summary>
        /// 检查设备列表中可能满足条件的设备，对它们进行状态转移
        /// </summary>
        private void RegularlyScanSettingDevices()
        {
            // The SDK device list is read once at the start, so every decision in this pass uses
            // the same snapshot.
            var deviceDetails = GetCurrentDeviceList();
            if (_devices.Count > 0)
            {
                // Removes disk-mode devices that are not switching and have no mounted drive under
                // either their current or previous label. Devices in any ModeChangeStatus other
                // than Idle are kept for the USB callbacks to finish.
                var lostDiskDevices = GetDevices().Where(device => device != null
                                                                   && device.DeviceMode == DeviceMode.DiskMode
                                                                   && device.ModeChangeStatus == ModeChangeStatus.Idle
                                                                   && !DiskHelper.DiskDriveExists(device.VolumeLabel)
                                                                   && !DiskHelper.DiskDriveExists(device.OldVolumeLabel));
                if (lostDiskDevices != null && lostDiskDevices.Count() > 0)
                {
                    lostDiskDevices.ToList().ForEach(device =>
                    {
                        LogHelper.LogWarning(string.Format("[ScanDevices] device:{0} is in disk mode but not find dirver:{1} or {2}, remove device", device.SN, device.VolumeLabel, device.OldVolumeLabel));
                        RemoveDevice(device.SN);
                    });
                }
            }

            var detailSNs = deviceDetails.Select(detail => detail.SN).ToList();
            // Idle setting-mode devices whose serials the SDKs no longer list are removed. For
            // example, with SDK serials A, B and C and tracked Idle setting-mode devices B and D,
            // D is removed here and A and C are added below.
            var offlineSNs = GetDevices().Where(device => device != null
                                                          && device.DeviceMode == DeviceMode.SettingMode
                                                          && device.ModeChangeStatus == ModeChangeStatus.Idle)
                                         .Select(device => device.SN)
                                         .Except(detailSNs)
                                         .ToList();
            foreach (var sn in offlineSNs)
            {
                LogHelper.LogInfo(string.Format("[ScanDevices] device:{0} offline in setting mode", sn));
                RemoveDevice(sn);
            }

            // Serials listed by the SDKs but absent from the table are added, each on its own
            // long-running task. WaitAll keeps the pass, and so the lock in
            // RegularlyScanSettingDevice, held until every AddDevice has returned.
            var newSNs = detailSNs.Except(_devices.Keys).ToList();
            var newDetails = deviceDetails.Where(detail => newSNs.Contains(detail.SN)).ToList();
            var tasks = new List<Task>();
            foreach (var detail in newDetails)
            {
                tasks.Add(Task.Factory.StartNew(() => AddDevice(new Device(detail)), TaskCreationOptions.LongRunning));
            }
            LogHelper.LogDebug(string.Format("[ScanDevices] waitting for read device info from all device ,count = {0}", tasks.Count()));
            Task.WaitAll(tasks.ToArray());
            LogHelper.LogDebug(string.Format("[ScanDevices] waitting for read device info from all device end", tasks.Count()));
        }

        private void StartPnpDeviceWatching()
        {
            _pnpDeviceWatcher.AddDeviceLinkChanged(new DeviceLinkChangedHandler(PnpDeviceWatcher_OnInserted));
            _pnpDeviceWatcher.StartWatching();
        }

        private void StopPnpDeviceWatching()
        {
            _pnpDeviceWatcher.RemoveDeviceLinkChanged(new DeviceLinkChangedHandler(PnpDeviceWatcher_OnInserted));
            _pnpDeviceWatcher.StopWatching();
        }

        private void StartDiskLinkChangedTask()
        {
            Task.Factory.StartNew(ProcessDiskLinkChangedCaches, TaskCreationOptions.LongRunning);
        }

        private void StartDeviceLinkChangedTask()
        {
            Task.Factory.StartNew(ProcessDeviceLinkChangedCaches, TaskCreationOptions.LongRunning);
        }

        private void StartScanSettingDeviceTasks()
        {
            // The event is set before the loop starts, so the first setting scan runs as soon as
            // RegularlyScanSettingDevice reaches WaitOne. The 10-second watchdog starts alongside
            // it.
            _isScanSettingDevicesEnable.Set();
            StartForceScanSettingDeviceTask();
            StartRegularlyScanSettingDeviceTask();
        }

        /// <summary>
        /// 强制读取设备线程启动，强制执行一次读取一次
        /// </summary>
        private void StartForceScanSettingDeviceTask()
        {
            Task.Factory.StartNew(ForceScanSettingDevice, TaskCreationOptions.LongRunning);
        }

        private void StartRegularlyScanSettingDeviceTask()
        {
            Task.Factory.StartNew(new System.Action(RegularlyScanSettingDevice), TaskCreationOptions.LongRunning);
        }

        private void StartResetErrorDeviceTasks()
        {
            // The event is set before the loop starts, so the first reset pass runs at once.
            // CycleDisableHub then triggers it every 300 seconds when no USB event does.
            _isResetErrorDevicesEnable.Set();
            StartForceScanErrorHubs();
            StartEnableHubDevicesTask();
        }

        private void StartForceScanErrorHubs()
        {
            Task.Factory.StartNew(CycleDisableHub, TaskCreationOptions.LongRunning);
        }

        private void StartEnableHubDevicesTask()
        {
            Task.Factory.StartNew(RegularlyEnableHubDevices, TaskCreationOptions.LongRunning);
        }

        private void StartScanDiskDeviceTasks()
        {
            // The event is set before the loop starts, so the first disk scan runs at once.
            // ForceScanDiskDevice then triggers it every 10 seconds when no disk-mode USB event
            // does.
            _isScanDiskDevicesEnable.Set();
            StartForceScanDiskDeviceTask();
            StartRegularlyScanDiskDeviceTask();
        }

        private void StartForceScanDiskDeviceTask()
        {
            Task.Factory.StartNew(ForceScanDiskDevice, TaskCreationOptions.LongRunning);
        }

        private void StartRegularlyScanDiskDeviceTask()
        {
            Task.Factory.StartNew(RegularlyScanDiskDevice, TaskCreationOptions.LongRunning);
        }

        private void FireUsbLinkChanged(Device device)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");

            }
            // Raises DeviceLinkChanged synchronously on the task that
            // ProcessDeviceLinkChangedCaches started for this device. With no subscribers only
            // nothing happens, and a slow handler holds only that task.
            if (DeviceLinkChanged != null)
            {
                LogHelper.LogDebug(string.Format("[OnUsbLinkChanged] Device:{0}-{1} LinkedStatus:{2} *************", device.SN, device.Guid.ToString(), device.LinkedStatus.ToString()));
                DeviceLinkChanged(this, new UsbLinkChangedEventArgs(device));
                LogHelper.LogInfo(string.Format("[OnUsbLinkChanged] Device:{0}-{1} LinkedStatus:{2} *************end", device.SN, device.Guid.ToString(), device.LinkedStatus.ToString()));
            }
        }

        private void OnUsbLinkError(UsbLinkedErrorEventArgs arg)
        {
            // Raises UsbLinkError synchronously on the caller's thread, only when someone has
            // subscribed.
            if (arg == null)
            {
                throw new ArgumentNullException("e");
            }
            if (UsbLinkError != null)
            {
                UsbLinkError(this, arg);
            }
        }

        private void OnUsbLinkPreReport(PreReportUsbLinkedEventArgs arg)
        {
            // Raises UsbLinkedPreReport synchronously on the caller's thread, only when someone
            // has subscribed.
            if (arg == null)
            {
                throw new ArgumentNullException("e");
            }
            if (UsbLinkedPreReport != null)
            {
                UsbLinkedPreReport(this, arg);
            }
        }

        private Device GetDeviceByDiskDriveName(string diskDrive)
        {
            if (string.IsNullOrEmpty(diskDrive))
            {
                throw new ArgumentNullException("diskDrive");
            }
            return GetDevices().FirstOrDefault(device => device != null
                                                        && !string.IsNullOrEmpty(device.DiskDrive)
                                                        && device.DiskDrive.Equals(diskDrive,
                                                                                   StringComparison.
                                                                                       CurrentCultureIgnoreCase));
        }

        private Device GetDeviceByDiskVolume(string volume)
        {
            // Devices without a DiskVolume never match. Comparison ignores case under the current
            // culture, and the first match in snapshot order is returned.
            if (string.IsNullOrEmpty(volume))
            {
                throw new ArgumentNullException("volume");
            }
            return GetDevices().FirstOrDefault(device => device != null && !string.IsNullOrEmpty(device.DiskVolume)
                                                         && device.DiskVolume.Equals(volume,
                                                                                     StringComparison.
                                                                                         CurrentCultureIgnoreCase));
        }

        internal IList<Device> GetDevices()
        {
            // Returns a copy of the current values, so callers can filter it with LINQ while other
            // threads add or remove devices.
            return _devices.Values.ToList();
        }

        #endregion USB Device

        #region SDK Identifier

        private void PnpDeviceWatcher_OnInserted(object sender, WMIDeviceLinkChangedEventArgs e)
        {
            if (GlobalDeviceIdentifier.IsJALREVANDevice(e.Pid, e.Vid))
            {
                Interlocked.Exchange(ref _newSDKDisk, 1);
            }
        }

        #endregion SDK Identifier

        /// <summary>
        /// Merges the device lists of every enabled SDK from the config. Type 0 and unknown types
        /// use AmbaSDK, type 2 uses CalviriaSDK, and type 1 uses the standard SDK picked by IdCode. A
        /// null config gives an empty array.
        /// </summary>
        private GALTANEX.DeviceSDK.Models.DeviceDetail[] GetCurrentDeviceList()
        {
            // A missing SDK config gives an empty list. RegularlyScanSettingDevices then removes
            // every Idle setting-mode device as offline.
            var sdks = GALTANEX.DeviceSDK.Configs.SDKConfig.GetSDKConfig();
            if (sdks == null)
            {
                return new GALTANEX.DeviceSDK.Models.DeviceDetail[] { };
            }

            var devices = new List<GALTANEX.DeviceSDK.Models.DeviceDetail>();
            foreach (var sdk in sdks)
            {
                switch (sdk.Type)
                {
                    case 0:
                        if (sdk.Enabled)
                        {
                            var detailDevice = GALTANEX.DeviceSDK.AmbaSDK.GetCurDeviceList();
                            if (detailDevice != null && detailDevice.Length > 0)
                            {
                                devices.AddRange(detailDevice.ToList());
                            }
                        }
                        break;

                    case 1:
                        if (sdk.Enabled)
                        {
                            // A type 1 entry contributes at most one device. While the table is
                            // empty, the first listed device is reported and stored in SdkDevices.
                            // Once any device is tracked, only the stored detail for the first
                            // tracked serial is reported, and nothing is reported if that serial
                            // was never stored.
                            var sdkInstance = GALTANEX.DeviceSDK.StandardSDKManager.Instance.GetSDKByIdCode(sdk.IdCode);
                            // The admin password is set on the instance before it is asked for its
                            // list.
                            sdkInstance.SetAdminPassword(SdkPassword);
                            var detailDevice = sdkInstance.GetCurDeviceList();
                            if (detailDevice != null && detailDevice.Length > 0)
                            {
                                if (_devices.Count > 0)
                                {
                                    var linkedDevice = _devices.FirstOrDefault();
                                    if (!string.IsNullOrWhiteSpace(linkedDevice.Key) && SdkDevices.Count != 0 && SdkDevices.ContainsKey(linkedDevice.Key))
                                    {
                                        devices.Add(SdkDevices[linkedDevice.Key]);
                                    }
                                }
                                else
                                {
                                    var firstDevice = detailDevice.First();
                                    devices.Add(firstDevice);
                                    if (SdkDevices.ContainsKey(firstDevice.SN))
                                    {
                                        SdkDevices[firstDevice.SN] = firstDevice;
                                    }
                                    else
                                    {
                                        SdkDevices.Add(firstDevice.SN, firstDevice);
                                    }
                                }
                            }
                        }
                        break;

                    case 2:
                        if (sdk.Enabled)
                        {
                            var detailDevice = GALTANEX.DeviceSDK.CalviriaSDK.GetCurDeviceList();
                            GALTANEX.DeviceSDK.CalviriaSDK.SetAdminPassword(SdkPassword);
                            if (detailDevice != null && detailDevice.Length > 0)
                            {
                                devices.AddRange(detailDevice.ToList());
                            }
                        }
                        break;

                    default:
                        if (sdk.Enabled)
                        {
                            // Unknown SDK types fall back to AmbaSDK. The list is used without the
                            // null or empty check applied to type 0.
                            devices.AddRange(GALTANEX.DeviceSDK.AmbaSDK.GetCurDeviceList().ToList());
                        }
                        break;
                }
            }

            for (int i = 0; i < devices.Count; i++)
            {
                // Devices flagged IsNew are logged at info level and the rest at debug level,
                // numbered from 1 in list order.
                if (devices[i].IsNew)
                {
                    LogHelper.LogInfo(string.Format("[GetCurDeviceList] Device {0}:{1} Port:{2}-{3},IsNew:{4}",
                            (i + 1).ToString(), devices[i].SN, devices[i].HubIndex.ToString(), devices[i].PortIndex.ToString(), devices[i].IsNew.ToString()));
                }
                else
                {
                    LogHelper.LogDebug(string.Format("[GetCurDeviceList] Device {0}:{1} Port:{2}-{3},IsNew:{4}",
                            (i + 1).ToString(), devices[i].SN, devices[i].HubIndex.ToString(), devices[i].PortIndex.ToString(), devices[i].IsNew.ToString()));
                }
            }

            LogHelper.LogDebug(string.Format("[GetCurDeviceList] scan device total number:{0}", devices.Count.ToString()));
            return devices.ToArray();
        }

        private Device GetDeviceFromDiskDrive(string productId)
        {
            if (string.IsNullOrWhiteSpace(productId))
            {
                return null;
            }
            return GetDevices().FirstOrDefault(d => d.ProductId.Equals(productId));
        }
        
        private string GetWhoAmIFromFile(string DiskPath)
        {
            string whoRand = string.Empty;
            string WhoRandFile = Path.Combine(DiskPath, @"MISC\_whoami.txt");
            if (!File.Exists(WhoRandFile))
            {
                return whoRand;
            }
            try
            {
                using (StreamReader strBaseInfo = new StreamReader(WhoRandFile, System.Text.Encoding.Default))
                {
                    string sr;
                    if ((sr = strBaseInfo.ReadLine()) != null)
                    {
                        int st = sr.IndexOf(":");
                        int ed = sr.IndexOf(",");
                        whoRand = sr.Substring(st + 2, ed - st - 3);
                    }
                }
                return whoRand;
            }
            catch (Exception)
            {
                return whoRand;
            }
        }

        /// <summary>
        /// 根据磁盘状态更新设备状态
        /// 1：磁盘设备挂载后，将设备使用状态设置为可用状态
        /// 2：磁盘设备卸载后，将设备使用状态设置为不可用状态
        /// </summary>
        private void UpdateDeviceStatus()
        {
            // GetDiskDevicesEx maps each volume label to its physical path. A null or empty result
            // sends every recorded volume through ScanDiskClearOptions and ends the pass.
            var dics = GALTANEX.DeviceSDK.SDKS.USBDiskAPI.GetDiskDevicesEx();
            var volumes = dics?.Keys.ToList();

            if (dics == null || dics.Count == 0)
            {
                if (_diskDeviceDic.CountSynchronized() > 0)
                {

                    var disableDisk = _diskDeviceDic.SnapshotList();
                    disableDisk.ForEach(ScanDiskClearOptions);

                }
                //磁盘设备为空，将磁盘设备列表清空
                return;
            }
            // Compares the current volumes with the recorded ones. For example, recorded {A, B}
            // and current {B, C} makes C go to AddDiskDrive and A go to ScanDiskRemoveOptions,
            // while B is left alone.
            List<string> newVolumes = volumes.Except(_diskDeviceDic.SnapshotList()).ToList();
            if (newVolumes != null && newVolumes.Count() > 0)
            {
                //增加新的磁盘驱动
                newVolumes.ForEach(volume =>
                {
                    LogHelper.LogInfo(string.Format("[ScanDiskDevice] Disk Volume:{0}-{1} device online on disk mode", volume, dics[volume]));
                    if (AddDiskDrive(volume, dics[volume]))
                    {
                        // A volume is recorded only when AddDiskDrive returns true. A rejected
                        // volume stays unrecorded and is offered again on the next disk scan.
                        _diskDeviceDic.AddIfAbsent(volume);
                    }
                });
            }
            // The recorded list is snapshotted again after the additions above, so volumes
            // accepted in this pass are never seen as lost.
            List<string> lostVolumes = _diskDeviceDic.SnapshotList().Except(volumes).ToList();
            if (lostVolumes != null && lostVolumes.Count() > 0)
            {
                //移除指定的磁盘驱动
                lostVolumes.ForEach(ScanDiskRemoveOptions);
            }
        }

        private bool AddDiskDrive(string volumeLabel)
        {
            if (string.IsNullOrEmpty(volumeLabel))
            {
                LogHelper.LogInfo(string.Format("[AddDiskDrive]Add Disk Drive failed:volumLable is not null or empty."));
                return false;
            }
            var device = GetDeviceByVolumeLabel(volumeLabel);
            if (device == null)
            {
                try
                {
                    device = DeviceStore.LoadDevice(volumeLabel);
                    if (device == null)
                    {
                        if (volumeLabel.Length >= 7)
                        {
                            LogHelper.LogWarning(string.Format("[AddDiskDrive]Add Disk Volume{0} not found Device.", volumeLabel));
                        }
                        else
                        {
                            LogHelper.LogWarning(string.Format("[AddDiskDrive] Volume{0} is not a bwc Device.", volumeLabel));
                        }
                        return false;
                    }
                    if (string.IsNullOrWhiteSpace(device.SN))
                    {
                        LogHelper.LogInfo(string.Format("[AddDiskDrive]Add Disk Volume{0} failed, device serialnumber is empty.", volumeLabel));
                        return false;
                    }
                    var hubPort = GALTANEX.DeviceSDK.SDKS.USBDiskAPI.GetHubPortBySn(device.SN);
                    LogHelper.LogInfo(string.Format("[AddDiskDrive] get port info of the new disk device {2} hub={0} port={1}.", hubPort.Item1, hubPort.Item2, device.SN));
                    if (hubPort.Item1 > 0 && hubPort.Item2 > 0)
                    {
                        device.HubIndex = hubPort.Item1;
                        device.PortIndex = hubPort.Item2;
                    }
                    device.ResetGuid();
                    device.DiskVolume = volumeLabel;
                    device.DeviceMode = DeviceMode.DiskMode;
                    try
                    {
                        DeviceStore.SaveDevice(device);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[AddDiskDrive]Serialize Device {0} Error:{1}.", volumeLabel, ex.ToString()));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("[AddDiskDrive]DeSerialize Device {0} Error:{1}.", volumeLabel, ex.ToString()));
                    return false;
                }
                AddDevice(device);
            }
            else
            {
                if (device.ModeChangeStatus == ModeChangeStatus.Idle || device.ModeChangeStatus == ModeChangeStatus.DiskMode2SettingMode)
                {
                    LogHelper.LogInfo(string.Format("[AddDiskDrive] device {0}-{1} in disk mode. but current state is {2}, not in {3}, re-online device", device.SN, volumeLabel, device.ModeChangeStatus.ToString(), ModeChangeStatus.DiskMode2SettingMode.ToString()));
                    RemoveDevice(device.SN);
                    _isScanDiskDevicesEnable.Set();
                    return false;
                }
                var hubPort = GALTANEX.DeviceSDK.SDKS.USBDiskAPI.GetHubPortBySn(device.SN);
                LogHelper.LogInfo(string.Format("[AddDiskDrive] device {2} get hub={0} port={1} in disk mode.", hubPort.Item1, hubPort.Item2, device.SN));
                if (device.HubIndex != hubPort.Item1 || device.PortIndex != hubPort.Item2)
                {
                    LogHelper.LogInfo(string.Format("[AddDiskDrive] device {2} location changed hub={0} port={1} in disk mode.", hubPort.Item1, hubPort.Item2, device.SN));
                    if (hubPort.Item1 > 0 && hubPort.Item2 > 0)
                    {
                        if (device.GetDiskDriveTask() != null)
                        {
                            LogHelper.LogInfo(string.Format("[AddDiskDrive] device {0} location changed set port change exception.", device.SN));
                            device.GetDiskDriveTask().TrySetException(new Exception("device " + device.SN + " port changed"));
                        }
                        RemoveDevice(device.SN);
                        _isScanDiskDevicesEnable.Set();
                        return false;
                    }
                }
                device.DiskVolume = volumeLabel;
                device.DeviceMode = DeviceMode.DiskMode;
                if (device.GetDiskDriveTask() != null)
                {
                    device.GetDiskDriveTask().TrySetResult(volumeLabel);
                    try
                    {
                        DeviceStore.SaveDevice(device);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[AddDiskDrive]Serialize Device {0} Error:{1}.", volumeLabel, ex.ToString()));
                    }
                }
                LogHelper.LogInfo(string.Format("[AddDiskDrive]update device {0}-{1} disk drive success.Disk Volume:{2}", device.SN, device.Guid.ToString(), volumeLabel));
            }
            return true;
        }

        private bool AddDiskDrive(string volumeLabel, string physicalPath)
        {
            // Binds a mounted volume and its physical path to a device. An untracked label loads
            // the stored device record for that label and adds it in disk mode. A tracked device
            // is either sent back through removal for a fresh add, or updated in place. A return
            // of false leaves the volume unrecorded for the next scan.
            if (string.IsNullOrEmpty(volumeLabel))
            {
                LogHelper.LogInfo(string.Format("[AddDiskDrive]Add Disk Drive failed:volumLable is not null or empty."));
                return false;
            }
            var device = GetDeviceByVolumeLabel(volumeLabel);
            if (device == null)
            {
                try
                {
                    device = DeviceStore.LoadDevice(volumeLabel);
                    if (device == null)
                    {
                        // Labels shorter than 7 characters get a different warning. Both cases
                        // return false, so the volume is tried again on every disk scan while it
                        // stays mounted.
                        if (volumeLabel.Length >= 7)
                        {
                            LogHelper.LogWarning(string.Format("[AddDiskDrive]Add Disk Volume{0} not found Device.", volumeLabel));
                        }
                        else
                        {
                            LogHelper.LogWarning(string.Format("[AddDiskDrive] Volume{0} is not a bwc Device.", volumeLabel));
                        }
                        return false;
                    }
                    if (string.IsNullOrWhiteSpace(device.SN))
                    {
                        LogHelper.LogInfo(string.Format("[AddDiskDrive] Add Disk Volume{0} failed, device serialnumber is empty.", volumeLabel));
                        return false;
                    }
                    var hubPort = GALTANEX.DeviceSDK.SDKS.USBDiskAPI.GetHubPortBySn(device.SN);
                    LogHelper.LogInfo(string.Format("[AddDiskDrive] get port info of the new disk device {2} hub={0} port={1}.", hubPort.Item1, hubPort.Item2, device.SN));
                    // The stored hub and port are replaced only when both looked-up values are
                    // positive. A 0 from the lookup keeps the indices saved in the record.
                    if (hubPort.Item1 > 0 && hubPort.Item2 > 0)
                    {
                        device.HubIndex = hubPort.Item1;
                        device.PortIndex = hubPort.Item2;
                    }
                    // The device gets a fresh Guid and is marked DiskMode, and is saved before
                    // being added. A save failure is only logged and the add still goes ahead.
                    device.ResetGuid();
                    device.DiskVolume = volumeLabel;
                    device.DiskVolumePhysicalPath = physicalPath;
                    device.DeviceMode = DeviceMode.DiskMode;
                    try
                    {
                        DeviceStore.SaveDevice(device);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[AddDiskDrive]Serialize Device {0} Error:{1}.", volumeLabel, ex.ToString()));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("[AddDiskDrive]DeSerialize Device {0} Error:{1}.", volumeLabel, ex.ToString()));
                    return false;
                }
                // A load that threw rejects the volume, so it is tried again on a later scan.
                AddDevice(device);
            }
            else
            {
                // A tracked device that is Idle or switching into setting mode is stale for this
                // volume. It is removed and the disk scan woken, and because RemoveDevice also
                // forgets the volume, the next pass loads the device fresh from its stored record.
                if (device.ModeChangeStatus == ModeChangeStatus.Idle || device.ModeChangeStatus == ModeChangeStatus.DiskMode2SettingMode)
                {
                    LogHelper.LogInfo(string.Format("[AddDiskDrive] device {0}-{1} in disk mode. but current state is {2}, not in {3}, re-online device", device.SN, volumeLabel, device.ModeChangeStatus.ToString(), ModeChangeStatus.DiskMode2SettingMode.ToString()));
                    RemoveDevice(device.SN);
                    _isScanDiskDevicesEnable.Set();
                    return false;
                }
                var hubPort = GALTANEX.DeviceSDK.SDKS.USBDiskAPI.GetHubPortBySn(device.SN);
                LogHelper.LogInfo(string.Format("[AddDiskDrive] device {2} get hub={0} port={1} in disk mode.", hubPort.Item1, hubPort.Item2, device.SN));
                // Only a move to a positive hub and port counts as a location change. It fails any
                // pending disk-drive task with a port-changed exception, removes the device and
                // wakes the disk scan. A lookup returning 0 leaves the device bound to this
                // volume.
                if (device.HubIndex != hubPort.Item1 || device.PortIndex != hubPort.Item2)
                {
                    LogHelper.LogInfo(string.Format("[AddDiskDrive] device {2} location changed hub={0} port={1} in disk mode.", hubPort.Item1, hubPort.Item2, device.SN));
                    if (hubPort.Item1 > 0 && hubPort.Item2 > 0)
                    {
                        if (device.GetDiskDriveTask() != null)
                        {
                            LogHelper.LogInfo(string.Format("[AddDiskDrive] device {0} location changed set port change exception.", device.SN));
                            device.GetDiskDriveTask().TrySetException(new Exception("device " + device.SN + " port changed"));
                        }
                        RemoveDevice(device.SN);
                        _isScanDiskDevicesEnable.Set();
                        return false;
                    }
                }
                device.DiskVolume = volumeLabel;
                device.DiskVolumePhysicalPath = physicalPath;
                device.DeviceMode = DeviceMode.DiskMode;
                // A pending disk-drive task gets the volume label as its result. The record is
                // saved only in that case, while the label and path are always updated in memory.
                if (device.GetDiskDriveTask() != null)
                {
                    device.GetDiskDriveTask().TrySetResult(volumeLabel);
                    try
                    {
                        DeviceStore.SaveDevice(device);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("[AddDiskDrive]Serialize Device {0} Error:{1}.", volumeLabel, ex.ToString()));
                    }
                }
                LogHelper.LogInfo(string.Format("[AddDiskDrive]update device {0}-{1} disk drive success.Disk Volume:{2}-{3}", device.SN, device.Guid.ToString(), volumeLabel, physicalPath));
            }
            return true;
        }

        private void ScanDiskRemoveOptions(string volumeLabel)
        {
            // The volume is forgotten only when RemoveDiskDrive agrees. A device switching into
            // disk mode keeps its volume recorded, so the next scan finds it lost again and
            // retries.
            LogHelper.LogInfo($"[ScanDiskDevice] remove Disk Volume:{volumeLabel} ,device is ofline in diskmode");
            if (RemoveDiskDrive(volumeLabel))
            {
                _diskDeviceDic.ThreadSafeRemove(volumeLabel);
            }
        }

        private void ScanDiskClearOptions(string volumeLabel)
        {
            // Used when the disk list comes back empty. Same rule as ScanDiskRemoveOptions:
            // devices switching into disk mode keep their volume recorded.
            LogHelper.LogInfo(string.Format("[ScanDiskDevice]clear Disk Volume:{0}", volumeLabel));
            if (RemoveDiskDrive(volumeLabel))
            {
                _diskDeviceDic.ThreadSafeRemove(volumeLabel);
            }
        }

        /// <summary>
        /// 移除卷标号对应的磁盘设备
        /// </summary>
        /// <param name="volumeLabel"></param>
        /// <returns></returns>
        private bool RemoveDiskDrive(string volumeLabel)
        {
            // An unknown volume counts as removed, so the caller forgets it.
            var device = GetDeviceByDiskVolume(volumeLabel);
            if (device == null)
            {
                LogHelper.LogInfo(string.Format("[RemoveDiskDrive]Remove Disk Volume:{0} not found.", volumeLabel));
                return true;
            }
            //设备状态正在换模，不要移除
            if (device.ModeChangeStatus == ModeChangeStatus.SettingMode2DiskMode)
            {
                return false;
            }
            LogHelper.LogInfo(string.Format("[RemoveDiskDrive]Remove Disk Volume:{0}", volumeLabel));
            //将设备移除
            _diskLinkChangedCaches.Add(new WMIDeviceLinkChangedEventArgs { DeviceSN = device.SN, DriverName = device.DiskDrive, Action = DeviceChangedAction.Remove });
            return true;
        }

        /// <summary>
        /// 初始化扫描时间间隔
        /// </summary>
        private void InitScanTimeInterval()
        {
            // Missing values give 500 ms for the free interval and 2000 ms for the busy one. A
            // non-numeric value makes int.Parse throw out of Start.
            if (string.IsNullOrEmpty(GetConfigValue("FreeScanTimeInterval")))
            {
                FreeScanTimeInterval = 500;
            }
            else
            {
                FreeScanTimeInterval = int.Parse(GetConfigValue("FreeScanTimeInterval"));
            }

            if (string.IsNullOrEmpty(GetConfigValue("BusyScanTimeInterval")))
            {
                BusyScanTimeInterval = 2000;
            }
            else
            {
                BusyScanTimeInterval = int.Parse(GetConfigValue("BusyScanTimeInterval"));
            }
            LogHelper.LogInfo(String.Format("[InitScanTimeInterval]BusyScanTimeInterval:{0},FreeScanTimeInterval:{1}", BusyScanTimeInterval.ToString(), FreeScanTimeInterval.ToString()));
        }

        public bool IsUseCDC()
        {
            // Returns true only for a UseCDC value that Convert.ToBoolean reads as true, such as
            // True or true. A missing value gives false, and a malformed one is logged and gives
            // false.
            if (!string.IsNullOrWhiteSpace(GetConfigValue("UseCDC")))
            {
                try
                {
                    return Convert.ToBoolean(GetConfigValue("UseCDC"));
                }
                catch (Exception ex)
                {
                    LogHelper.LogErrorWithException("[GetCanShowFaceIdentifyUI] JALREVAN.DeviceService.dll.config Setting node UseCDC value is illegl format.",
                             ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Reads appSettings from the GALTANEX.DeviceService.dll config file. A missing file, a missing
        /// key or a malformed config all give an empty string.
        /// </summary>
        private string GetConfigValue(string key)
        {
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GALTANEX.DeviceService.dll");
            if (!File.Exists(filePath))
            {
                return string.Empty;
            }
            try
            {
                // OpenExeConfiguration with the DLL path reads the .config file beside that DLL.
                // The file is opened on every call, so edits are seen by later reads.
                var config = System.Configuration.ConfigurationManager.OpenExeConfiguration(filePath);
                if (!config.AppSettings.Settings.AllKeys.Contains(key))
                {
                    return string.Empty;
                }
                return config.AppSettings.Settings[key].Value;
            }
            catch (System.Configuration.ConfigurationErrorsException)
            {
                LogHelper.LogError("[GetConfigValue] LoadJALREVAN.DeviceService.dll.config failed.");
                return string.Empty;
            }
        }

        /// <summary>
        /// Walks WMI PnP entities whose Status is error. It skips non-USB ids and ignored
        /// locations, expires stale reset history, and skips serials that have reached
        /// ThresholdResetTimes. Each remaining entity is restarted by hub port cycling or by WMI
        /// Disable and Enable, depending on the mode. Returns true when at least one entity was
        /// acted on. A failure is logged and reports the entities handled so far.
        /// </summary>
        private bool EnableDisabledDevice(PortRecoveryMode services)
        {
            LogHelper.LogInfo(string.Format("[EnableHubDevices] begin enable hub device function:{0}", services.ToString()));
            int countError = 0;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"select * from Win32_PnPEntity where Status='error'"))
                {
                    var pnpEntities = searcher.Get();
                    if (pnpEntities == null)
                    {
                        return false;
                    }
                    foreach (ManagementObject pnpEntity in pnpEntities)
                    {
                        if (pnpEntity == null)
                        { continue; }
                        // The USB test runs before the ignore test, so location lookups are made
                        // only for USB ids.
                        string deviceId = pnpEntity["DeviceID"] as string;
                        //判断是否存在忽略的设备
                        if (!IsUsbDevice(deviceId) || IsInIgnoreDeviceList(deviceId))
                        {
                            continue;
                        }
                        // Must run before IsOverResetTimes, so a serial whose time window has
                        // passed is judged on cleared history.
                        ZeroResetDeviceDic(deviceId);
                        if (IsOverResetTimes(deviceId))
                        {
                            continue;
                        }

                        ++countError;

                        string status = pnpEntity["Status"] as string;
                        LogHelper.LogInfo(string.Format("[EnableHubDevices] device:{0}, current status:{1}", deviceId, status));

                        // Only the WMI restart records a reset in _resetDeviceDic. Port cycling
                        // does not count towards ThresholdResetTimes.
                        switch (services)
                        {
                            case PortRecoveryMode.ByRestartPort:

                                RestartPortByDeviceId(deviceId);
                                break;

                            default:

                                RestartDeviceByWMI(pnpEntity, deviceId);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("{0} - {1}  error message:{2}", this.GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return countError > 0;
        }

        private void RestartDeviceByWMI(ManagementObject pnpEntity, string deviceId)
        {
            // The reset is counted before the WMI calls, so it counts even when Disable or Enable
            // then fails.
            AppendToResetDeviceDic(deviceId);
            try
            {
                LogHelper.LogInfo(string.Format("[EnableHubDevices] start disable device:{0} ", deviceId));
                // Disables, waits one second, then enables the same entity. An exception from
                // either call is logged and ends the attempt for this entity.
                pnpEntity.InvokeMethod("Disable", null, null);

                Thread.Sleep(1000);
                LogHelper.LogInfo(string.Format("[EnableHubDevices] start enable device:{0} ", deviceId));
                pnpEntity.InvokeMethod("Enable", null, null);
                LogHelper.LogInfo(string.Format("[EnableHubDevices] finished enable device:{0} ", deviceId));
            }
            catch (Exception ex)
            {
                LogHelper.LogErrorWithException($"{this.GetType()} - {System.Reflection.MethodBase.GetCurrentMethod().Name}  error message:{ex.Message}", ex);
            }
        }

        private bool RestartPortByDeviceId(string deviceId)
        {
            // Resolves the parent's interface path and the port number from the device's location
            // string. An empty path or port 0 makes CycleHubPort return false without opening
            // anything.
            return CycleHubPort(GetDevicePathByDeviceID(deviceId), GetDevicePortNumber(deviceId));
        }

        private bool CycleHubPort(string DevicePath, int PortIndex)
        {
            LogHelper.LogInfo(string.Format("[CycleHubPort] start open device path:{0} portIndex:{1}", DevicePath, PortIndex));
            // Opens the path for write and sends IOCTL_USB_HUB_CYCLE_PORT with the port in
            // ConnectionIndex, using one buffer for input and output. Returns true only when the
            // call succeeds and StatusReturned is 0.
            if (string.IsNullOrWhiteSpace(DevicePath) || PortIndex <= 0)
            {
                return false;
            }

            IntPtr hHubDevice = GALTANEX.DeviceSDK.Extensions.Kernel32.CreateFile(DevicePath, GALTANEX.DeviceSDK.Extensions.NativeFileAccess.GenericWrite,
                                   GALTANEX.DeviceSDK.Extensions.NativeFileShare.ReadWrite, IntPtr.Zero, GALTANEX.DeviceSDK.Extensions.NativeFileMode.OpenExisting,
                                   GALTANEX.DeviceSDK.Extensions.NativeFileFlag.None, IntPtr.Zero);

            // CreateFile reports failure with INVALID_HANDLE_VALUE, which is -1. No buffer has
            // been allocated yet at this point, so returning here leaks nothing.
            if (hHubDevice == new IntPtr(-1))
            {
                LogHelper.LogWarning(string.Format("[CycleHubPort] open device path:{0} fail", DevicePath));
                return false;
            }
            IntPtr param = IntPtr.Zero;
            try
            {
                GALTANEX.DeviceSDK.Extensions.USB_CYCLE_PORT_PARAMS cycleParams = new GALTANEX.DeviceSDK.Extensions.USB_CYCLE_PORT_PARAMS();
                cycleParams.ConnectionIndex = (uint)PortIndex;
                int nBytes = Marshal.SizeOf(cycleParams);
                param = Marshal.AllocHGlobal(nBytes);
                Marshal.StructureToPtr(cycleParams, param, true);

                int lBytesReturned = 0;
                LogHelper.LogInfo(string.Format("[CycleHubPort] begin restart port {0} device path:{1}", PortIndex, DevicePath));

                if (GALTANEX.DeviceSDK.Extensions.USB.DeviceIoControl(hHubDevice, IOCTL_USB_HUB_CYCLE_PORT,
                    param, nBytes, param, nBytes, out lBytesReturned, IntPtr.Zero))
                {
                    GALTANEX.DeviceSDK.Extensions.USB_CYCLE_PORT_PARAMS newParam = (GALTANEX.DeviceSDK.Extensions.USB_CYCLE_PORT_PARAMS)Marshal.PtrToStructure(param, typeof(GALTANEX.DeviceSDK.Extensions.USB_CYCLE_PORT_PARAMS));
                    LogHelper.LogInfo(string.Format("[CycleHubPort] restart port {0} device path:{1} success", PortIndex, DevicePath));
                    return newParam.StatusReturned == 0;
                }
                else
                {
                    LogHelper.LogWarning(string.Format("[CycleHubPort] begin restart port {0} device path:{1} fail, Error Code={2}", PortIndex, DevicePath, GALTANEX.DeviceSDK.Extensions.Kernel32.GetLastError()));
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogErrorWithException(string.Format("[CycleHubPort] begin restart port {0} device path:{1} fail, message={2}", PortIndex, DevicePath, ex.Message), ex);
            }
            finally
            {
                // Runs on every path after a successful open, including the success return, so the
                // buffer and hub handle are always released.
                Marshal.FreeHGlobal(param);
                param = IntPtr.Zero;
                GALTANEX.DeviceSDK.Extensions.Kernel32.CloseHandle(hHubDevice);
                hHubDevice = IntPtr.Zero;
            }
            return false;
        }

        private void AppendToResetDeviceDic(string deviceId)
        {
            // A serial seen for the first time gets a new entry. A later reset increments the
            // entry only within ThresholdResetInterval minutes of its ResetStartTime, which is 300
            // seconds at the default of 5. A reset after that window leaves the count unchanged.
            string deviceSN = GetDevcieSerial(deviceId);
            if (string.IsNullOrWhiteSpace(deviceSN))
            {
                LogHelper.LogWarning(string.Format("[AppendToResetDeviceDic] device:{0} deviceSerial is empty", deviceId));
                return;
            }
            if (_resetDeviceDic.ContainsKey(deviceSN))
            {
                _resetDeviceDic.TryGetValue(deviceSN, out var resetTimes);
                int accrossTime = (int)Math.Abs((DateTime.Now - resetTimes.ResetStartTime).TotalSeconds);
                if (accrossTime <= ThresholdResetInterval * 60)
                {
                    resetTimes.Increase();
                }
            }
            else
            {
                _resetDeviceDic[deviceSN] = new ResetTimes();
            }
            LogHelper.LogInfo(string.Format("[AppendToResetDeviceDic] device:{0} reset count ={1}", deviceId, _resetDeviceDic[deviceSN].ResetCount));
        }

        private void ZeroResetDeviceDic(string deviceId)
        {
            // Decides from the age of the entry's ResetStartTime in seconds. Within the counting
            // window nothing changes. Between the window and the re-detection age, the entry is
            // dropped unless its count exceeds ThresholdResetTimes. At or past the re-detection
            // age it is always dropped. With defaults of 5 and 60 minutes: 200 s keeps it, 1000 s
            // drops it unless over the limit, and 3600 s drops it.
            string deviceSN = GetDevcieSerial(deviceId);
            if (string.IsNullOrWhiteSpace(deviceSN))
            {
                LogHelper.LogWarning(string.Format("[ZeroResetDeviceDic] device:{0} get device serial is empty", deviceId));
                return;
            }
            if (_resetDeviceDic.ContainsKey(deviceSN))
            {
                _resetDeviceDic.TryGetValue(deviceSN, out var resetTimes);
                int accrossTime = (int)Math.Abs((DateTime.Now - resetTimes.ResetStartTime).TotalSeconds);
                if (accrossTime <= ThresholdResetInterval * 60)
                {
                    return;
                }
                else if (accrossTime > ThresholdResetInterval * 60 && accrossTime < ReDetectionDisabledDeviceIntervalMinutes * 60)
                {
                    if (resetTimes.ResetCount <= ThresholdResetTimes)
                    {
                        _resetDeviceDic.TryRemove(deviceSN, out resetTimes);

                        LogHelper.LogInfo(string.Format("[ZeroResetDeviceDic] device:{0} reset times {0}, max reset times {1}, now set counter to zero", deviceId, resetTimes.ResetCount));
                    }

                    return;
                }
                else if (accrossTime >= ReDetectionDisabledDeviceIntervalMinutes * 60)
                {
                    _resetDeviceDic.TryRemove(deviceSN, out resetTimes);

                    LogHelper.LogInfo(string.Format("[ZeroResetDeviceDic] re-detection disabled device:{0}", deviceId));
                    return;
                }
            }
        }

        private bool IsUsbDevice(string deviceId)
        {
            if (deviceId != null && deviceId.ToLower().Contains("usb"))
            {
                return true;
            }
            LogHelper.LogDebug(string.Format("[IsInIgnoreDeviceList] device:{0} is error but not a usb device ", deviceId));
            return false;
        }

        private bool IsInIgnoreDeviceList(string deviceId)
        {
            string location = GetDeviceLocationByDeviceID(deviceId);
            // Compares the lowercased location string with the ignore entries. An unreadable
            // location gives an empty string, which matches no entry because ReadCommonSettings
            // drops empty pieces.
            if (_ignoreToResetDevices.Contains(location))
            {
                LogHelper.LogDebug(string.Format("[IsInIgnoreDeviceList] device:{0} location:{1} is ignore to reset by user", deviceId, location));
                return true;
            }
            LogHelper.LogInfo(string.Format("[EnableHubDevices] device:{0} location:{1} ", deviceId, location));
            return false;
        }

        private bool IsOverResetTimes(string deviceId)
        {
            // Returns true once a serial's count reaches ThresholdResetTimes. Unknown serials, and
            // ids without a serial part, are never over the limit.
            string deviceSN = GetDevcieSerial(deviceId);
            if (string.IsNullOrWhiteSpace(deviceSN))
            {
                LogHelper.LogWarning(string.Format("[ZeroResetDeviceDic] device:{0} get device serial is empty", deviceId));
                return false;
            }
            if (!_resetDeviceDic.ContainsKey(deviceSN))
            {
                LogHelper.LogDebug(string.Format("[ZeroResetDeviceDic] device:{0} not found in reset device list", deviceId));
                return false;
            }
            bool isExisted = _resetDeviceDic.TryGetValue(deviceSN, out var resetTimes);
            if (isExisted && resetTimes.ResetCount >= ThresholdResetTimes)
            {
                LogHelper.LogDebug(string.Format("[IsOverResetTimes] device:{0} is reset {1} times over {2}, the hardware may be damaged and has been ignored on reset.", deviceId, resetTimes.ResetCount, ThresholdResetTimes));
                return true;
            }
            return false;
        }

        private string GetDevcieSerial(string deviceID)
        {
            // Takes the third backslash-separated part of a PnP id. For example, A\B\C gives C.
            // Ids with fewer parts give an empty string, which the reset bookkeeping skips with a
            // warning.
            if (string.IsNullOrWhiteSpace(deviceID))
            {
                return string.Empty;
            }
            string[] items = deviceID.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Count() > 2)
            {
                return items[2];
            }
            return string.Empty;
        }

        private string GetDeviceSerial(string deviceID)
        {
            if (string.IsNullOrWhiteSpace(deviceID))
            {
                return string.Empty;
            }
            string[] items = deviceID.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Count() > 2)
            {
                return items[2];
            }
            return string.Empty;
        }

        private string GetDevicePathByDeviceID(string deviceID)
        {
            LogHelper.LogInfo(string.Format("[GetDevicePathByDeviceID] begin get device path by deviceID:{0}", deviceID));
            IntPtr devHub = IntPtr.Zero;
            // Finds the device node and its parent. It then enumerates present interfaces of the
            // class in g and returns the ASCII path of the one whose DevInst equals that parent,
            // or an empty string. CycleHubPort opens the result.
            if (GALTANEX.DeviceSDK.Extensions.USB.CM_Locate_DevNode(out devHub, deviceID, 0) != 0)
            {
                LogHelper.LogWarning(string.Format("[GetDevicePathByDeviceID] execute CM_Locate_DevNode fail: device id:{0}  error code={1}", deviceID, GALTANEX.DeviceSDK.Extensions.Kernel32.GetLastError()));
                return string.Empty;
            }
            IntPtr hParent = IntPtr.Zero;
            if (GALTANEX.DeviceSDK.Extensions.USB.CM_Get_Parent(out hParent, devHub, 0) != 0)
            {
                LogHelper.LogWarning(string.Format("[GetDevicePathByDeviceID] execute CM_Get_Parent fail:device id:{0}  error code={1}", deviceID, GALTANEX.DeviceSDK.Extensions.Kernel32.GetLastError()));
                return string.Empty;
            }

            Guid g = new Guid("f18a0e88-c30c-11d0-8815-00a0c906bed8");
            IntPtr hDevInfo = GALTANEX.DeviceSDK.Extensions.USB.SetupDiGetClassDevs(ref g, IntPtr.Zero, IntPtr.Zero,
                DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);

            if (hDevInfo == new IntPtr(-1))
            {
                LogHelper.LogWarning(string.Format("[GetDevicePathByDeviceID] execute SetupDiGetClassDevs fail:device id:{0}  error code={1}", deviceID, GALTANEX.DeviceSDK.Extensions.Kernel32.GetLastError()));
                return string.Empty;
            }

            string path = string.Empty;

            IntPtr ptrInfo = IntPtr.Zero;
            try
            {
                GALTANEX.DeviceSDK.Extensions.USB.SP_DEVICE_INTERFACE_DATA info = new GALTANEX.DeviceSDK.Extensions.USB.SP_DEVICE_INTERFACE_DATA();
                info.InterfaceClassGuid = Guid.Empty;
                info.Reserved = IntPtr.Zero;
                info.Flags = 0;
                info.cbSize = Marshal.SizeOf(info);
                ptrInfo = Marshal.AllocHGlobal(info.cbSize);
                Marshal.StructureToPtr(info, ptrInfo, true);

                // length is passed in and also receives the required size from each call. The
                // detail buffer is a fixed 1024 bytes.
                int length = 1024;
                IntPtr ptrDetail = IntPtr.Zero;
                IntPtr ptrDevice = IntPtr.Zero;
                for (int index = 0; GALTANEX.DeviceSDK.Extensions.USB.SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero, ref g, index, ptrInfo); index++)
                {
                    try
                    {
                        GALTANEX.DeviceSDK.Extensions.USB.SP_DEVINFO_DATA device = new GALTANEX.DeviceSDK.Extensions.USB.SP_DEVINFO_DATA();
                        device.cbSize = Marshal.SizeOf(device);
                        ptrDevice = Marshal.AllocHGlobal(Marshal.SizeOf(device));
                        Marshal.StructureToPtr(device, ptrDevice, true);

                        GALTANEX.DeviceSDK.Extensions.USB.SP_DEVICE_INTERFACE_DETAIL_DATA detailData = new GALTANEX.DeviceSDK.Extensions.USB.SP_DEVICE_INTERFACE_DETAIL_DATA();
                        detailData.cbSize = 5;
                        ptrDetail = Marshal.AllocHGlobal(1024);
                        Marshal.StructureToPtr(detailData, ptrDetail, true);

                        if (GALTANEX.DeviceSDK.Extensions.USB.SetupDiGetDeviceInterfaceDetailA(hDevInfo, ptrInfo, ptrDetail, length, out length, ptrDevice))
                        {
                            GALTANEX.DeviceSDK.Extensions.USB.SP_DEVINFO_DATA devinfo = (GALTANEX.DeviceSDK.Extensions.USB.SP_DEVINFO_DATA)Marshal.PtrToStructure(ptrDevice, typeof(GALTANEX.DeviceSDK.Extensions.USB.SP_DEVINFO_DATA));
                            if (devinfo.DevInst == hParent)
                            {
                                GALTANEX.DeviceSDK.Extensions.USB.SP_DEVICE_INTERFACE_DETAIL_DATA deviceInfo = (GALTANEX.DeviceSDK.Extensions.USB.SP_DEVICE_INTERFACE_DETAIL_DATA)Marshal.PtrToStructure(ptrDetail, typeof(GALTANEX.DeviceSDK.Extensions.USB.SP_DEVICE_INTERFACE_DETAIL_DATA));

                                // Stops at the first interface whose device instance is the
                                // parent. The path has its trailing zero bytes trimmed.
                                path = System.Text.Encoding.ASCII.GetString(deviceInfo.DevicePath).Trim(new char[] { '\0' });
                                LogHelper.LogInfo(string.Format("[GetDevicePathByDeviceID] get device {0} device path:{1} success", deviceID, path));
                                break;
                            }
                            else
                            {
                                LogHelper.LogDebug(string.Format("[GetDevicePathByDeviceID] device: {0} DevInstHub {1} not equl {2}", deviceID, hParent.ToInt32(), devinfo.DevInst.ToInt32()));
                            }
                        }
                        else
                        {
                            LogHelper.LogWarning(string.Format("[GetDevicePathByDeviceID] execute SetupDiGetClassDevs fail:device id:{0}  error code={1}", deviceID, GALTANEX.DeviceSDK.Extensions.Kernel32.GetLastError()));
                        }
                    }
                    catch (Exception)
                    {
                        Marshal.FreeHGlobal(ptrDetail);
                        ptrDetail = IntPtr.Zero;

                        Marshal.FreeHGlobal(ptrDevice);
                        ptrDevice = IntPtr.Zero;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogErrorWithException(string.Format("[GetDevicePathByDeviceID] get device path by device id:{0} fail, message={1}", deviceID, ex.Message), ex);
            }
            finally
            {
                // Always destroys the info list and frees the interface buffer, even after an
                // exception.
                GALTANEX.DeviceSDK.Extensions.USB.SetupDiDestroyDeviceInfoList(hDevInfo);
                Marshal.FreeHGlobal(ptrInfo);
                ptrInfo = IntPtr.Zero;
            }
            LogHelper.LogInfo(string.Format("[GetDevicePathByDeviceID] get device: {0} device path={1}", deviceID, path));
            return path;
        }

        private int GetDevicePortNumber(string deviceId)
        {
            LogHelper.LogInfo(string.Format("[GetDevicePortNumber] start get port number of device:{0}", deviceId));
            // Parses the number after port_# up to the first dot. For example,
            // port_#0003.hub_#0002 gives 3. Any other shape, or a failed lookup, gives 0, which
            // CycleHubPort rejects.
            string location = GetDeviceLocationByDeviceID(deviceId);
            if (!location.ToLower().StartsWith("port_#"))
            {
                LogHelper.LogWarning(string.Format("[GetDevicePortNumber] get device port string {1} of device:{0} failed", deviceId, location));
                return 0;
            }
            string[] ports = location.ToLower().Replace("port_#", "").Split('.');
            int port = 0;
            if (ports.Length > 0)
            {
                int.TryParse(ports[0], out port);
            }
            LogHelper.LogInfo(string.Format("[GetDevicePortNumber] get device:{0}  port={1}", deviceId, port));
            return port;
        }

        private string GetDeviceLocationByDeviceID(string deviceID)
        {
            IntPtr devHub = IntPtr.Zero;
            if (GALTANEX.DeviceSDK.Extensions.USB.CM_Locate_DevNode(out devHub, deviceID, 0) != 0)
            {
                LogHelper.LogWarning(string.Format("[GetDeviceLocationByDeviceID] execute CM_Locate_DevNode of device:{0} failed", deviceID));
                return string.Empty;
            }
            char[] chrs = new char[65];
            IntPtr buffer = IntPtr.Zero;
            string location;
            try
            {
                // The 65-byte buffer is zeroed while the API is told it holds 64 bytes. The string
                // read back therefore always ends in a zero byte.
                buffer = Marshal.AllocHGlobal(chrs.Length);
                Marshal.Copy(new byte[chrs.Length], 0, buffer, chrs.Length);
                uint len = 0;
                uint bufflen = 64;
                if (GALTANEX.DeviceSDK.Extensions.USB.CM_Get_DevNode_Registry_PropertyA(devHub, CM_DRP_LOCATION_INFORMATION, ref len, buffer, ref bufflen, 0) != 0)
                {
                    LogHelper.LogWarning(string.Format("[GetDeviceLocationByDeviceID] execute CM_Get_DevNode_Registry_PropertyA of device:{0} failed", deviceID));
                    return string.Empty;
                }
                location = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(buffer).Replace("\0", "");
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            }
            // Returned in lowercase, matching the lowercase ignore entries and the port_# test.
            return location.ToLower();
        }

        private void RegularlyDetectCDCDevice()
        {
            while (true)
            {
                if (!_isStarted)
                {
                    return;
                }
                // An error in one round is logged and the loop sleeps and continues, so one bad
                // port does not stop CDC polling.
                try
                {
                    CollectNewCDCDevice();
                    SwitchCDCDevicesToSettingMode();
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("{0} - {1}  error message:{2}", this.GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                }

                System.Threading.Thread.Sleep(ScanInIdlingInterval);
            }
        }

        private void ProcessDiskLinkChangedCaches()
        {
            // Takes one removal request at a time. Add actions are ignored, and a device that is
            // already gone is skipped. After Stop, the next request makes the loop return without
            // handling it.
            foreach (var linkChanged in _diskLinkChangedCaches.GetConsumingEnumerable())
            {
                if (!_isStarted)
                {
                    return;
                }
                if (linkChanged.Action != DeviceChangedAction.Add)
                {
                    var device = GetDeviceByVolumeLabel(linkChanged.DeviceSN);
                    if (device == null)
                    {
                        device = GetDeviceBySN(linkChanged.DeviceSN);
                    }
                    if (device != null)
                    {
                        RemoveDevice(device.SN);
                    }
                }
            }
        }

        private void ProcessDeviceLinkChangedCaches()
        {
            // Each dequeued device gets its own long-running task to raise DeviceLinkChanged.
            // Events for different devices can therefore run concurrently and reach handlers out
            // of queue order.
            foreach (var device in _devicesRemoveCaches.GetConsumingEnumerable())
            {
                if (!_isStarted)
                {
                    return;
                }
                Task.Factory.StartNew(() => FireUsbLinkChanged(device), TaskCreationOptions.LongRunning);
            }
        }

        private void ForceScanSettingDevice()
        {
            var saveRun = false;
            while (true)
            {
                if (!_isStarted)
                {
                    return;
                }

                saveRun = true;
                var now = DateTime.Now;
                // Waits up to about 10 seconds in 100 ms steps. If the USB callback raised the
                // force flag in that time, the flag is cleared and a new wait starts without
                // setting the event. Otherwise the event is set. A setting scan therefore runs at
                // least every 10 seconds while setting-mode USB events are quiet.
                var sleepLimit = 10 * 10;
                while (sleepLimit > 0)
                {
                    if (_isForceScaningSettingDevice)
                    {
                        _isForceScaningSettingDevice = false;
                        saveRun = false;
                        LogHelper.LogDebug("[StartForceScanSettingDeviceTask] force scan devices jump out.");
                        break;
                    }
                    Thread.Sleep(100);
                    if (sleepLimit-- <= 0 || now.AddSeconds(10) <= DateTime.Now)
                    { break; }
                }

                if (saveRun)
                {
                    _isScanSettingDevicesEnable.Set();
                    LogHelper.LogDebug("[StartForceScanSettingDeviceTask] force scan devices.");
                }
            }
        }

        private void RegularlyScanSettingDevice()
        {
            while (true)
            {
                if (!_isStarted)
                {
                    return;
                }

                // Reset right after waking, so a set that arrives during the scan or the sleep is
                // kept and triggers one more pass. Several sets in that time still give only one
                // pass.
                _isScanSettingDevicesEnable.WaitOne();
                _isScanSettingDevicesEnable.Reset();

                lock (_scanDeviceInSettingModeLocker)
                {
                    try
                    {
                        LogHelper.LogDebug("[RegularlyScanDevice]--------------------------------------------------Begin Scan Device------------------------------------------");
                        var time = new System.Diagnostics.Stopwatch();
                        time.Start();
                        RegularlyScanSettingDevices();
                        time.Stop();
                        LogHelper.LogDebug("[RegularlyScanDevice]--------------------------------------------------End Scan Device------------------------------------------ using (ms):" + time.ElapsedMilliseconds);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogErrorWithException("[RegularlyScanDevice] failed to run scan setting mode devices", ex);
                    }
                }

                LogHelper.LogDebug(string.Format("[RegularlyScanDevice] Begin sleep {0} ms", FreeScanTimeInterval));
                // The sleep comes after the lock is released, so it also sets the shortest gap
                // between two setting scans.
                System.Threading.Thread.Sleep(FreeScanTimeInterval);
                LogHelper.LogDebug(string.Format("[RegularlyScanDevice] End sleep {0} ms", FreeScanTimeInterval));
            }
        }

        private void CycleDisableHub()
        {
            var saveRun = false;
            while (true)
            {
                if (!_isStarted)
                {
                    return;
                }

                saveRun = true;
                var now = DateTime.Now;
                // Same watchdog as ForceScanSettingDevice with a 300-second wait. A request from
                // FireUsbDeviceStatusErrorReset restarts the wait, since that request has already
                // set the reset event.
                var sleepLimit =  300 * 10;
                while (sleepLimit > 0)
                {
                    if (_isUsbDeviceErrorStateDetecting)
                    {
                        _isUsbDeviceErrorStateDetecting = false;
                        saveRun = false;
                        LogHelper.LogDebug("[StartForceScanErrorHubs] force scan devices jump out.");
                        break;
                    }
                    Thread.Sleep(100);
                    if (sleepLimit-- <= 0 || now.AddSeconds(300) <= DateTime.Now)
                    { break; }
                }

                if (saveRun)
                {
                    _isResetErrorDevicesEnable.Set();
                    LogHelper.LogDebug("[StartForceScanErrorHubs] force scan devices.");
                }
            }
        }

        private void RegularlyEnableHubDevices()
        {
            while (true)
            {
                if (!_isStarted)
                {
                    return;
                }

                // Reset right after waking, so a request arriving during a pass triggers exactly
                // one more pass.
                _isResetErrorDevicesEnable.WaitOne();
                _isResetErrorDevicesEnable.Reset();
                try
                {
                    LogHelper.LogDebug("[EnableHubDevices]--------------------------------------------------Begin Scan Disk Devices------------------------------------------");
                    var time1 = DateTime.Now;
                    // The first pass restarts error entities by WMI. After 2 seconds, a second
                    // pass cycles hub ports, but only when the first pass acted on something. The
                    // second pass queries WMI again, so it sees only entities still in error.
                    var hasErrorDevice = EnableDisabledDevice(PortRecoveryMode.ByEnableDevice);
                    var time2 = DateTime.Now;
                    Thread.Sleep(2000);
                    var time3 = DateTime.Now;
                    if (hasErrorDevice)
                    {
                        EnableDisabledDevice(PortRecoveryMode.ByRestartPort);
                    }
                    var time4 = DateTime.Now;
                    LogHelper.LogDebug("[EnableHubDevices]--------------------------------------------------End Scan Disk Devices------------------------------------------"
                        +"const:ByEnableDevice="+(time2 - time1).TotalMilliseconds + " ms , ByRestartPort=" +(time4 - time3).TotalMilliseconds+ "ms");
                }
                catch (Exception ex)
                {
                    LogHelper.LogErrorWithException("[EnableHubDevices] failed to run scan disk mode devices", ex);
                }
                // The unconditional 2-second and 5-second sleeps keep reset passes at least 7
                // seconds apart.
                System.Threading.Thread.Sleep(5000);
            }
        }

        private void ForceScanDiskDevice()
        {
            var saveRun = false;
            while (true)
            {
                if (!_isStarted)
                {
                    return;
                }

                saveRun = true;
                var now = DateTime.Now;
                // Same watchdog as ForceScanSettingDevice, driven by the disk-mode force flag and
                // the disk scan event.
                var sleepLimit = 10 * 10;
                while (sleepLimit > 0)
                {
                    if (_isForceScaningDiskDevice)
                    {
                        _isForceScaningDiskDevice = false;
                        saveRun = false;
                        LogHelper.LogDebug("[StartForceScanDiskDeviceTask] force scan devices jump out.");
                        break;
                    }
                    Thread.Sleep(100);
                    if (sleepLimit-- <= 0 || now.AddSeconds(10) <= DateTime.Now)
                    { break; }
                }

                if (saveRun)
                {
                    _isScanDiskDevicesEnable.Set();
                    LogHelper.LogDebug("[StartForceScanDiskDeviceTask] force scan devices.");
                }
            }
        }

        private void RegularlyScanDiskDevice()
        {
            while (true)
            {
                if (!_isStarted)
                {
                    return;
                }
                // Reset right after waking, as in the setting loop. This loop takes no lock, since
                // it is the only thread running UpdateDeviceStatus.
                _isScanDiskDevicesEnable.WaitOne();
                _isScanDiskDevicesEnable.Reset();
                try
                {
                    LogHelper.LogDebug("[RegularlyScanDisk]--------------------------------------------------Begin Scan Disk Devices------------------------------------------");
                    UpdateDeviceStatus();
                    LogHelper.LogDebug("[RegularlyScanDisk]--------------------------------------------------End Scan Disk Devices------------------------------------------");
                }
                catch (Exception ex)
                {
                    LogHelper.LogErrorWithException("[RegularlyScanDisk] failed to run scan disk mode devices", ex);
                }
                // Sets the shortest gap between two disk scans, whatever triggers them.
                System.Threading.Thread.Sleep(NoDeviceFreeScanInterval);
            }
        }
    }
}
