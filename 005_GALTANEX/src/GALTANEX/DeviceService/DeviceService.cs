using GALTANEX.DeviceService.Exceptions;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.Model.Authority;
using GALTANEX.DeviceSDK.Models;
using App.DeviceStorage;
using AppLogger;
using CommandCodeCache;
using DeviceMonitor;
using DeviceTemplates;
using ModelAuthorities;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Threading.Tasks;
using System.IO;
using System.Xml.Linq;
using System.Linq;

namespace GALTANEX.DeviceService
{
    /// <summary>
    /// Device service.
    /// </summary>
    public class DeviceService : IDisposable
    {
        #region fiels

        private bool isRegisted;        
        private bool isScanServiceRegisted;

        private bool isCanShowFaceIdentifyUI;

        private DeviceManager scanner = null;
        private ModelAuthority authoritation = null;


        /// <summary>
        /// Gets the Is ShowFaceIdentifyUI.
        /// </summary>
        public bool IsShowFaceIdentifyUI 
        { 
            get { return isCanShowFaceIdentifyUI; } 
        }

        private bool isAuthoToken = false;
        private object thisLock = new object();

        private int logKeepDays = 15;

        private static DeviceService _instance = null;
        private static readonly object _lock = new object();
        #endregion

        #region ctor / singleton / dispose
        /// <summary>
        /// Gets the singleton.
        /// </summary>
        public static DeviceService Instance
        {
            get
            {
                // Double-checked locking. The outer check avoids taking the lock on every access,
                // and the inner check stops two threads that both passed the outer check from each
                // creating an instance.
                if (null == _instance)
                {
                    lock (_lock)
                    {
                        if (null == _instance)
                        {
                            _instance = new DeviceService();
                        }
                    }
                }

                return _instance;
            }
        }
        /// <summary>
        /// Prevents a default instance of the <see cref="DeviceService"/> class from being created.
        /// </summary>
        private DeviceService()
        {
            // These repeat the field initializers. logKeepDays is 15 until RegisterLoggerService
            // reads the configured value.
            thisLock = new object();
            logKeepDays = 15;
        }
        #endregion

        #region events

        /// <summary>
        /// Occurs when [usb link changed].
        /// </summary>
        public event EventHandler<UsbLinkChangedEventArgs> UsbLinkChanged;
        /// <summary>
        /// Occurs when [device enumerate failue].
        /// </summary>
        public event EventHandler<DiskDriveFailureEventArgs> DiskDriveFailue;

        /// <summary>
        /// Occurs when [usb linked error].
        /// </summary>
        public event EventHandler<UsbLinkedErrorEventArgs> UsbLinkedError;

        /// <summary>
        /// Occurs when [device pre report usb linked].
        /// </summary>
        public event EventHandler<PreReportUsbLinkedEventArgs> PreReportUsbLinked;

        #endregion

        #region public methods

        /// <summary>
        /// Registers the device scan service.
        /// </summary>
        public void RegisterDeviceScanService()
        {
            // A second call is a no-op, even if it passes a different admin password. Use
            // SetSDKPassword to change the password afterwards.
            if (isScanServiceRegisted)
            {
                return;
            }
            try
            {
                scanner = new DeviceManager();
                scanner.DeviceLinkChanged += this.DeviceManager_UsbLinkEvent;
                scanner.UsbLinkError += this.DeviceManager_UsbLinkedErrorEvent;
                scanner.UsbLinkedPreReport += this.DeviceManager_PreReportUsbLinkedEvent;
                scanner.Start();
                // The flag is set only after Start succeeds. A failed attempt leaves it false
                // and can be retried, but creates a new DeviceManager each time.
                isScanServiceRegisted = true;
            }
            catch (Exception exc)
            {
                throw new DeviceServiceException(MessageCodes.RegisterDeviceScanServiceFailed, "register device scan service failure.", exc);
            }
        }


        /// <summary>
        /// Registers the device scan service.
        /// </summary>
        public void RegisterDeviceScanService(string adminPassword)
        {
            if (isScanServiceRegisted)
            {
                return;
            }
            try
            {
                scanner = new DeviceManager(adminPassword);
                scanner.DeviceLinkChanged += this.DeviceManager_UsbLinkEvent;
                scanner.UsbLinkError += this.DeviceManager_UsbLinkedErrorEvent;
                scanner.UsbLinkedPreReport += this.DeviceManager_PreReportUsbLinkedEvent;
                scanner.Start();
                isScanServiceRegisted = true;
            }
            catch (Exception exc)
            {
                throw new DeviceServiceException(MessageCodes.RegisterDeviceScanServiceFailed, "register device scan service failure.", exc);
            }
        }

        /// <summary>
        /// Registers the device authorization service.
        /// </summary>
        public void RegisterDeviceAuthorizationService(UserType userType)
        {
            // The manager is rebuilt only when the requested user type differs from the current
            // one. A repeated log-in with the same type reuses the already refreshed permission
            // data.
            if (isAuthoToken == true && authoritation.GetUserType() == userType)
            {
                return;
            }
            // The field is replaced before Refresh. If Refresh throws, the new, unrefreshed
            // manager stays in place while isAuthoToken keeps its earlier value.
            authoritation = new ModelAuthority(userType);
            try
            {
                authoritation.Refresh();
            }
            catch (Exception exc)
            {
                throw new DeviceServiceException(MessageCodes.LoadParameterAuthorityDataFailed, "load parameter authority data failure.", exc);
            }
            // Set only after a successful Refresh, so the early-return path above never skips a
            // load that failed.
            isAuthoToken = true;
        }

        /// <summary>
        /// Registers the device service.
        /// </summary>
        /// <param name="userType">
        /// The user type.
        /// <param name="adminPassword">If specific this paramter, do not invoke login() method </param>
        /// </param>
        public void RegisterDeviceService(UserType userType, string adminPassword = "")
        {
            if (isRegisted)
            {
                return;
            }
            #region log VersionNo
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            LogHelper.LogInfo(string.Format("Version No: V{0}.{1}.{2:D2}.{3:D3}", v.Major, v.Minor, v.Build, v.Revision));
            #endregion log VersionNo
            LogHelper.LogInfo(string.Format("[RegisterDeviceService]Register device service--------------------begin--------------------"));
            try
            {
                // The flag is set before the sub-registrations so that the scan registration and
                // any CheckServiceRegistered calls made during start-up already see the service as
                // registered. Any failure resets it in the catch block so a later call can retry.
                isRegisted = true;
                // The face-identify setting must be read before any template filtering, because
                // RemoveUnSupportParameters consults it for parameter 4206.
                isCanShowFaceIdentifyUI = GetCanShowFaceIdentifyUI();
                RegisterLoggerService();
                RegisterDeviceBizService();
                // Authorization has to exist before scanning starts, because many public methods
                // call authoritation.GetUserType() once a device appears.
                RegisterDeviceAuthorizationService(userType);
                // An empty password selects the DeviceManager constructor without an SDK password.
                // Any non-empty value is handed to the scanner instead.
                if (string.IsNullOrEmpty(adminPassword))
                {
                    RegisterDeviceScanService();
                }
                else
                {
                    RegisterDeviceScanService(adminPassword);
                }

                LogHelper.LogInfo(string.Format("[RegisterDeviceService]Register device service--------------------end--------------------"));
            }
            catch (Exception)
            {
                // Only the flag is rolled back. Sub-services that did register, such as the
                // scanner or the authorization manager, keep their state, and their own guards
                // make them return early on a retry.
                this.isRegisted = false;
                throw;
            }
        }


        /// <summary>
        /// 设置新的uniform的SDK密码
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool UpgradeSDKPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                throw new ArgumentNullException("password");
            // Throws NullReferenceException if the scan service has not been registered yet,
            // because scanner is still null.
            scanner.SdkPassword = password;
            return true;
        }

        /// <summary>
        /// Registers the device service.
        /// <param name="adminPassword">If specific this paramter, do not invoke login() method </param>
        /// </summary>
        public void RegisterDeviceService(string adminPassword = "")
        {
            if (isRegisted)
            {
                return;
            }

            LogHelper.LogInfo(string.Format("[RegisterDeviceService]Register device service--------------------begin--------------------"));
            try
            {
                // This overload never creates the authorization manager. Methods that read
                // authoritation, such as Login, GetDiskDriveAsync and ReadFrequency, depend on
                // RegisterDeviceAuthorizationService or Login having run first.
                isRegisted = true;
                isCanShowFaceIdentifyUI = GetCanShowFaceIdentifyUI();
                RegisterLoggerService();
                LoadCommandData();

                if (string.IsNullOrEmpty(adminPassword))
                {
                    RegisterDeviceScanService();
                }
                else
                {
                    RegisterDeviceScanService(adminPassword);
                }

                LogHelper.LogInfo(string.Format("[RegisterDeviceService]Register device service--------------------end--------------------"));
            }
            catch (Exception)
            {
                this.isRegisted = false;
                throw;
            }
        }


        /// <summary>
        /// Registers the device biz service.
        /// </summary>
        public void RegisterDeviceBizService()
        {
            LoadCommandData();
        }

        /// <summary>
        /// Finds the device.
        /// </summary>
        /// <param name="sn">The serial number of device.</param>
        /// <returns></returns>
        public Device FindDevice(string sn)
        {
            CheckSn(sn);
            CheckServiceRegistered();

            Device device = this.scanner.GetDeviceBySN(sn);
            CheckDeviceFound(device);

            return device;
        }

        /// <summary>
        /// 通过sn查找设备（不做设备存在性校验）
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public Device FindDeviceBySN(string sn)
        {
            CheckSn(sn);
            CheckServiceRegistered();

            // Unlike FindDevice, returns null for a serial number that is not connected instead of
            // throwing.
            Device device = this.scanner.GetDeviceBySN(sn);
            return device;
        }
        ///<summary>
        ///获取设备信息
        ///</summary>
        public Device GetDeviceInfo(string sn, string password)
        {
            // Logs in with the user type of the current authorization, so
            // RegisterDeviceAuthorizationService or an earlier Login must have run.
            this.Login(sn, password, authoritation.GetUserType());
            return this.FindDevice(sn);
        }

        /// <summary>
        /// 获取职方言机身信息
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public ZFYUserInfo GetZFYInfo(string sn, string password)
        {
            this.Login(sn, password, authoritation.GetUserType());
            var device = this.FindDevice(sn);
            return device.GetZfyUserInfo();
        }

        /// <summary>
        /// 设置职方言机身信息
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public void SetZFYInfo(string sn, ZFYUserInfo zfyInfo, string password)
        {
            this.Login(sn, password, authoritation.GetUserType());
            var device = this.FindDevice(sn);
            device.SetZFYInfo(zfyInfo);
        }

        /// <summary>
        /// Gets the current devices.
        /// </summary>
        /// <returns></returns>
        public IList<Device> GetCurrentDevices()
        {
            CheckServiceRegistered();

            return this.scanner.GetDevices();
        }
        /// <summary>
        /// Logins the specified sn.
        /// </summary>
        /// <param name="sn">The serial number of device.</param>
        /// <param name="password"></param>
        /// <param name="userType"></param>
        public bool Login(string sn, string password, UserType userType = UserType.Admin)
        {
            CheckSn(sn);
            CheckPassword(password);
            CheckServiceRegistered();

            // FindDevice already throws when the device is absent, so the next check never sees
            // null.
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            // Logging in as a different user type rebuilds the shared permission data. This
            // affects parameter filtering for every later call, not just this device.
            RegisterDeviceAuthorizationService(userType);
            if (userType == UserType.Admin)
            {
                return device.LoginAsAdmin(password);
            }
            else
            {
                return device.LoginAsUser(password);
            }
        }

        /// <summary>
        /// Changes the password.
        /// </summary>
        /// <param name="sn">The serial number of device.</param>
        /// <param name="password">The password.</param>
        public bool ChangePassword(string sn, string password, UserType userType = UserType.Admin)
        {
            CheckSn(sn);
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }
            CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            if (userType == UserType.Admin)
            {
                return device.ChangeAdminPassword(password);
            }
            else
            {
                return device.ChangeUserPassword(password);
            }
        }

        /// <summary>
        /// 验证设备密码是否是password
        /// </summary>
        /// <param name="sn">设备序列号</param>
        /// <param name="password">密码</param>
        public bool CheckPassword(string sn, string password, UserType userType = UserType.Admin)
        {
            CheckSn(sn);
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }
            CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            if (userType == UserType.Admin)
            {
                return device.CheckAdminPassword(password);
            }
            else
            {
                return device.CheckUserPassword(password);
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public async Task<string> GetDiskDriveAsync(string sn, string password)
        {
            CheckSn(sn);
            CheckPassword(password);
            CheckServiceRegistered();

            // In user mode the call returns an empty drive string without contacting the device.
            // Callers cannot tell this apart from a device that produced no drive.
            if (authoritation.GetUserType() == UserType.User)
            {
                return await Task.FromResult(string.Empty);
            }

            string diskDrive = string.Empty;
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            try
            {
                // Log-in is needed only while the device is in normal mode. In any other mode the
                // method goes straight to waiting for the drive.
                if (device.DeviceMode == DeviceMode.SettingMode)
                {
                    this.Login(sn, password, authoritation.GetUserType());
                }
                string temp = device.Guid.ToString();
                // The volume label and device record are stored before the wait, because the
                // device may leave the scanner's list while it switches to disk mode.
                DeviceStore.SaveVolumeLabel(device.SN, device.VolumeLabel);
                DeviceStore.SaveDevice(device);
                // An empty result removes the device from the scanner so it will be rediscovered.
                diskDrive = await device.WaitForDiskDriveAsync(0, "");
                if (string.IsNullOrEmpty(diskDrive))
                {
                    scanner.RemoveDevice(device.SN);
                }
            }
            catch (TimeoutException)
            {
                // After a timeout the device is looked up again. FindDevice throws
                // DeviceNotFoundException if it has already gone, so that exception escapes this
                // catch.
                Device oldDevice = this.FindDevice(sn);
                // Remove the device and raise the failure event only when the connected device is
                // still the same instance, judged by Guid. A device that has reconnected under a
                // new Guid is left alone.
                if (oldDevice != null && oldDevice.Guid == device.Guid)
                {
                    //raise event with argument to client.  if Fail to get disk drive.  remove the device
                    this.OnDiskDriveFail(new DiskDriveFailureEventArgs(sn, "not found disk drive."));
                    LogHelper.LogInfo(string.Format("[GetDiskDriveAsync()] Get Disk Drive time out.Remove Device:{0}", device.SN));
                    scanner.RemoveDevice(device.SN);
                }
            }
            return diskDrive;
        }

        /// <summary>
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public async Task<string> GetDiskDriveAsyncEx(string sn, string password)
        {
            CheckSn(sn);
            CheckPassword(password);
            CheckServiceRegistered();

            if (authoritation.GetUserType() == UserType.User)
            {
                return await Task.FromResult(string.Empty);
            }

            string diskDrive = string.Empty;
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            try
            {
                if (device.DeviceMode == DeviceMode.SettingMode)
                {
                    this.Login(sn, password, authoritation.GetUserType());
                }
                string temp = device.Guid.ToString();
                DeviceStore.SaveVolumeLabel(device.SN, device.VolumeLabel);
                DeviceStore.SaveDevice(device);
                // Identical to GetDiskDriveAsync except for the second argument passed to
                // WaitForDiskDriveAsync.
                diskDrive = await device.WaitForDiskDriveAsync(0, "000000");
                if (string.IsNullOrEmpty(diskDrive))
                {
                    scanner.RemoveDevice(device.SN);
                }
            }
            catch (TimeoutException)
            {
                Device oldDevice = this.FindDevice(sn);
                if (oldDevice != null && oldDevice.Guid == device.Guid)
                {
                    //raise event with argument to client.  if Fail to get disk drive.  remove the device
                    this.OnDiskDriveFail(new DiskDriveFailureEventArgs(sn, "not found disk drive."));
                    LogHelper.LogInfo(string.Format("[GetDiskDriveAsyncEx()] Get Disk Drive time out.Remove Device:{0}", device.SN));
                    scanner.RemoveDevice(device.SN);
                }
            }
            return diskDrive;
        }


        /// <summary>
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public bool SendPreGatherCommandToDevice(string sn, string password)
        {
            // Unlike most methods, this one reports bad input and state by logging and returning
            // false instead of throwing. It still throws if the serial number is not connected,
            // because FindDevice does.
            if (string.IsNullOrWhiteSpace(sn))
            {
                LogHelper.LogError(string.Format("[SendPreGatherCommandToDevice] sn is empty"));
                return false;
            }
            if (string.IsNullOrEmpty(password))
            {
                LogHelper.LogError(string.Format("[SendPreGatherCommandToDevice] device {0} password is empty", sn));
                return false;
            }
            // Only the registration flag is checked here. A registered service whose authorization
            // was never set up would fail on the next line.
            if (!isRegisted)
            {
                LogHelper.LogError(string.Format("[SendPreGatherCommandToDevice] device {0} is un register", sn));
                return false;
            }

            if (authoritation.GetUserType() == UserType.User)
            {
                LogHelper.LogError(string.Format("[SendPreGatherCommandToDevice] device {0} can not switch to disk mode in user permissions ", sn));
                return false;
            }

            Device oldDevice = this.FindDevice(sn);
            if (oldDevice == null)
                return false;

            try
            {
                Login(sn, password, authoritation.GetUserType());

                string guid = oldDevice.Guid.ToString();
                DeviceStore.SaveVolumeLabel(oldDevice.SN, oldDevice.VolumeLabel);
                DeviceStore.SaveDevice(oldDevice);
                
                // Passes the same two arguments as before; the return value is the device's own
                // success flag.
                return oldDevice.StartPreGather(45, "000000");
            }
            catch (Exception)
            {
                Device newDevice = this.FindDevice(sn);
                if (newDevice != null && newDevice.Guid == oldDevice.Guid)
                {
                    //raise event with argument to client.  if Fail to get disk drive.  remove the device
                    this.OnDiskDriveFail(new DiskDriveFailureEventArgs(sn, "not found disk drive."));
                    LogHelper.LogInfo(string.Format("[SendPreGatherCommandToDevice()] Get Disk Drive time out.Remove Device:{0}", oldDevice.SN));
                    scanner.RemoveDevice(oldDevice.SN);
                }
            }
            // Also reached when the catch above runs, so every failure path returns false.
            return false;
        }
        /// <summary>
        /// Gets the capacity.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public int GetTFCardCapacity(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.RefreshTotalCapacity();
        }

        /// <summary>
        /// Gets the remained capacity.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public int GetTFCardRemainedCapacity(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.RefreshRemainedCapacity();
        }
        /// <summary>
        /// Gets the remanined energy.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public int GetBatteryEnergy(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.RefreshBatteryEnergy();
        }
        /// <summary>
        /// Gets the charged time mins.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public int GetChargedTimeMins(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.GetChargedTimeMins();
        }

        /// <summary>
        /// Switchs the disk mode to setting mode.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool SwitchDiskModeToSettingMode(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.SendSwitchDiskModeToSettingModeCommand();
        }

        /// <summary>
        /// Gets the security code.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public string GetSecurityCode(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.GetSecurityCode();
        }

        /// <summary>
        /// Finds the password.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="securityCode">The security code.</param>
        /// <returns></returns>
        public string FindPassword(string sn, string securityCode)
        {
            this.CheckSn(sn);
            if (string.IsNullOrEmpty(securityCode))
            {
                throw new ArgumentNullException("securityCode");
            }
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.FindPassword(securityCode);
        }

        /// <summary>
        /// Formats the TF card.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool FormatTFCard(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.FormatTFCard();
        }

        /// <summary>
        /// Restores the factory setting.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool RestoreFactorySetting(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.RestoreFactorySetting();
        }

        /// <summary>
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="code">The check code.</param>
        /// <returns></returns>
        public string FindAdminPasswordByCheckCode(string sn, string code)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.FindAdminPassword(code);
        }


        /// <summary>
        /// Sets the connection number.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="seqNum">The sequence number.</param>
        /// <returns></returns>
        public bool SetConnectionNumber(string sn, int seqNum)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.SetConnectionNumber(seqNum);
        }


        /// <summary>
        /// Install the specified APK.
        /// </summary>
        /// <param name="apkPath">The specified APK's path.</param>
        /// <returns>1 if successfully, otherwise failure.</returns>
        public int InstallAPK(string sn, string apkPath)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            // No CheckDeviceFound here, but FindDevice already throws when the device is absent.
            return device.InstallApkFromFile(apkPath);
        }

        /// <summary>
        /// Gets the APK information.
        /// </summary>
        /// <returns>The list of APK information, if not found then return empty list.</returns>
        public System.Collections.Generic.IList<ApkInfo> GetApkInfo(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.GetApkList();
        }
     
        /// <summary>
        /// Uninstalls the specified APK.
        /// </summary>
        /// <param name="apkPath">The specified APK's path.</param>
        /// <returns>True if successfully, otherwise failure.</returns>
        public bool UninstallApk(string sn, ApkInfo apk)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.UninstallApk(apk);
        }

        /// <summary>
        /// Installs the boot animation.
        /// </summary>
        /// <param name="animationPath">The animation path.</param>
        /// <returns>True if successfully, otherwise failure.</returns>
        public bool InstallBootAnimation(string sn, string animationPath)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.ExecuteFile(animationPath);
        }

        /// <summary>
        /// Installs the shut down animation.
        /// </summary>
        /// <param name="animationPath">The animation path.</param>
        /// <returns>True if successfully, otherwise failure.</returns>
        public bool InstallShutDownAnimation(string sn, string animationPath)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.SendFile(animationPath);
        }

        /// <summary>
        /// Pushes the boot logo.
        /// </summary>
        /// <param name="logoPath">The logo path.</param>
        /// <returns>True if successfully, otherwise failure.</returns>
        public bool PushBootLogo(string sn, string logoPath)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.WriteCommonData(logoPath);
        }

        /// <summary>
        /// 推送指定文件至指定路径
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="destFileName">签章策略同名文件保存为：{filenam}（summary）.{ext}</param>
        /// <returns>True if successfully, otherwise failure.</returns>
        public bool PushFile(string sn, string filePath, string destFileName = "", int fileType = 0)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.SendFileWithFlag(filePath, fileType, destFileName);
        }

        /// <summary>
        /// 推送APN配置文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool PushApnFile(string sn, string filePath, string destFileName = "APN_config.xml")
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.SendLogFile(filePath, destFileName);
        }

        /// <summary>
        /// 推送证书文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool PushTamperProofCertificate(string sn, string filePath, string destFileName = "", int fileType = 0)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.SendFileWithFlagThree(filePath, fileType, destFileName);
        }

        /// <summary>
        /// 推送签章量水印配置证书文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool PushTamperProofRSAPrivateKey(string sn, string filePath, string destFileName = "", int fileType = 0)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.SendFileWithFlagFour(filePath, fileType, destFileName);
        }

        /// <summary>
        /// 推送自定义水印文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool PushCustomWatermarkLogo(string sn, string logoPath)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.SendFileWithFlagTwelve(logoPath);
        }

        /// <summary>
        /// Sets the apn information.
        /// </summary>
        /// <param name="wlanInfo">The apn information.</param>
        /// <returns>True if successfully, otherwise failure.</returns>
        public bool SetWLanSTAInfo(string sn, string wlanInfo)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.SetWlanStaInfo(wlanInfo);
        }

        /// <summary>
        /// Sets the VPN information.
        /// </summary>
        /// <param name="vpnInfo">The VPN information.</param>
        /// <returns>True if successfully, otherwise failure.</returns>
        public bool SetVPNInfo(string sn, string vpnInfo)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.SetVpnInfo(vpnInfo);
        }
        /// <summary>
        /// Devices the application exit.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool DeviceAppExit(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.ExitSettingMode();
        }

        /// <summary>
        /// Clears the custom watermark logo.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool ClearWatermarkLogo(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.ClearWatermarkLogo();
        }

        /// <summary>
        /// Reads the frequency.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public Template ReadFrequency(string sn, string password)
        {
            this.CheckSn(sn);
            this.CheckPassword(password);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            this.CheckParameterOprate(device.ModelNumber, device.ConfigurationVersion);
            // The default template is cached on the device on first use. Later reads reuse it, so
            // a template changed on disk after the first read is not picked up for this device.
            if (device.DefaultTemplate == null)
            {
                device.DefaultTemplate = TemplateManager.GetInstance().GetTemplate(device.ModelNumber, device.ConfigurationVersion);
            }

            // A template with no parameters is treated the same as a missing one.
            if (device.DefaultTemplate == null || device.DefaultTemplate.Params.Count == 0)
            {
                throw new DeviceServiceException(MessageCodes.GetDefaultTemplateFailed, "get device default template failure.");
            }

            // The cached default is cloned so that filtering unsupported parameters and filling in
            // values never changes the cached copy.
            Template template = device.DefaultTemplate.Clone() as Template;
            template.ConfigurationVersion = device.ConfigurationVersion;
            this.RemoveUnSupportParameters(device, template, OperationType.ReadData);
            // Log-in happens after local filtering and immediately before the read, so no device
            // session is started when the model or template checks fail.
            Login(sn, password, authoritation.GetUserType());
            device.ReadFrequency(template);

            return template;
        }

        /// <summary>
        /// Reads the frequency.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public Template ReadFrequencyEx(string sn, string password)
        {
            this.CheckSn(sn);
            this.CheckPassword(password);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            // The Ex variant resolves the configuration and template by VirtualModelNumber instead
            // of ModelNumber. The base variant filters by VirtualModelNumber even though it loads
            // by ModelNumber.
            this.CheckParameterOprate(device.VirtualModelNumber, device.ConfigurationVersion);
            if (device.DefaultTemplate == null)
            {
                device.DefaultTemplate = TemplateManager.GetInstance().GetTemplate(device.VirtualModelNumber, device.ConfigurationVersion);
            }

            if (device.DefaultTemplate == null || device.DefaultTemplate.Params.Count == 0)
            {
                throw new DeviceServiceException(MessageCodes.GetDefaultTemplateFailed, "get device default template failure.");
            }

            Template template = device.DefaultTemplate.Clone() as Template;
            template.ConfigurationVersion = device.ConfigurationVersion;
            this.RemoveUnSupportParametersEx(device, template, OperationType.ReadData);
            Login(sn, password, authoritation.GetUserType());
            device.ReadFrequency(template);
            return template;
        }

        /// <summary>
        /// Gets the hardware info.
        /// </summary>
        /// <param name="sn">The serial number.</param>
        /// <returns>Device's hardware infomation.</returns>
        public HardwareInfo GetHardwareInfo(string sn)
        {
            // A blank serial number returns an empty HardwareInfo instead of throwing, and any
            // device error is also turned into an empty HardwareInfo.
            if (string.IsNullOrWhiteSpace(sn))
            {
                return new HardwareInfo();
            }
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            try
            {
                return device.GetHardwareInfo();
            }
            catch (Exception)
            {
                return new HardwareInfo();
            }
        }
        /// <summary>
        /// Gets the type of the control platform.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public int GetControlPlatformType(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.GetDeviceMode();
        }

        /// <summary>
        /// work in android mode
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns>DeviceMode.ANDROID=0, DeviceMode.DISKDRIVE=1, boolean.FALSE = -1, null = -2</returns>
        public int GetDeviceUsingMode(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.GetDeviceUsingMode();
        }
        /// <summary>
        /// Disables the bussiness in mixed mode.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool DisableBussinessInMixedMode(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            return device.DisableBussinessInMixedMode();
        }
        /// <summary>
        /// Gets the default frequency.
        /// </summary>
        /// <param name="modelNumber">The model number.</param>
        /// <param name="configVersion">The configuration version.</param>
        /// <param name="languageName">Name of the language.</param>
        /// <returns></returns>
        public Template GetDefaultTemplate(string modelNumber, string configVersion, string languageName = "")
        {
            return TemplateManager.GetInstance().GetTemplateForLanguage(modelNumber, configVersion, languageName);
        }

        /// <summary>
        /// Reads the frequency.  flag = 0,save tpl or flag = 1,save tcf
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="password">The password.</param>
        /// <param name="templatePath">The template path.</param>
        /// <returns></returns>
        public string ReadFrequency(string sn, string password, int flag, string templatePath = "")
        {
            this.CheckSn(sn);
            this.CheckPassword(password);

            // The nested ReadFrequency performs the registration, device, configuration and log-in
            // checks.
            Template template = this.ReadFrequency(sn, password);
            // The template is named by a new GUID, which the TPL format requires. When no path is
            // given, the GUID serves as both the folder name and the file name under
            // CommonTemplate.FolderPath: flag 1 selects the TCF extension and any other value
            // selects TPL.
            string templateName = Guid.NewGuid().ToString();
            if (string.IsNullOrEmpty(templatePath))
            {
                if (flag == 1)
                {
                    templatePath = Path.Combine(CommonTemplate.FolderPath, templateName, templateName + CommonTemplate.TCFFileExtension);
                }
                else
                {
                    templatePath = Path.Combine(CommonTemplate.FolderPath, templateName, templateName + CommonTemplate.TPLFileExtension);
                }
            }
            // The method returns the path SaveTemplate reports, not necessarily templatePath.
            string apnFilePath = TemplateManager.GetInstance().SaveTemplate(template, templateName, templatePath, "");
            return apnFilePath;
        }



        /// <summary>
        /// 保存模板
        /// </summary>
        /// <param name="template"></param>
        /// <param name="templatePath"></param>
        /// <param name="apnFilePath"></param>
        /// <returns></returns>
        public bool SaveTemplate(Template template, string templatePath, string apnFilePath)
        {
            string templateName = Guid.NewGuid().ToString();
            TemplateManager.GetInstance().SaveTemplate(template, templateName, templatePath, apnFilePath);
            return true;
        }

        /// <summary>
        /// Loads the template.
        /// </summary>
        /// <param name="templatePath">The template path.</param>
        /// <param name="importApnFileStorePath">The imported apn file store path.</param>
        /// <returns></returns>
        public Template LoadTemplate(string templatePath, string importApnFileStorePath)
        {
            if (string.IsNullOrEmpty(templatePath))
            {
                throw new ArgumentNullException("templatePath");
            }

            Template template = TemplateManager.GetInstance().LoadTemplateFromFile(templatePath, importApnFileStorePath);
            // Filtering runs under thisLock, the same lock the write paths use, so parameter
            // removal does not overlap between calls. Template loading itself runs outside the
            // lock.
            lock (thisLock)
            {
                this.RemoveUnSupportParameters(template, OperationType.ReadData);
            }

            return template;
        }

        /// <summary>
        /// 加载X模板文件
        /// </summary>
        /// <param name="templatePath"></param>
        /// <returns></returns>
        public XTPLTemplate LoadXTemplate(string templatePath)
        {
            if (string.IsNullOrEmpty(templatePath))
            {
                throw new ArgumentNullException("templatePath");
            }
            XTPLTemplate template = TemplateManager.GetInstance().LoadXtplTemplate(templatePath);
            return template;
        }


        /// <summary>
        /// Writes the frequency.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="password">The password.</param>
        /// <param name="template">设置模板，要包含所有要写的参数信息</param>
        /// <returns></returns>
        public bool WriteFrequency(string sn, string password, Template template, string project = "")
        {
            this.CheckSn(sn);
            this.CheckPassword(password);
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }
            // An empty parameter list is treated as "nothing to write" and returns false without
            // touching the device.
            if (template.Params == null || template.Params.Count == 0)
            {
                return false;
            }

            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            // Support is checked by VirtualModelNumber here, while the path-based WriteFrequency
            // overloads check ModelNumber before delegating. Those callers therefore go through
            // both checks.
            this.CheckParameterOprate(device.VirtualModelNumber, device.ConfigurationVersion);

            lock (thisLock)
            {
                // Filtering changes the caller's template in place. Unsupported parameters are
                // gone from the passed object after this call.
                this.RemoveUnSupportParameters(device, template, OperationType.WriteData);
            }

            // Without a project value, parameter 4029 is dropped before writing, so the device
            // keeps its current value for it. Any non-empty project string leaves it in the write.
            if (string.IsNullOrEmpty(project))
            {
                ParamBase paramFreq = template.Params.FirstOrDefault(x => x.ParamId == 4029);
                if (paramFreq != null)
                {
                    template.Params.Remove(paramFreq);
                }
            }

            // Log-in is deferred until after all local validation and filtering, right before the
            // write.
            Login(sn, password, authoritation.GetUserType());
            return device.WriteFrequency(template, password);
        }

        /// <summary>
        /// Writes the frequency.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="password">The password.</param>
        /// <param name="template">设置模板，要包含所有要写的参数信息</param>
        /// <returns></returns>
        public bool WriteFrequencyEx(string sn, string password, Template template, string project = "")
        {
            this.CheckSn(sn);
            this.CheckPassword(password);
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }
            if (template.Params == null || template.Params.Count == 0)
            {
                return false;
            }

            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            this.CheckParameterOprate(device.VirtualModelNumber, device.ConfigurationVersion);
            lock (thisLock)
            {
                this.RemoveUnSupportParametersEx(device, template, OperationType.WriteData);
            }

            if (string.IsNullOrEmpty(project))
            {
                ParamBase paramFreq = template.Params.FirstOrDefault(x => x.ParamId == 4029);
                if (paramFreq != null)
                {
                    template.Params.Remove(paramFreq);
                }
            }

            Login(sn, password, authoritation.GetUserType());
            return device.WriteFrequency(template, password);
        }

        /// <summary>
        /// Writes the frequency.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="password">The password.</param>
        /// <param name="templatePath">The template path.</param>
        /// <returns></returns>
        public bool WriteFrequency(string sn, string password, string templatePath)
        {
            this.CheckSn(sn);
            this.CheckPassword(password);
            if (string.IsNullOrEmpty(templatePath))
            {
                throw new ArgumentNullException("templatePath");
            }


            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            this.CheckParameterOprate(device.ModelNumber, device.ConfigurationVersion);
            Template template = TemplateManager.GetInstance().LoadTemplateFromFile(templatePath, "");
            if (template == null)
            {
                return false;
            }

            // Delegates to the template overload, which checks registration, the device and the
            // configuration again and filters parameters before writing.
            return this.WriteFrequency(sn, password, template);
        }
        /// <summary>
        /// Writes the mixed frequency.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="password">The password.</param>
        /// <param name="templateDirectory">The template directory.</param>
        /// <returns></returns>
        public bool WriteMixedFrequency(string sn, string password, string templateDirectory)
        {
            this.CheckSn(sn);
            this.CheckPassword(password);
            if (string.IsNullOrEmpty(templateDirectory))
            {
                throw new ArgumentNullException("templateDirectory");
            }

            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            this.CheckParameterOprate(device.ModelNumber, device.ConfigurationVersion);
            Template template = TemplateManager.GetInstance().LoadTemplateFromFolder(templateDirectory);
            if (template == null)
            {
                return false;
            }

            return this.WriteFrequency(sn, password, template);
        }


        /// <summary>
        /// Writes the frequency Ex.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="password">The password.</param>
        /// <param name="template">设置模板，要包含所有要写的参数信息</param>
        /// <returns></returns>
        public bool WriteFrequencyEx(string sn, string password, XTPLTemplate template)
        {
            this.CheckSn(sn);
            this.CheckPassword(password);
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }
            // An XTPL template with no param_infos returns false. Unlike the Template overloads,
            // no model-configuration check or parameter filtering is applied.
            if (template.XTemplate == null || template.XTemplate.param_infos == null || template.XTemplate.param_infos.Count == 0)
            {
                return false;
            }

            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            
            Login(sn, password, authoritation.GetUserType());
            return device.WriteXtplFrequency(template, password);
        }

        /// <summary>
        /// Sets the device date time.
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="dateTime">The date time.</param>
        /// <returns></returns>
        public bool SetDeviceDateTime(string sn, DateTime dateTime)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SetDateTime(dateTime);
        }

        /// <summary>
        /// Synchronure deivce userInfo in android framework
        /// </summary>
        public void SyncDeviceUserInfo(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            device.RefreshUserInfo();
        }

        /// <summary>
        /// Send start gather flash command.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool SendStartGatherFlashCommand(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendStartGatherFlashCommand();
        }

        /// <summary>
        /// Sends the gather exception flash command.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool SendGatherExceptionFlashCommand(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendGatherExceptionFlashCommand();
        }
        public bool SendGahterProgress(string sn, int tasktype, int percent)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendGatherProgress(tasktype, percent);
        }
        /// <summary>
        /// Sends the reboot command.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool SendRebootCommand(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.RebootDevice();
        }

        /// <summary>
        /// Send stop gather flash command.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool SendStopGatherFlashCommand(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendStopGatherFlashCommand();
        }

        /// <summary>
        /// Firmwares the notice can install.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="flag">The flag.</param>
        /// <returns></returns>
        public bool SendFirmwareCanInstallNotice(string sn, int flag)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendFirmwareInstallNotice(flag);
        }
        /// <summary>
        /// Powers off.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool PowerOff(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.PowerOff();
        }

        /// <summary>
        /// Sets the setting mode.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool SetSettingMode(string sn, int state)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.SetSettingMode(state);
        }


        /// <summary>
        /// Gets the settings mode.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public int GetSettingMode(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.GetSettingMode();
        }
        /// <summary> 
        /// Set device location mode
        /// </summary> 
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool SetLocationMode(string sn, int locationMode)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.SetLocationMode(locationMode);
        }


        /// <summary>
        /// Gets location mode.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public int GetLocationMode(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.GetLocationMode();
        }

        /// <summary> 
        /// Set device VolumeAmplifier value
        /// </summary> 
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public bool SetVolumeAmplifierValue(string sn, int locationMode)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.SetVolumeAmplifier(locationMode);
        }
        /// <summary>
        /// Gets device VolumeAmplifier value
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <returns></returns>
        public int GetVolumeAmplifierValue(string sn)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);
            return device.GetVolumeAmplifierValue();
        }

        /// <summary>Sends the user identifier command.
        /// Sends the user identifier command.</summary>
        /// <param name="sn">The sn.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        public bool SendUserIdCommand(string sn, string userId)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendUserIdCommand(userId);
        }

        /// <summary>Sends the name of the user.
        /// Sends the name of the user.</summary>
        /// <param name="sn">The sn.</param>
        /// <param name="userName">Name of the user.</param>
        /// <returns></returns>
        public bool SendUserNameCommand(string sn, string userName)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();

            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendUserNameCommand(userName);
        }

        /// <summary>Sends the unit identifier command.
        /// Sends the unit identifier command.</summary>
        /// <param name="sn">The sn.</param>
        /// <param name="unitId">The unit identifier.</param>
        /// <returns></returns>
        public bool SendUnitIdCommand(string sn, string unitId)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendUnitIdCommand(unitId);
        }

        /// <summary>Sends the name of the unit.
        /// Sends the name of the unit.</summary>
        /// <param name="sn">The sn.</param>
        /// <param name="unitName">Name of the unit.</param>
        /// <returns></returns>
        public bool SendUnitNameCommand(string sn, string unitName)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendUnitNameCommand(unitName);
        }

        /// <summary>
        /// Sends the POC user name command.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="pocUserName">Name of the POC user.</param>
        /// <returns></returns>
        public bool SendPocUserNameCommand(string sn, string pocUserName)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendPocUserNameCommand(pocUserName);
        }

        /// <summary>
        /// Sends the POC password command.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="pocPassword">The POC password.</param>
        /// <returns></returns>
        public bool SendPocPasswordCommand(string sn, string pocPassword)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendPocPasswordCommand(pocPassword);
        }

        /// <summary>
        /// Sends the dem name of the user command.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="demUserName">Name of the user.</param>
        /// <returns></returns>
        public bool SendDemUserNameCommand(string sn, string demUserName)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendDemUserNameCommand(demUserName);
        }

        /// <summary>
        /// Sends the password of the dem command.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="demPassword">The dem password.</param>
        /// <returns></returns>
        public bool SendDemPasswordCommand(string sn, string demPassword)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendDemPasswordCommand(demPassword);
        }

        /// <summary>
        /// Sends the dem name of the domain command.
        /// </summary>
        /// <param name="sn">The sn.</param>
        /// <param name="demDomain">Name of the domain.</param>
        /// <returns></returns>
        public bool SendDemDomainCommand(string sn, string demDomain)
        {
            this.CheckSn(sn);
            this.CheckServiceRegistered();
            Device device = this.FindDevice(sn);
            this.CheckDeviceFound(device);

            return device.SendDemDomainCommand(demDomain);
        }

        #endregion

        #region private methods
        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // Dispose only releases the scanner when the service is registered.
            // isScanServiceRegisted is reset here, so a later re-registration creates a new
            // scanner.
            if (!isRegisted)
            {
                return;
            }

            this.scanner.Dispose();
            this.isScanServiceRegisted = false;
            this.isRegisted = false;
        }
        /// <summary>
        /// Checks the command support.
        /// </summary>
        /// <param name="modelType">Type of the model.</param>
        /// <param name="configVersion">The configuration version.</param>
        /// <exception cref="DeviceServiceException">not support parameter operate.</exception>
        private void CheckParameterOprate(string modelType, string configVersion)
        {
            bool isSupport = TemplateManager.GetInstance().HasModelConfiguration(modelType, configVersion);
            if (!isSupport)
            {
                LogHelper.LogInfo(string.Format("[CheckParameterOprate]not support parameter operate:{0}-{1}", modelType, configVersion));
                throw new DeviceServiceException(MessageCodes.NotSupportParameterOperate, "not support parameter operate.");
            }
        }

        /// <summary>
        /// Checks the service registered.
        /// </summary>
        private void CheckServiceRegistered()
        {
            if (!isRegisted)
            {
                throw new InvalidOperationException("device service is not available.");
            }
        }

        /// <summary>
        /// Checks the sn.
        /// </summary>
        /// <param name="sn">The sn.</param>
        private void CheckSn(string sn)
        {
            if (string.IsNullOrEmpty(sn))
            {
                throw new ArgumentNullException("sn");
            }
        }

        /// <summary>
        /// Checks the password.
        /// </summary>
        /// <param name="password">The password.</param>
        private void CheckPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new DeviceAuthorticationExcption(MessageCodes.PasswordError, "password is null or empty.");
            }
        }

        /// <summary>
        /// Checks the device found.
        /// </summary>
        /// <param name="device">The device.</param>
        private void CheckDeviceFound(Device device)
        {
            if (device == null)
            {
                throw new DeviceNotFoundException("device not connected.");
            }
        }
        /// <summary>
        /// Removes the un support parameters.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="template">The template.</param>
        /// <param name="optType">Type of the opt.</param>
        private void RemoveUnSupportParameters(Device device, Template template, OperationType optType)
        {
            List<int> removeLst = new List<int>();

            // Unsupported parameter IDs are collected first and removed after the loop, because
            // removing during the foreach would invalidate the enumerator.
            foreach (ParamBase param in template.Params)
            {
                if (!this.authoritation.IsParamSupported(device.VirtualModelNumber, device.ConfigurationVersion, param.ParamId, optType, param.ParamType))
                {
                    removeLst.Add(param.ParamId);
                }
                // Parameter 4206 is removed whenever the configured face-identify UI is off, even
                // if the permission data allows it. The Contains check avoids queuing the same ID
                // twice.
                if (param.ParamId == 4206)
                {
                    if (!isCanShowFaceIdentifyUI)
                    {
                        if (!removeLst.Contains(param.ParamId))
                        {
                            removeLst.Add(param.ParamId);
                        }
                    }
                }
            }
            // removeLst is never null here; the effective check is the empty count.
            if (removeLst == null || removeLst.Count == 0)
            {
                return;
            }
            removeLst.ForEach(paramId =>
             {
                 template.Params.RemoveParamItem(paramId);
             });

        }

        /// <summary>
        /// Removes the un support parameters.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="template">The template.</param>
        /// <param name="optType">Type of the opt.</param>
        private void RemoveUnSupportParametersEx(Device device, Template template, OperationType optType)
        {
            List<int> removeLst = new List<int>();

            foreach (ParamBase param in template.Params)
            {
                if (!this.authoritation.IsParamSupported(device.VirtualModelNumber, device.ConfigurationVersion, param.ParamId, optType, param.ParamType))
                {
                    removeLst.Add(param.ParamId);
                }
                if (param.ParamId == 4206)
                {
                    if (!isCanShowFaceIdentifyUI)
                    {
                        if (!removeLst.Contains(param.ParamId))
                        {
                            removeLst.Add(param.ParamId);
                        }
                    }
                }
            }
            if (removeLst == null || removeLst.Count == 0)
            {
                return;
            }
            removeLst.ForEach(paramId =>
            {
                template.Params.RemoveParamItem(paramId);
            });

        }

        /// <summary>
        /// Removes the un support parameters.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="optType">Type of the opt.</param>
        private void RemoveUnSupportParameters(Template template, OperationType optType)
        {
            List<int> removeLst = new List<int>();

            foreach (ParamBase param in template.Params)
            {
                // This overload has no device, so support is judged by the model number and
                // configuration version stored in the template itself.
                if (!this.authoritation.IsParamSupported(template.ModelNumber, template.ConfigurationVersion, param.ParamId, optType, param.ParamType))
                {
                    removeLst.Add(param.ParamId);
                }
                if (param.ParamId == 4206)
                {
                    if (!isCanShowFaceIdentifyUI)
                    {
                        if (!removeLst.Contains(param.ParamId))
                        {
                            removeLst.Add(param.ParamId);
                        }
                    }
                }
            }
            if (removeLst == null || removeLst.Count == 0)
            {
                return;
            }
            removeLst.ForEach(paramId =>
            {
                template.Params.RemoveParamItem(paramId);
            });

        }

        /// <summary>
        /// Handles the UsbLinkEvent event of the DeviceManagerScanner control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="UsbLinkChangedEventArgs"/> instance containing the event data.</param>
        private void DeviceManager_UsbLinkEvent(object sender, UsbLinkChangedEventArgs e)
        {
            this.OnUsbLinkChanged(e);
        }

        /// <summary>
        /// Devices the manager_ usb linked error event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="UsbLinkedErrorEventArgs" /> instance containing the event data.</param>
        private void DeviceManager_UsbLinkedErrorEvent(object sender, UsbLinkedErrorEventArgs e)
        {
            this.OnUsbLinkedError(e);
        }

        /// <summary>
        /// Devices the manager_ pre report usb linked event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PreReportUsbLinkedEventArgs" /> instance containing the event data.</param>
        private void DeviceManager_PreReportUsbLinkedEvent(object sender, PreReportUsbLinkedEventArgs e)
        {
            this.OnDevicePreReportUsbLinked(e);
        }
        /// <summary>
        /// Called when [usb link changed].
        /// </summary>
        /// <param name="args">The <see cref="UsbLinkChangedEventArgs"/> instance containing the event data.</param>
        /// <exception cref="System.ArgumentNullException">e</exception>
        private void OnUsbLinkChanged(UsbLinkChangedEventArgs args)
        {
            // The parameter name reported is "e", not "args".
            if (args == null)
            {
                throw new ArgumentNullException("e");
            }

            // Handlers run on the thread the scanner raises its callback on. A handler that throws
            // propagates back into the scanner's callback.
            if (this.UsbLinkChanged != null)
            {
                this.UsbLinkChanged(this, args);
            }
        }

        /// <summary>
        /// Called when [device enum failure].
        /// </summary>
        /// <param name="args">The <see cref="DiskDriveFailureEventArgs" /> instance containing the event data.</param>
        /// <exception cref="System.ArgumentNullException">e</exception>
        private void OnDiskDriveFail(DiskDriveFailureEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("e");
            }
            // Raised from the disk-drive and pre-gather failure paths just before the device is
            // removed from the scanner, so subscribers still see the old device at that moment.
            if (this.DiskDriveFailue != null)
            {
                this.DiskDriveFailue(this, args);
            }
        }

        /// <summary>
        /// Called when [usb linked error].
        /// </summary>
        /// <param name="args">The <see cref="UsbLinkedErrorEventArgs" /> instance containing the event data.</param>
        /// <exception cref="System.ArgumentNullException">e</exception>
        private void OnUsbLinkedError(UsbLinkedErrorEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("e");
            }

            if (this.UsbLinkedError != null)
            {
                this.UsbLinkedError(this, args);
            }
        }
        /// <summary>
        /// Called when [device pre report usb linked].
        /// </summary>
        /// <param name="args">The <see cref="PreReportUsbLinkedEventArgs" /> instance containing the event data.</param>
        /// <exception cref="System.ArgumentNullException">e</exception>
        private void OnDevicePreReportUsbLinked(PreReportUsbLinkedEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("e");
            }

            if (this.PreReportUsbLinked != null)
            {
                this.PreReportUsbLinked(this, args);
            }
        }

        /// <summary>
        /// Registers the logger service.
        /// </summary>
        /// <exception cref="GALTANEX.DeviceService.Exceptions.DeviceServiceException">register logger service failure.</exception>
        private void RegisterLoggerService()
        {
            try
            {
                // logKeepDays must be loaded before ClearLogsBefore runs, because the cutoff is
                // computed from it.
                logKeepDays = GetLogKeepDays();
                this.ClearLogsBefore();
            }
            catch (Exception exc)
            {
                throw new DeviceServiceException(MessageCodes.RegisterLoggerServiceError, "register log service failure.", exc);
            }
        }

        /// <summary>
        /// Clears the old logs.
        /// </summary>
        public void ClearLogsBefore()
        {
            //delete log file
            DateTime now = DateTime.Now;
            // Deletion cutoff is midnight at the start of day (today - logKeepDays + 1), so today
            // counts as one of the kept days. Example: logKeepDays = 15 on the 20th gives a cutoff
            // of the 6th at 00:00, keeping the 6th through the 20th. A value of 0 or less moves
            // the cutoff to tomorrow or later, so every file qualifies for deletion.
            DateTime clearTime = now.Date.AddDays(0 - logKeepDays + 1);
            DirectoryInfo logFolder = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"));
            if (logFolder.Exists == false)
            {
                return;
            }
            LogHelper.LogInfo(string.Format("[ClearLogsBefore] do clear logs before {0}", clearTime.ToString("yyyy-MM-dd")));
            // Files are sorted oldest-first by last write time, so the loop can stop at the first
            // file inside the window. Every file after it is at least as new.
            var matchFiles = logFolder.GetFiles().OrderBy(x => x.LastWriteTime);
            foreach(var file in matchFiles)
            {
                if (file.LastWriteTime >= clearTime)
                {
                    // Everything from here on is newer than the cutoff, so no later file would be
                    // deleted anyway.
                    break;
                }
                LogHelper.LogInfo(string.Format("[ClearLogsBefore] delete log file {0}", file.FullName));
                // A delete failure, such as a file held open by the logger, propagates. During
                // registration RegisterLoggerService wraps it as a DeviceServiceException.
                file.Delete();
            }
        }

        /// <summary>
        /// Loads the command data.
        /// </summary>
        private void LoadCommandData()
        {
            try
            {
                CommandCodeRegistry.GetInstance().EnsureLoaded();
            }
            catch (Exception exc)
            {
                // Load failures are reported under the logger-service error code, with a message
                // saying the command data failed to load.
                throw new DeviceServiceException(MessageCodes.RegisterLoggerServiceError, "load command data failure.", exc);

            }
        }

        public void LoadTemplateData()
        {
        }

        public void SetSDKPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                throw new ArgumentNullException("password");
            this.scanner.SdkPassword = password;
        }

        /// <summary>
        /// Gets the configuration value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        private string GetConfigValue(string key)
        {
            // The configuration is opened as the exe-config of the service DLL next to the
            // application base directory, that is, its ".config" companion. If the DLL itself is
            // absent, every setting reads as empty.
            string configFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GALTANEX.DeviceService.dll");
            if (!File.Exists(configFilePath))
            {
                return string.Empty;
            }
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(configFilePath);
                // A missing key is reported as an empty string rather than an exception. Callers
                // treat empty as "use the default".
                if (!config.AppSettings.Settings.AllKeys.Contains(key))
                {
                    return string.Empty;
                }
                return config.AppSettings.Settings[key].Value;
            }
            catch (ConfigurationErrorsException)
            {
                LogHelper.LogError("[GetConfigValue] LoadJALREVAN.DeviceService.dll.config failed.");
                return string.Empty;
            }

        }
        /// <summary>
        /// Gets whether the config file has value "UseFaceIdectify",it's value should be Bool type.
        /// </summary>
        /// <returns></returns>
        private bool GetCanShowFaceIdentifyUI()
        {
            // The config file is read twice, once to test for a value and once to convert it. A
            // blank or absent value, or one Convert.ToBoolean rejects, yields false.
            if (!string.IsNullOrWhiteSpace(this.GetConfigValue("UseFaceIdectify")))
            {
                try
                {
                    return Convert.ToBoolean(this.GetConfigValue("UseFaceIdectify"));
                }
                catch (Exception exc)
                {
                    LogHelper.LogErrorWithException("[GetCanShowFaceIdentifyUI] JALREVAN.DeviceService.dll.config Setting node UseFaceIdectify value is illegl format.", exc);
                }
            }

            return false;
        }
        /// <summary>
        /// Gets whether the config file has value "LogKeepDays",it's value should be int type.
        /// </summary>
        /// <returns></returns>
        private int GetLogKeepDays()
        {
            // A blank or absent value, or one Convert.ToInt32 rejects, falls back to 15 days. A
            // parsed value is used as-is, with no range check, so zero or negative values reach
            // ClearLogsBefore unchanged.
            if (!string.IsNullOrWhiteSpace(this.GetConfigValue("LogKeepDays")))
            {
                try
                {
                    return Convert.ToInt32(this.GetConfigValue("LogKeepDays"));
                }
                catch (Exception exc)
                {
                    LogHelper.LogErrorWithException("[GetLogKeepDays] JALREVAN.DeviceService.dll.config Setting node GetLogKeepDays value not found or illegl format.", exc);
                }
            }

            // Matches the default set in the field initializer and in the constructor.
            return 15;
        }
        
        /// <summary>
        /// 发送心跳指令
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="heartBeatId"></param>
        /// <returns></returns>
        public int SendHeartbeat(string sn, ulong heartBeatId)
        {
            try
            {
                // FindDeviceBySN still throws on an empty serial number or an unregistered
                // service. That exception is caught below and reported as -1.
                Device device = FindDeviceBySN(sn);
                if (device == null)
                {
                    LogHelper.LogWarning(string.Format("[SendHeartbeat] Send Heartbeat to device {0} failed, device not exist.", sn));
                    // Return codes: -2 when the device is not connected, -1 on any exception,
                    // otherwise the device's own result.
                    return -2;
                }
                return device.SendHeartbeat(heartBeatId);
            }
            catch (Exception exc)
            {
                LogHelper.LogErrorWithException(string.Format("[SendHeartBeat] Send Heartbeat to device {0} failed.", sn), exc);
            }
            return -1;
        }

        /// <summary>
        /// 发送停止心跳指令
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public int SendStopHeartbeat(string sn)
        {
            try
            {
                Device device = FindDeviceBySN(sn);
                if (device == null)
                {
                    LogHelper.LogWarning(string.Format("[SendStopHeartbeat] Send stop Heartbeat to device {0} failed, device not exist.", sn));
                    return -2;
                }
                device.StopHeartbeat();
                // Return codes: 0 on success, -2 when the device is not connected, -1 on any
                // exception.
                return 0;
            }
            catch (Exception exc)
            {
                LogHelper.LogErrorWithException(string.Format("[SendStopHeartbeat] Send stop Heartbeat to device {0} failed.", sn), exc);
            }
            return -1;
        }
        #endregion
    }
}
