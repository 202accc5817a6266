/*
 * Connects a host process to the DeviceService singleton for USB-linked devices identified by
 * serial number. It stores the host's status callbacks, listens for link events to keep a local
 * SN-to-Device map, and offers operations such as user-info writes, template pushes and reads,
 * firmware copies and data gathering. Most operations branch on the device's mode: in setting mode
 * they send commands through DeviceService, and in disk mode they copy files onto the device's
 * mounted volume. Firmware and gather tasks for setting-mode devices go into two bounded queues,
 * whose consumer loops start in RegisterCallback, get a disk drive for the device and then take
 * the disk-mode path. Results reach the host as status codes and through the stored callbacks,
 * each report kind tagged by its own OptFlag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using GALTANEX.DeviceService;
using GALTANEX.DeviceService.Exceptions;
using GALTANEX.DeviceService.Extensions;
using GALTANEX.DeviceService.Extensions.DeviceDriver;
using GALTANEX.DeviceService.Extensions.SerializerOperation;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.Model.Authority;
using JsonSerialization;
using log4net;
using Logging;
using JALREVAN.StructInfo;
using JALREVAN.WsJalrevanG10.Commom;


namespace JALREVAN.WsJalrevanService
{
    // Aliased here: GALTANEX.DeviceService holds a namespace AppLogger and a DiskHelper of its own.
    using AppLogger = Logging.AppLogger;
    using DiskHelper = JALREVAN.WsJalrevanG10.Commom.DiskHelper;

    /// <summary>
    /// 通信服务入口
    /// </summary>
    public class JalrevanDeviceManager : IDisposable
    {
        #region 回调指针
        public delegate void PortStatusCallback(PortStatusInfo pPortStatus);
        /// <summary>
        /// 设备链接状态变化回调
        /// </summary>
        private PortStatusCallback pDwsConnectCallBack = null;
        /// <summary>
        /// Invoked by ReportTerminalLinkState on every link change and by ReportTerminalState for
        /// link errors and pre-link notices. The State field carries a DeviceLinkedStateCodes value
        /// in the first case and a TaskExecutedStatusCodes value in the second.
        /// </summary>
        public delegate void TerminalStatusCallback(TerminalStatusInfo pTerminalStatus);
        /// <summary>
        /// 设备端口状态变化回调
        /// </summary>
        private TerminalStatusCallback pTerminalStatusCallback = null;
        /// <summary>
        /// Invoked through ReportWpStatus: once with TaskExecuting when SetTaskWpInfo starts, and
        /// again with a final state when it ends.
        /// </summary>
        public delegate void ExecTaskWpStatusCallback(ExecWpStatusInfo pExecStatus);
        /// <summary>
        /// 写频设置状态上报
        /// </summary>
        private ExecTaskWpStatusCallback pExecTaskWpStatusCallBack = null;
        /// <summary>
        /// Invoked through ReportFwStatus, including the repeated progress reports raised while
        /// CopyFirmwarePackage copies a package.
        /// </summary>
        public delegate void ExecTaskFwStatusCallback(ExecFwStatusInfo pExecStatus);
        /// <summary>
        /// 固件升级状态上报
        /// </summary>
        private ExecTaskFwStatusCallback pExecTaskFwStatusCallBack = null;
        /// <summary>
        /// Unlike the other callbacks this one returns an int. ReportGaStatus reads it, and when
        /// the host answers GatherDiskDisconnect it sends the same status a second time with that
        /// code as ErrMsg.
        /// </summary>
        public delegate int ExecTaskGaStatusCallback(ExecGaStatusInfo pExecStatus);
        /// <summary>
        /// 阅读器数据采集状态上报
        /// </summary>
        private ExecTaskGaStatusCallback pExecTaskGaStatusCallBack = null;
        public delegate bool AllowUsePortCallback(string portType, string portName);
        /// <summary>
        /// 无端口使用回调函数
        /// </summary>
        private AllowUsePortCallback pAllowUsePortCallback = null;
        /// <summary>
        /// Invoked through ReportReadStatus; on a successful read the Path field holds the copied
        /// template file.
        /// </summary>
        public delegate void ExecTaskReadStatusCallback(ExecReadStatusInfo pExecStatus);
        /// <summary>
        /// 阅读器数据拉取状态上报
        /// </summary>
        private ExecTaskReadStatusCallback pExecTaskReadStatusCallBack = null;
        /// <summary>
        /// Invoked through ReportPushFileStatus for both template formats and both device modes.
        /// </summary>
        public delegate void ExecTaskPushFileStatusCallback(ExecPushFileStatusInfo pExecStatus);
        /// <summary>
        /// 文件下发状态上报
        /// </summary>
        private ExecTaskPushFileStatusCallback pExecTaskPushFileStatusCallBack = null;

        #endregion
        /// <summary>
        /// Guards StartPortService against attaching the DeviceService event handlers twice;
        /// ClosePortService clears it again.
        /// </summary>
        private bool m_bServiceStart = false;
        /// <summary>
        /// sn对应的数据记录
        /// </summary>
        private ConcurrentDictionary<string, Device> m_cdDevs = null;
        /// <summary>
        /// Firmware tasks for setting-mode devices. Each task is paired with the Device object seen
        /// when it was queued, so the consumer can compare that Guid with the current record and
        /// drop tasks left over from an earlier connection.
        /// </summary>
        private readonly BlockingCollection<Tuple<TaskFwInfo, Device>> m_bcFWTask;
        /// <summary>
        /// 接口文件临时存放目录
        /// </summary>
        private string m_strTempDir = "";
        /// <summary>
        /// Gather tasks for setting-mode devices, paired with the Device seen at enqueue time and
        /// drained by ConsumerDeviceGATaskBlock.
        /// </summary>
        private readonly BlockingCollection<Tuple<TaskGaInfo, Device>> m_bcGATask;

        /// <summary>
        /// Resolves on demand the folder that holds the generated CPS template XML files, creating
        /// it on first use and caching the path in m_strTempDir.
        /// </summary>
        private string TempDir
        {
            get
            {
                // An empty cache, as set by the constructor, triggers the directory check; later
                // reads return the cached path without touching the disk.
                if (String.IsNullOrWhiteSpace(m_strTempDir))
                {
                    string strDataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data\\cpstemplate");
                    if (!Directory.Exists(strDataFile))
                    {
                        Directory.CreateDirectory(strDataFile);
                    }

                    m_strTempDir = strDataFile;
                }

                return m_strTempDir;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public JalrevanDeviceManager()
        {
            m_strTempDir = "";
            m_cdDevs = new ConcurrentDictionary<string, Device>();

            // Bounded to 20 entries: once 20 tasks are waiting, Add in SetTaskFwInfo or
            // SetTaskGaInfo blocks its caller until a consumer takes one. The consumers start only
            // in RegisterCallback, so tasks queued before then wait.
            m_bcFWTask = new BlockingCollection<Tuple<TaskFwInfo, Device>>(20);
            m_bcGATask = new BlockingCollection<Tuple<TaskGaInfo, Device>>(20);
            // Logging and the file helper are set up here, before any callback or device event can
            // fire.
            InitLog();
            FileOperateEx.Init();
        }

        /// <summary>
        /// 注册回调函数接口
        /// </summary>
        /// <param name="portStatusCallback">链接状态变化回调</param>
        /// <param name="terminalStatusCallback">终端状态变化回调</param>
        /// <param name="execTaskWpStatusCallback">编码任务状态变化回调</param>
        /// <param name="execTaskFwStatusCallback">升级任务状态变化回调</param>
        /// <param name="execTaskGaStatusCallback">采集任务状态变化回调</param>
        /// <param name="allowUsePortCallback">端口使用回调函数</param> 
        /// <param name="execTaskReadStatusCallback">终端数据拉取任务变化回调函数</param>
        /// <param name="execTaskPushFileStatusCallback">文件下发任务变化回调函数</param>
        public void RegisterCallback(PortStatusCallback portStatusCallback,
            TerminalStatusCallback terminalStatusCallback,
            ExecTaskWpStatusCallback execTaskWpStatusCallback,
            ExecTaskFwStatusCallback execTaskFwStatusCallback,
            ExecTaskGaStatusCallback execTaskGaStatusCallback,
            AllowUsePortCallback allowUsePortCallback,
            ExecTaskReadStatusCallback execTaskReadStatusCallback,
            ExecTaskPushFileStatusCallback execTaskPushFileStatusCallback
        )
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            AppLogger.LogInfo(string.Format("Version No: V{0}.{1}.{2:D2}.{3:D3}",
                version.Major, version.Minor, version.Build, version.Revision));

            AppLogger.LogInfo("[RegisterCallback] Regist Service ----------begin----------");
            // The callbacks are stored before the monitor, the consumers and the port service
            // start, so the first link events and task reports already find them set.
            pDwsConnectCallBack = portStatusCallback;
            pTerminalStatusCallback = terminalStatusCallback;
            pExecTaskWpStatusCallBack = execTaskWpStatusCallback;
            pExecTaskFwStatusCallBack = execTaskFwStatusCallback;
            pExecTaskGaStatusCallBack = execTaskGaStatusCallback;
            pAllowUsePortCallback = allowUsePortCallback;
            pExecTaskReadStatusCallBack = execTaskReadStatusCallback;
            pExecTaskPushFileStatusCallBack = execTaskPushFileStatusCallback;

            // Start order is port monitor, then the firmware and gather consumer loops, then the
            // device service whose events fill m_cdDevs. Each call to this method starts another
            // pair of consumer loops.
            GatherPortManager.Instance.StartMonitor();
            RunFWTask();
            RunGATask();
            StartPortService();

            AppLogger.LogInfo("[RegisterCallback] Regist Service ----------end----------");
        }

        /// <summary>
        /// 设置排优先级的端口
        /// </summary>
        /// <param name="ports"></param>
        public void SetPriorityPorts(List<string> ports)
        {
            // Passed to GatherPortManager unchanged. The port keys this class registers there have
            // the hub-port form, for example 1-3.
            GatherPortManager.Instance.SetPortPriorityLevel(ports);
        }

        /// <summary>
        /// 写警员信息文件
        /// </summary>
        /// <param name="sn">设备sn号</param>
        /// <param name="filePath">警员数据文件路径</param>
        /// <returns>状态码，0表示成功</returns>
        public int SetZFYInfoOnFile(string sn, string filePath)
        {
            // Copies a ready-made file onto a disk-mode device's volume; setting-mode devices are
            // refused. Any exception outside the inner handlers, including one from logging, ends
            // in SetZFYFailure through the outer catch.
            try
            {
                AppLogger.LogInfo(
                    $"[SetZFYInfoOnFile] Device:{GetDeviceLogStr(sn)} set police info ----------begin----------");
                var device = GetDevice(sn);

                if (device == null)
                {
                    AppLogger.LogWarning(
                        $"[SetZFYInfoOnFile] Device:{GetDeviceLogStr(sn)} set police info failure,device not exist.");
                    return TaskExecutedStatusCodes.SetZFYNotFoundDevice;
                }

                // Only disk mode is served here. The else branch returns a not-supported code and
                // queues nothing.
                if (device.DeviceMode == DeviceMode.DiskMode)
                {
                    // 如果设备处于编程模式，直接是写U盘
                    var diskDrive = device.DiskVolumePhysicalPath;
                    // A disk-mode device whose volume path is still unknown is treated as still
                    // entering disk mode, and the caller gets that code.
                    if (string.IsNullOrEmpty(diskDrive))
                    {
                        AppLogger.LogError(
                            $"[SetZFYInfoOnFile] Device:{GetDeviceLogStr(sn)} set police info failure,disk drive is null or empty.");

                        return TaskExecutedStatusCodes.DeviceIsEnteringDiskMode;
                    }

                    try
                    {
                        var fileName = Path.GetFileName(filePath);
                        // Any old copy and its .bak are removed first, so the new file is written
                        // fresh under the same names.
                        FileOperateEx.DeleteFileExWithoutException(diskDrive, fileName);
                        FileOperateEx.DeleteFileExWithoutException(diskDrive, fileName + ".bak");
                        // The file keeps its own name on the volume: for input C:\x\info.xml the
                        // device gets info.xml and then info.xml.bak.
                        var sucessed = FileOperateEx.CopyDataToUSBDisk(diskDrive, filePath, fileName);
                        if (sucessed)
                        {
                            AppLogger.LogInfo(
                                $"[SetZFYInfoOnFile] Device:{GetDeviceLogStr(sn)} copy file {fileName} to disk success.");
                            // The .bak copy is written only after the main copy succeeds. A failed
                            // .bak copy is only logged, and the method still returns 0.
                            var sucessed2 = FileOperateEx.CopyDataToUSBDisk(diskDrive, filePath, fileName + ".bak");

                            AppLogger.LogInfo(
                                $"[SetZFYInfoOnFile] Device:{GetDeviceLogStr(sn)} copy file {fileName + ".bak"} to disk  {(sucessed2 ? "success" : "failed")}.");
                            AppLogger.LogInfo(
                                $"[SetZFYInfoOnFile] Device:{GetDeviceLogStr(sn)} set police info success.");
                            return 0;
                        }
                        else
                        {
                            AppLogger.LogWarning(
                                $"[SetZFYInfoOnFile] Device:{GetDeviceLogStr(sn)} set police info failure,ensure disk available.");
                            return TaskExecutedStatusCodes.CopyZFYInfoToDeviceFailed;
                        }
                    }
                    catch (UnauthorizedAccessException uaex)
                    {
                        // Access denial, other IO errors and anything else map to three distinct
                        // codes, so the host can tell them apart.
                        AppLogger.LogError(
                            $"[SetZFYInfoOnFile] Device:{GetDeviceLogStr(sn)} set police info failure:{uaex.ToString()}");
                        return TaskExecutedStatusCodes.CopyZFYInfoToDeviceAccessDenie;
                    }
                    catch (IOException ioex)
                    {
                        AppLogger.LogError(
                            $"[SetZFYInfoOnFile] Device:{GetDeviceLogStr(sn)} set police info failure:{ioex.ToString()}");
                        return TaskExecutedStatusCodes.CopyZFYInfoToDeviceIoException;
                    }
                    catch (Exception ex)
                    {
                        AppLogger.LogError(
                            $"[SetZFYInfoOnFile] Device:{GetDeviceLogStr(sn)} set police info failure:{ex.ToString()}");
                        return TaskExecutedStatusCodes.SetZFYFailure;
                    }
                }
                else
                {
                    // 如果不是编程态
                    AppLogger.LogInfo(
                        $"[SetZFYInfoOnFile] Add device:{GetDeviceLogStr(sn)} to blockingcollection.");
                    // Nothing is queued here, whatever the log text says; the caller receives the
                    // not-supported-in-setting-mode code.
                    return TaskExecutedStatusCodes.CopyZFYInfoToDeviceNotSupportOnSettingMode;
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[SetZFYInfoOnFile] Device:{GetDeviceLogStr(sn)} set police info failure:{ex.ToString()}.");
                return TaskExecutedStatusCodes.SetZFYFailure;
            }
        }

        /// <summary>
        /// 设置SDK访问密码
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool SetSDKPassword(string password)
        {
            // Empty input throws instead of returning false. Any non-empty password is passed on,
            // and the method returns true unless DeviceService throws.
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException(nameof(password));
            }

            DeviceService.Instance.SetSDKPassword(password);

            return true;
        }

        /// <summary>
        /// 下发警员信息
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="zfyInfo"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public int SetZFYInfo(string sn, ZFYInfo zfyInfo, string password)
        {
            // A blank sn or password throws ArgumentNullException to the caller instead of
            // producing a status code.
            if (string.IsNullOrEmpty(sn))
            {
                throw new ArgumentNullException(nameof(sn));
            }

            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException(nameof(password));
            }

            // The host-facing ZFYInfo is copied field by field into the ZFYUserInfo model that
            // DeviceService accepts, POC and DEM credentials included.
            var userInfo = new ZFYUserInfo();
            userInfo.UserName = zfyInfo.UserName;
            userInfo.UserNo = zfyInfo.UserNo;
            userInfo.UnitName = zfyInfo.UnitName;
            userInfo.UnitNo = zfyInfo.UnitNo;
            userInfo.PocUserName = zfyInfo.PocUserName;
            userInfo.PocPassword = zfyInfo.PocPassword;
            userInfo.DemUserName = zfyInfo.DemUserName;
            userInfo.DemPassword = zfyInfo.DemPassword;
            userInfo.DemDomain = zfyInfo.DemDomain;
            var device = GetDevice(sn);
            if (device == null)
            {
                AppLogger.LogWarning(
                    $"[SetZFYInfo] Device:{GetDeviceLogStr(sn)} set police info failure,device not exist.");
                return TaskExecutedStatusCodes.SetZFYNotFoundDevice;
            }

            // Disk mode goes through one command per field. Setting mode goes through
            // DeviceService.SetZFYInfo with the password.
            if (device.DeviceMode == DeviceMode.DiskMode)
            {
                // A device still moving from setting to disk mode, or one without a mounted
                // volume, gets the retry code and nothing is sent to it.
                if (device.ModeChangeStatus == ModeChangeStatus.SettingMode2DiskMode ||
                    string.IsNullOrWhiteSpace(device.DiskVolumePhysicalPath))
                {
                    AppLogger.LogError($"[SetZFYInfo] Device:{GetDeviceLogStr(sn)} send ZFYInfo failed, now device is " +
                                       $"entering disk mode, please retry after ten seconds later  .");
                    return TaskExecutedStatusCodes.DeviceIsEnteringDiskMode;
                }

                // 如果设备处于编程模式，直接是写U盘
                AppLogger.LogInfo(
                    $"[SetZFYInfo] Device:{GetDeviceLogStr(sn)} send ZFYInfo on disk mode.");
                // SendZFYInfoInDiskMode stops at the first command that fails, so a false result
                // can leave earlier fields already on the device.
                var sucessd = SendZFYInfoInDiskMode(sn, userInfo);
                if (sucessd)
                {
                    // 删除旧的ids.xml文件
                    FileOperateEx.DeleteFileExWithoutException(device.DiskVolumePhysicalPath,
                        "ids.xml");
                    FileOperateEx.DeleteFileExWithoutException(device.DiskVolumePhysicalPath,
                        "ids.xml.bak");
                }

                if (!sucessd)
                {
                    return TaskExecutedStatusCodes.DiskModeForbiddenSetZFY;
                }

                return TaskExecutedStatusCodes.SetZFYSuccess;
            }

            try
            {
                // The specific exception types are caught before DeviceServiceException and
                // Exception. Authentication failures are split into wrong password and other login
                // failures.
                DeviceService.Instance.SetZFYInfo(sn, userInfo, password);
                AppLogger.LogInfo(
                    $"[SetZFYInfo] Device:{GetDeviceLogStr(sn)} send ZFYInfo  userno={userInfo.UserNo}, username={userInfo.UserName} .");
                return TaskExecutedStatusCodes.SetZFYSuccess;
            }
            catch (DeviceNotFoundException ex)
            {
                AppLogger.LogError(
                    $"[SetZFYInfo] Device:{GetDeviceLogStr(sn)} Set ZFY Info failure:{ex.ToString()}.");
                return TaskExecutedStatusCodes.SetZFYNotFoundDevice;
            }
            catch (DeviceAuthorticationExcption ex2)
            {
                AppLogger.LogError(
                    $"[SetZFYInfo] Device:{GetDeviceLogStr(sn)} Set ZFY Infon failure:{ex2.ToString()}.");

                if (ex2.ErrorCode == MessageCodes.PasswordError)
                {
                    return TaskExecutedStatusCodes.PasswordError;
                }

                return TaskExecutedStatusCodes.SetZFYLoginFailure;
            }
            catch (DeviceServiceException ex3)
            {
                AppLogger.LogError(
                    $"[SetZFYInfo] Device:{GetDeviceLogStr(sn)} Set ZFY info failure:{ex3.ToString()}.");
                // Three service error codes get their own status; any other DeviceServiceException
                // is reported as a communication failure.
                if (ex3.ErrorCode == MessageCodes.DiskModeNotSupportSetting)
                {
                    return TaskExecutedStatusCodes.DiskModeForbiddenSetZFY;
                }

                if (ex3.ErrorCode == MessageCodes.UserNameLengthTooLong)
                {
                    return TaskExecutedStatusCodes.UserNameTooLong;
                }

                if (ex3.ErrorCode == MessageCodes.UserNoLengthTooLong)
                {
                    return TaskExecutedStatusCodes.UserNoTooLong;
                }

                return TaskExecutedStatusCodes.SetZFYFailureCommunicationFailure;
            }
            catch (Exception ex4)
            {
                AppLogger.LogError(
                    $"[SetZFYInfo] Device:{GetDeviceLogStr(sn)} Set ZFY info failure:{ex4.ToString()}.");
                return TaskExecutedStatusCodes.SetZFYFailure;
            }
        }

        /// <summary>
        /// Sends the eight user fields as separate commands in a fixed order: user number, user
        /// name, unit number, unit name, POC user and password, then DEM user, password and domain.
        /// Each step runs only if every earlier one returned true, so one failure skips all later
        /// fields.
        /// </summary>
        private bool SendZFYInfoInDiskMode(string sn, ZFYUserInfo userInfo)
        {
            // The user number is always sent and logged. The later fields are sent even when empty
            // but are logged only when they have a value.
            var succ = DeviceService.Instance.SendUserIdCommand(sn, userInfo.UserNo);
            AppLogger.LogInfo(
                $"[SendZFYInfoInDiskMode] Device:{GetDeviceLogStr(sn)} disk send UserNo:{userInfo.UserNo} " +
                $"{(succ ? "successed" : "failed")}.");
            if (succ)
            {
                succ = DeviceService.Instance.SendUserNameCommand(sn, userInfo.UserName);
                if (!string.IsNullOrEmpty(userInfo.UserName))
                {
                    AppLogger.LogInfo(
                        $"[SendZFYInfoInDiskMode] Device:{GetDeviceLogStr(sn)} disk send UserName:{userInfo.UserName} " +
                        $"{(succ ? "successed" : "failed")}.");
                }
            }

            if (succ)
            {
                succ = DeviceService.Instance.SendUnitIdCommand(sn, userInfo.UnitNo);
                if (!string.IsNullOrEmpty(userInfo.UnitNo))
                {
                    AppLogger.LogInfo(
                        $"[SendZFYInfoInDiskMode] Device:{GetDeviceLogStr(sn)} disk send UnitNo:{userInfo.UnitNo} " +
                        $"{(succ ? "successed" : "failed")}.");
                }
            }

            if (succ)
            {
                succ = DeviceService.Instance.SendUnitNameCommand(sn, userInfo.UnitName);
                if (!string.IsNullOrEmpty(userInfo.UnitName))
                {
                    AppLogger.LogInfo(
                        $"[SendZFYInfoInDiskMode] Device:{GetDeviceLogStr(sn)} disk send UnitName:{userInfo.UnitName} " +
                        $"{(succ ? "successed" : "failed")}.");
                }
            }

            if (succ)
            {
                succ = DeviceService.Instance.SendPocUserNameCommand(sn, userInfo.PocUserName);
                if (!string.IsNullOrEmpty(userInfo.PocUserName))
                {
                    AppLogger.LogInfo(
                        $"[SendZFYInfoInDiskMode] Device:{GetDeviceLogStr(sn)} disk send PocUserName:{userInfo.PocUserName} " +
                        $"{(succ ? "successed" : "failed")}.");
                }
            }

            if (succ)
            {
                succ = DeviceService.Instance.SendPocPasswordCommand(sn, userInfo.PocPassword);
                if (!string.IsNullOrEmpty(userInfo.PocPassword))
                {
                    // Passwords are masked in the log; only whether the command succeeded is
                    // recorded.
                    AppLogger.LogInfo(
                        $"[SendZFYInfoInDiskMode] Device:{GetDeviceLogStr(sn)} disk send PocPassword:****** " +
                        $"{(succ ? "successed" : "failed")}.");
                }
            }


            if (succ)
            {
                succ = DeviceService.Instance.SendDemUserNameCommand(sn, userInfo.DemUserName);
                if (!string.IsNullOrEmpty(userInfo.DemUserName))
                {
                    AppLogger.LogInfo(
                        $"[SendZFYInfoInDiskMode] Device:{GetDeviceLogStr(sn)} disk send DemUserName:{userInfo.DemUserName} " +
                        $"{(succ ? "successed" : "failed")}.");
                }
            }

            if (succ)
            {
                succ = DeviceService.Instance.SendDemPasswordCommand(sn, userInfo.DemPassword);
                if (!string.IsNullOrEmpty(userInfo.DemPassword))
                {
                    AppLogger.LogInfo(
                        $"[SendZFYInfoInDiskMode] Device:{GetDeviceLogStr(sn)} disk send DemPassword:****** " +
                        $"{(succ ? "successed" : "failed")}.");
                }
            }

            if (succ)
            {
                succ = DeviceService.Instance.SendDemDomainCommand(sn, userInfo.DemDomain);
                if (!string.IsNullOrEmpty(userInfo.DemDomain))
                {
                    AppLogger.LogInfo(
                        $"[SendZFYInfoInDiskMode] Device:{GetDeviceLogStr(sn)} disk send DemDomain:{userInfo.DemDomain} " +
                        $"{(succ ? "successed" : "failed")}.");
                }
            }

            AppLogger.LogInfo(
                $"[SendZFYInfoInDiskMode] Device:{GetDeviceLogStr(sn)} send zfyInfo in disk mode end, status: {(succ ? "successed" : "failed")} .");

            return succ;
        }


        /// <summary>
        /// Returns the user info read in setting mode, or default(ZFYInfo) on any failure with
        /// errorCode set to the reason. errorCode is left as the caller passed it on success and
        /// when DeviceService returns null.
        /// </summary>
        public ZFYInfo GetZFYInfo(string sn, string password, ref int errorCode)
        {
            if (string.IsNullOrEmpty(sn))
            {
                throw new ArgumentNullException(nameof(sn));
            }

            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException(nameof(password));
            }

            try
            {
                var userInfo = DeviceService.Instance.GetZFYInfo(sn, password);
                if (userInfo == null)
                {
                    return default(ZFYInfo);
                }

                // Only the user and unit names and numbers are copied back; the POC and DEM fields
                // of the result stay at their defaults.
                var result = new ZFYInfo();
                result.UserNo = userInfo.UserNo;
                result.UserName = userInfo.UserName;
                result.UnitName = userInfo.UnitName;
                result.UnitNo = userInfo.UnitNo;
                return result;
            }
            catch (DeviceNotFoundException ex)
            {
                AppLogger.LogError(
                    $"[GetZFYInfo] Device:{GetDeviceLogStr(sn)} get ZFY info failure:{ex.ToString()}.");
                errorCode = TaskExecutedStatusCodes.ReadZFYNotFoundDevice;
            }
            catch (DeviceAuthorticationExcption ex2)
            {
                AppLogger.LogError(
                    $"[GetZFYInfo] Device:{GetDeviceLogStr(sn)} get ZFY info failure:{ex2.ToString()}.");
                if (ex2.ErrorCode == MessageCodes.PasswordError)
                {
                    errorCode = TaskExecutedStatusCodes.PasswordError;
                }
                else
                {
                    errorCode = TaskExecutedStatusCodes.ReadZFYLoginFailure;
                }
            }
            catch (DeviceServiceException ex3)
            {
                AppLogger.LogError(
                    $"[GetZFYInfo] Device:{GetDeviceLogStr(sn)} get ZFY info failure:{ex3.ToString()}.");
                if (ex3.ErrorCode == MessageCodes.DiskModeNotSupportSetting)
                {
                    errorCode = TaskExecutedStatusCodes.DiskModeForbiddenReadZFY;
                }
                else
                {
                    errorCode = TaskExecutedStatusCodes.ReadZFYFailureCommunicationFailure;
                }
            }
            catch (Exception ex4)
            {
                AppLogger.LogError(
                    $"[GetZFYInfo] Device:{GetDeviceLogStr(sn)} get ZFY info failure:{ex4.ToString()}.");
                errorCode = TaskExecutedStatusCodes.ReadZFYFailure;
            }

            return default(ZFYInfo);
        }


        /// <summary>
        /// 下发视频数字签名的私钥文件
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="keyPath"></param>
        /// <returns></returns>
        public int SendVideoDigitalSignatureKey(string sn, string keyPath)
        {
            // Blank arguments throw. Every failure inside PushFile is logged and collapsed into
            // SendKeyFailure.
            if (string.IsNullOrEmpty(sn))
            {
                throw new ArgumentNullException(nameof(sn));
            }

            if (string.IsNullOrEmpty(keyPath))
            {
                throw new ArgumentNullException(nameof(keyPath));
            }
           
            try
            {
                // Success is taken to mean that PushFile returned without throwing.
                DeviceService.Instance.PushFile(sn, keyPath, "", 0);
                return TaskExecutedStatusCodes.SendKeySuccess;
            }
            catch (Exception ex)
            {
                AppLogger.LogError($"[SendVideoDigitalSignatureKey] Device:{GetDeviceLogStr(sn)} send video digital signature key failure:{ex.ToString()}.");
                return TaskExecutedStatusCodes.SendKeyFailure;
            }
        }


        /// <summary>
        /// 获取终端端口信息
        /// </summary>
        /// <param name="pInfo">查询端口返回信息</param>
        /// <param name="length">端口数量</param>
        /// <returns></returns>
        public bool GetPortInfo(ref QueryPortInfo[] pInfo, ref int length)
        {
            // length works both ways: on entry it is the number of slots the caller allocated in
            // pInfo, on return the number of slots filled.
            AppLogger.LogDebug("[GetPortInfo] Get device port info ----------begin----------");

            try
            {
                int i = 0;
                // Iterates a snapshot of the device map, so devices linking or unlinking during
                // the loop do not disturb it; entry order is whatever the dictionary yields. With
                // length 4 and two linked devices, two slots are filled and length becomes 2.
                foreach (var keyValue in m_cdDevs.ToArray())
                {
                    // Stops at the caller's capacity and leaves further devices out without error.
                    // A pInfo shorter than length throws IndexOutOfRangeException, which the catch
                    // turns into false.
                    if (i >= length) break;

                    var device = keyValue.Value;
                    pInfo[i].Model = device.ModelNumber;
                    // Port names take the hub-port form, so hub 1 port 3 gives 1-3. This matches
                    // the keys given to GatherPortManager.
                    pInfo[i].PortName = device.HubIndex + "-" + device.PortIndex;
                    // PortType is always 1, here and in the terminal status reports.
                    pInfo[i].PortType = "1";
                    pInfo[i].TEI = device.SN;
                    i++;
                }

                length = i;
                AppLogger.LogDebug("[GetPortInfo] Get device port info ----------end----------");
                return true;
            }
            catch (Exception ex)
            {
                AppLogger.LogError($"[GetPortInfo] Get device port info failed:{ex.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// 获取设备模式
        /// </summary>
        /// <param name="sn"></param>
        /// <returns>0 setting mode,
        /// 1 disk mode
        /// -1 device not exist
        /// </returns>
        public int GetDeviceMode(string sn)
        {
            // The mode is read from DeviceService's current record, not from m_cdDevs.
            var device = GetDevice(sn);
            if (device == null)
            {
                return -1;
            }

            return (int) device.DeviceMode;
        }


        /// <summary>
        /// 启动设备服务
        /// </summary>
        public bool StartPortService()
        {
            // Returns true at once when already started, so repeated calls keep a single set of
            // event subscriptions.
            if (m_bServiceStart)
            {
                return true;
            }

            m_bServiceStart = true;

            // The handlers are attached before RegisterDeviceService, so every link event from
            // registration onward reaches them.
            DeviceService.Instance.UsbLinkChanged += OnUsbLinkChanged;
            DeviceService.Instance.UsbLinkedError += OnUsbLinkedError;
            DeviceService.Instance.PreReportUsbLinked += OnUsbLinkedPreReport;

            try
            {
                // Registers as Admin with an empty second argument. On failure the flag is reset,
                // so a later call tries again.
                DeviceService.Instance.RegisterDeviceService(UserType.Admin, "");
            }
            catch (Exception ex)
            {
                m_bServiceStart = false;
                AppLogger.LogError(
                    $"[StartPortService]Start device service failed:{ex.ToString()}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 关闭设备服务
        /// </summary>
        public void ClosePortService()
        {
            // Detaches the link-changed and link-error handlers and clears the started flag;
            // nothing else is torn down here.
            if (m_bServiceStart)
            {
                DeviceService.Instance.UsbLinkChanged -= OnUsbLinkChanged;
                DeviceService.Instance.UsbLinkedError -= OnUsbLinkedError;

                m_bServiceStart = false;
            }
        }

        /// <summary>
        /// 设置设备端时间
        /// </summary>
        /// <param name="sn"> 设备sn号</param>
        /// <param name="dt">时间</param>
        /// <returns></returns>
        public bool SetDeviceTime(string sn, DateTime dt)
        {
            var result = false;
            // The device must be in this object's link map and also known to DeviceService; a
            // missing entry in either gives false.
            if (m_cdDevs.ContainsKey(sn))
            {
                var device = GetDevice(sn);
                try
                {
                    if (device == null)
                    {
                        return false;
                    }

                    // A disk-mode device is reported as set without any command being sent.
                    if (device.DeviceMode == DeviceMode.DiskMode)
                    {
                        return true;
                    }

                    result = DeviceService.Instance.SetDeviceDateTime(sn, dt);
                }
                catch (Exception ex)
                {
                    AppLogger.LogError(
                        $"[SetDeviceTime] Device:{GetDeviceLogStr(sn)} set time failure:{ex.ToString()}");
                }
            }
            else
            {
                AppLogger.LogError(
                    $"[SetDeviceTime] Device:{GetDeviceLogStr(sn)} set time failure,device not exist.");
            }

            return result;
        }

        /// <summary>
        /// 获取设备使用状态信息
        /// </summary>
        /// <param name="sn">设备sn号</param>
        /// <returns>0，非编码使用状态，1,编码使用状态</returns>
        public int GetDeviceUsingMode(string sn)
        {
            // 0 is also the answer for unknown devices, disk-mode devices and errors, so these
            // cases look the same as a real 0 to the caller.
            if (m_cdDevs.ContainsKey(sn))
            {
                var device = GetDevice(sn);
                try
                {
                    if (device != null && device.DeviceMode == DeviceMode.SettingMode)
                    {
                        return DeviceService.Instance.GetDeviceUsingMode(sn);
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.LogError(
                        $"[GetDeviceUsingMode] Device:{GetDeviceLogStr(sn)} get device using mode failure:{ex.ToString()}");
                }
            }
            else
            {
                AppLogger.LogError(
                    $"[GetDeviceUsingMode] Device:{GetDeviceLogStr(sn)} get device using mode failure,device not exist.");
            }

            return 0;
        }

        /// <summary>
        /// 混合模式下禁止业务操作
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public bool DisableBussinessInMixedMode(string sn)
        {
            // Only setting-mode devices are asked; unknown, disk-mode or failing devices give
            // false.
            if (m_cdDevs.ContainsKey(sn))
            {
                var device = GetDevice(sn);
                try
                {
                    if (device != null && device.DeviceMode == DeviceMode.SettingMode)
                    {
                        return DeviceService.Instance.DisableBussinessInMixedMode(sn);
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.LogError(
                        $"[DisableBussinessInMixedMode] Device:{GetDeviceLogStr(sn)} function  failure:{ex.ToString()}");
                }
            }
            else
            {
                AppLogger.LogError(
                    $"[DisableBussinessInMixedMode] Device:{GetDeviceLogStr(sn)} get device using mode failure,device not exist.");
            }

            return false;
        }

        public int GetDeviceInfo(string sn, string account, string pwd, out DeviceInfo deviceInfo)
        {
            // deviceInfo starts from its default, so any early return or exception leaves it
            // unfilled or partly filled.
            deviceInfo = default(DeviceInfo);

            try
            {
                var device = GetDevice(sn);
                if (device == null)
                {
                    return TaskExecutedStatusCodes.ReadDeviceInfoDeviceNotFound;
                }

                // In setting mode the record is refreshed from the device using pwd, which can
                // raise the authentication exceptions caught below. In disk mode the cached record
                // is used as it is.
                if (device.DeviceMode == DeviceMode.SettingMode)
                {
                    AppLogger.LogDebug(
                        $"[GetDeviceInfo] get device:{GetDeviceLogStr(sn)} info. *************start");
                    device = DeviceService.Instance.GetDeviceInfo(sn, pwd);
                    AppLogger.LogDebug($"[GetDeviceInfo] get device:{GetDeviceLogStr(sn)} info. **************end");
                }

                deviceInfo.Owner = device.UserName;
                deviceInfo.PSN = device.UserId;
                deviceInfo.Unit = device.UnitName;
                deviceInfo.UnitNo = device.UnitId;
                deviceInfo.SWVersion = device.HostVersion;
                deviceInfo.DeviceAlias = device.DeviceAlias;

                // Setting-mode values come from the refreshed record. In disk mode battery and
                // capacities are queried one at a time, and failed queries give -1 for battery and
                // 0 for capacity, which become the strings -1 and 0M.
                if (device.DeviceMode == DeviceMode.SettingMode)
                {
                    deviceInfo.BatteryEnergy = device.BatteryEnergy + "";
                    // Capacities are sent as a number with an M suffix, so 2048 becomes 2048M.
                    deviceInfo.DiskFreeSpace = device.RemainedCapacity + "M";
                    deviceInfo.DiskTotalSpace = device.TotalCapacity + "M";
                }
                else
                {
                    deviceInfo.BatteryEnergy = GetBatteryEnergy(sn) + "";
                    deviceInfo.DiskFreeSpace = GetDiskFreeSpace(sn) + "M";
                    deviceInfo.DiskTotalSpace = GetDiskTotalSpace(sn) + "M";
                }

                deviceInfo.RCDBVersion = device.ConfigurationVersion;
                deviceInfo.BlueVersion = device.CSRVersion;

                AppLogger.LogInfo(
                    $"[GetDeviceInfo] Device:{GetDeviceLogStr(sn)} reade device info success.");
                return TaskExecutedStatusCodes.ReadDeviceInfoSuccess;
            }
            catch (DeviceNotFoundException ex)
            {
                AppLogger.LogError(
                    $"[GetDeviceInfo] Device:{GetDeviceLogStr(sn)} get device info failure:{ex}.");
                return TaskExecutedStatusCodes.ReadDeviceInfoDeviceNotFound;
            }
            catch (DeviceAuthorticationExcption ex2)
            {
                AppLogger.LogError(
                    $"[GetDeviceInfo] Device:{GetDeviceLogStr(sn)} get device info failure:{ex2}.");
                return ex2.ErrorCode == MessageCodes.PasswordError
                    ? TaskExecutedStatusCodes.ReadDeviceInfoPassswordError
                    : TaskExecutedStatusCodes.ReadDeviceInfoLoginFailure;
            }
            catch (DeviceServiceException ex3)
            {
                AppLogger.LogError(
                    $"[GetDeviceInfo] Device:{GetDeviceLogStr(sn)} get device info failure:{ex3}.");
                if (ex3.ErrorCode == MessageCodes.SyncDeviceInfoFailed)
                {
                    return TaskExecutedStatusCodes.ReadDeviceInfoSyncDeviceInfoFailure;
                }
                else
                {
                    return TaskExecutedStatusCodes.ReadDeviceInfoFailure;
                }
            }
            catch (Exception ex4)
            {
                AppLogger.LogError(
                    $"[GetDeviceInfo] Device:{GetDeviceLogStr(sn)} get device info failure:{ex4.ToString()}.");
                return TaskExecutedStatusCodes.ReadDeviceInfoFailure;
            }
        }

        /// <summary>
        /// 获取电池电量
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public int GetBatteryEnergy(string sn)
        {
            try
            {
                // A failed query returns -1, which keeps it apart from a real 0 reading.
                return DeviceService.Instance.GetBatteryEnergy(sn);
            }
            catch (Exception ex4)
            {
                AppLogger.LogError(
                    $"[GetBatteryEnergy]Get battery energy failed:{ex4.ToString()}");
                return -1;
            }
        }

        /// <summary>
        /// 获取充电时间
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public int GetChangedTimeMins(string sn)
        {
            try
            {
                // -1 signals a failed query.
                return DeviceService.Instance.GetChargedTimeMins(sn);
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[GetChangedTimeMins]Get charged times failed:{ex.ToString()}");
                return -1;
            }
        }


        /// <summary>
        /// 从磁盘模式设备切换量设置模式，强制让端口设备重连
        /// </summary>
        /// <param name="sn">设备SN</param>
        /// <returns>操作状态</returns>
        public bool SwitchDiskModeToSettingMode(string sn)
        {
            try
            {
                // A false return from the switch command is passed straight back without polling.
                var bRet = DeviceService.Instance.SwitchDiskModeToSettingMode(sn);
                if (!bRet) return bRet;
                
                // 需要检测是否是设置模式
                int num = 10;

                // Polls up to 10 times at one-second intervals (num runs from 10 down to 1) for
                // DeviceService to report SettingMode. bRet is already true here, so the poll only
                // limits the wait and the result stays true either way.
                while (num-- > 0)
                {
                    var device = GetDevice(sn);
                    if (device != null && device.DeviceMode == DeviceMode.SettingMode)
                    {
                        bRet = true;
                        break;
                    }

                    Thread.Sleep(1000);
                }

                return bRet;
            }
            catch (Exception ex)
            {
                AppLogger.LogError($"[SwitchDiskModeToSettingMode]catch an err:{ex.ToString()}");
                return false;
            }
        }


        /// <summary>
        /// 获取磁盘空余容量
        /// </summary>
        /// <returns>0获取失败</returns>
        public int GetDiskFreeSpace(string sn)
        {
            try
            {
                return DeviceService.Instance.GetTFCardRemainedCapacity(sn);
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[GetDiskFreeSpace] device : {sn}, Get disk free space failed:{ex.ToString()}");
                return 0;
            }
        }

        /// <summary>
        /// 获取磁盘总容量
        /// </summary>
        /// <returns>0获取失败</returns>
        public int GetDiskTotalSpace(string sn)
        {
            try
            {
                return DeviceService.Instance.GetTFCardCapacity(sn);
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[GetDiskTotalSpace]device : {sn}, Get disk total space failed:{ex}");
                return 0;
            }
        }

        /// <summary>
        /// 下发编码任务
        /// </summary>
        /// <param name="pTaskInfo">编码任务结构体，详见写频任务参数对象构造</param>
        /// <returns></returns>
        public bool SetTaskWpInfo(TaskWpInfo pTaskInfo)
        {
            // password starts as the task's write password. WriteFrequencyWithTF may replace it
            // with the device's updated password, so the success report carries the password now
            // valid on the device.
            var password = pTaskInfo.WPwd;
            AppLogger.LogInfo(
                $"[SetTaskWpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} programming data ----------begin----------");
            // An executing state is reported before any check. The -1 error code is sent as an
            // empty ErrMsg.
            ReportWpStatus(password, pTaskInfo, TaskStateCodes.TaskExecuting, 0, -1);

            try
            {
                // Refuses to start when the application's drive reports less than 2 free, in
                // whatever unit DiskHelper returns.
                if (DiskHelper.GetHardDiskFreeSpace(DiskHelper.GetApplicationDiskDrive()) < 2)
                {
                    AppLogger.LogInfo(
                        $"[SetTaskWpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} programming data failed:lack of disk space.");
                    ReportWpStatus(
                        password, pTaskInfo,
                        TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.WriteFrequencyFailureDiskSpaceLack);
                    return false;
                }

                // A true result is reported as success with progress 100. A false one is returned
                // to the caller without a further report.
                var ret = WriteFrequencyWithTF(pTaskInfo, ref password);
                if (ret)
                {
                    AppLogger.LogInfo(
                        $"[SetTaskWpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} programming data success.");
                    ReportWpStatus(
                        password, pTaskInfo, TaskStateCodes.TaskExecutedSuccess, 100,
                        TaskExecutedStatusCodes.WriteFrequencySuccess);
                }

                AppLogger.LogInfo(
                    $"[SetTaskWpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} programming ----------end----------");
                return ret;
            }
            catch (DeviceNotFoundException ex)
            {
                AppLogger.LogError(
                    $"[SetTaskWpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} programming data failure:{ex.ToString()}.");
                ReportWpStatus(
                    password, pTaskInfo, TaskStateCodes.TaskExecutedFailure,
                    0,
                    TaskExecutedStatusCodes.WriteFrequencyNotFoundDevice);
                return false;
            }
            catch (DeviceAuthorticationExcption ex2)
            {
                AppLogger.LogError(
                    $"[SetTaskWpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} programming data failure:{ex2.ToString()}.");
                if (ex2.ErrorCode == MessageCodes.PasswordError)
                {
                    ReportWpStatus(
                        password, pTaskInfo, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.PasswordError);
                }
                else
                {
                    ReportWpStatus(
                        password, pTaskInfo, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.WriteFrequencyLoginFailure);
                }

                return false;
            }
            catch (DeviceServiceException ex3)
            {
                AppLogger.LogWarning(
                    $"[SetTaskWpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} programming data failure:{ex3.ToString()}");
                // The password is reset to the task's original one for the failure reports in this
                // branch.
                password = pTaskInfo.WPwd;
                if (ex3.ErrorCode == MessageCodes.DiskModeNotSupportSetting)
                {
                    ReportWpStatus(
                        password, pTaskInfo, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.DiskModeForbiddenWriteFrequency);
                }
                else if (ex3.ErrorCode == MessageCodes.NotSupportParameterOperate)
                {
                    ReportWpStatus(
                        password, pTaskInfo, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.WriteFrequecyFailureNotSupportParameterOperate);
                }
                else if (ex3.ErrorCode == MessageCodes.ParseTemplateFailed)
                {
                    ReportWpStatus(
                        password, pTaskInfo, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.WriteFrequencyFailureParseTemplateFailure);
                }
                else
                {
                    ReportWpStatus(
                        password, pTaskInfo, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.WriteFrequencyFailureCommunicationFailure);
                }

                return false;
            }
            catch (Exception ex4)
            {
                AppLogger.LogError(
                    $"[SetTaskWpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} programming data failure:{ex4.ToString()}.");
                ReportWpStatus(
                    password, pTaskInfo, TaskStateCodes.TaskExecutedFailure,
                    0,
                    TaskExecutedStatusCodes.WriteFrequencyFailure);
                return false;
            }
        }

        /// <summary>
        /// 下发读取任务
        /// </summary>
        /// <param name="pTaskInfo"></param>
        /// <returns></returns>
        public bool SetTaskRpInfo(TaskReadInfo pTaskInfo)
        {
            // Reports executing first. After the disk-space check it reads the device's template
            // into a temp file, and the success report carries that file's path.
            ReportReadStatus(pTaskInfo.Pwd, pTaskInfo, TaskStateCodes.TaskExecuting, 0, -1, "");

            try
            {
                AppLogger.LogInfo(
                    $"[SetTaskRpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} read data ----------begin----------");

                // Same free-space guard as SetTaskWpInfo, with the read-specific failure code.
                if (DiskHelper.GetHardDiskFreeSpace(DiskHelper.GetApplicationDiskDrive()) < 2)
                {
                    AppLogger.LogInfo(
                        $"[SetTaskWpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} read data failed:lack of disk space.");
                    ReportReadStatus(
                        pTaskInfo.Pwd, pTaskInfo,
                        TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.ReadFrequencyFailureDiskSpaceLack, "");
                    return false;
                }

                string strFilePath = GetTFTemplateFile(pTaskInfo);
                if (string.IsNullOrEmpty(strFilePath))
                {
                    AppLogger.LogWarning(
                        $"[SetTaskRpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} read data failure,read template path is null or empty.");
                    ReportReadStatus(
                        pTaskInfo.Pwd, pTaskInfo,
                        TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.ReadFrequencyFailure, "");

                    return false;
                }

                AppLogger.LogInfo(
                    $"[SetTaskRpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} read data success.");

                ReportReadStatus(
                    pTaskInfo.Pwd, pTaskInfo, TaskStateCodes.TaskExecutedSuccess, 100,
                    TaskExecutedStatusCodes.ReadFrequencySuccess, strFilePath);
                AppLogger.LogInfo(
                    $"[SetTaskRpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} read data ----------end----------");
                return true;
            }
            catch (DeviceNotFoundException ex)
            {
                AppLogger.LogError(
                    $"[SetTaskRpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} read data failure:{ex.ToString()}.");
                ReportReadStatus(
                    pTaskInfo.Pwd, pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.ReadFrequencyNotFoundDevice, "");
                return false;
            }
            catch (DeviceAuthorticationExcption ex2)
            {
                AppLogger.LogError(
                    $"[SetTaskRpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} read data failure:{ex2.ToString()}.");
                if (ex2.ErrorCode == MessageCodes.PasswordError)
                {
                    ReportReadStatus(
                        pTaskInfo.Pwd, pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.PasswordError, "");
                }
                else
                {
                    ReportReadStatus(
                        pTaskInfo.Pwd, pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.ReadFrequencyLoginFailure, "");
                }

                return false;
            }
            catch (DeviceServiceException ex3)
            {
                AppLogger.LogError(
                    $"[SetTaskRpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} read data failure:{ex3.ToString()}.");
                if (ex3.ErrorCode == MessageCodes.DiskModeNotSupportSetting)
                {
                    ReportReadStatus(
                        pTaskInfo.Pwd, pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.DiskModeForbiddenReadFrequency, "");
                }
                else if (ex3.ErrorCode == MessageCodes.SaveTemplateFailed)
                {
                    ReportReadStatus(
                        pTaskInfo.Pwd, pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.ReadFrequencyFailureSaveTemplateFailure, "");
                }
                else if (ex3.ErrorCode == MessageCodes.NotSupportParameterOperate)
                {
                    ReportReadStatus(
                        pTaskInfo.Pwd, pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.ReadFrequecyFailureNotSupportParameterOperate, "");
                }
                else if (ex3.ErrorCode == MessageCodes.GetDefaultTemplateFailed)
                {
                    ReportReadStatus(
                        pTaskInfo.Pwd, pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.ReadFrequecyFailureNotSupportParameterOperate, "");
                }
                else
                {
                    ReportReadStatus(
                        pTaskInfo.Pwd, pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.ReadFrequencyFailureCommunicationFailure, "");
                }

                return false;
            }
            catch (Exception ex4)
            {
                AppLogger.LogError(
                    $"[SetTaskRpInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} read data failure:{ex4.ToString()}.");
                ReportReadStatus(
                    pTaskInfo.Pwd, pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.ReadFrequencyFailure, "");
                return false;
            }
        }


        /// <summary>
        /// 下发升级文件
        /// </summary>
        /// <param name="pTaskInfo">升级任务结构体，详见写频任务参数对象构造</param>
        public bool SetTaskFwInfo(TaskFwInfo pTaskInfo)
        {
            // Disk-mode devices are upgraded on the calling thread. Setting-mode devices are
            // queued, and the call returns true once the task is queued, before any upgrade
            // happens.
            ReportFwStatus(pTaskInfo, TaskStateCodes.TaskExecuting, 0, -1);

            try
            {
                AppLogger.LogInfo(
                    $"[SetTaskFwInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} upgrade firmware package ----------begin----------");
                var device = GetDevice(pTaskInfo.TEI);
                if (device == null)
                {
                    AppLogger.LogWarning(
                        $"[SetTaskFwInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} upgrade firmware package failure,device not exist.");
                    ReportFwStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.UpgradeCheckDeviceConnection);
                    return false;
                }

                if (device.DeviceMode == DeviceMode.DiskMode)
                {
                    return CheckUpgradeRequirement(pTaskInfo);
                }
                else
                {
                    // Blocks while 20 firmware tasks are already waiting. The Device stored with
                    // the task lets the consumer detect a re-link by its Guid.
                    m_bcFWTask.Add(new Tuple<TaskFwInfo, Device>(pTaskInfo, device));
                    AppLogger.LogInfo(
                        $"[SetTaskFwInfo] Add device:{GetDeviceLogStr(pTaskInfo.TEI)} to blockingcollection.");
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception while looking the device up or queuing the task is reported as a
                // device-connection failure.
                AppLogger.LogError(
                    $"[SetTaskFwInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} upgrade firmware package failure:{ex.ToString()}.");
                ReportFwStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.UpgradeCheckDeviceConnection);
                return false;
            }
        }

        /// <summary>
        /// 下发采集任务
        /// </summary>
        /// <param name="pTaskInfo">采集任务结构体，详见写频任务参数对象构造</param>
        public bool SetTaskGaInfo(TaskGaInfo pTaskInfo)
        {
            AppLogger.LogInfo(
                $"[SetTaskGaInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} gathering data ----------begin----------");

            try
            {
                var device = GetDevice(pTaskInfo.TEI);
                if (device == null)
                {
                    AppLogger.LogWarning(
                        $"[SetTaskGaInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} gathered data failure,device not exist.");
                    ReportGaStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.DataGatheringCheckDeviceConnection);
                    return false;
                }

                // A task that carries an OnlineGuid is tied to one connection: the Guid sent in
                // ReportTerminalLinkState. If the device has linked again since then, the task is
                // dropped with false and no status report.
                if (!string.IsNullOrWhiteSpace(pTaskInfo.OnlineGuid))
                {
                    if (pTaskInfo.OnlineGuid != device.Guid.ToString())
                    {
                        AppLogger.LogWarning(
                            $"[SetTaskGaInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} gather data failure, device reonline, task online guid:{pTaskInfo.OnlineGuid}.");
                        return false;
                    }
                }

                // ProductId is copied onto the task before the background work starts, so every
                // later gather report carries it.
                pTaskInfo.ProductId = device.ProductId;
                // The rest runs on a thread-pool task, so the true returned below only means the
                // task was accepted; outcomes arrive through the gather callback.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The executing report goes out after a 100 ms pause, by which time this
                        // method has normally already returned true.
                        Thread.Sleep(100);
                        ReportGaStatus(pTaskInfo, TaskStateCodes.TaskExecuting, 0, -1);
                        // The heartbeat started here is stopped on the failure paths below, and by
                        // OnUsbLinkChanged whenever the device links or unlinks.
                        HeartbeatManager.Instance.StartSendHeartbeatTo(device.SN);
                        if (device.DeviceMode == DeviceMode.DiskMode)
                        {
                            // For a device already in disk mode but not yet mounted, waits up to
                            // 45 one-second rounds for the volume path to appear on the same
                            // Device object.
                            int num = 45;
                            try
                            {
                                while (device != null && string.IsNullOrWhiteSpace(device.DiskVolumePhysicalPath) &&
                                       // 磁盘盘符为空
                                       num-- > 0)
                                {
                                    AppLogger.LogDebug(
                                        $"[SetTaskGaInfo] wait for device:{GetDeviceLogStr(pTaskInfo.TEI)} switching mode {device.DeviceMode}.");
                                    Thread.Sleep(1000);
                                }

                                // Collection continues only once the volume path is known.
                                if (device == null || string.IsNullOrWhiteSpace(device.DiskVolumePhysicalPath))
                                {
                                    AppLogger.LogError(
                                        $"[SetTaskGaInfo] device:{GetDeviceLogStr(pTaskInfo.TEI)} switch to disk mode failed.");
                                    HeartbeatManager.Instance.StopSendHeartbeatTo(device.SN);
                                    ReportGaStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                                        TaskExecutedStatusCodes.DataGatheringSwitchDiskModeFailure);
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                AppLogger.LogError(
                                    $"[SetTaskGaInfo] wait for device:{GetDeviceLogStr(pTaskInfo.TEI)} switching mode {device.DeviceMode} failed, ex={ex.ToString()}.");
                            }

                            // Also reached when the wait threw. StartGatherFile repeats the volume
                            // check and reports its own failure.
                            StartGatherFile(pTaskInfo);
                            AppLogger.LogInfo(
                                $"[SetTaskGaInfo] Add disk mode device:{GetDeviceLogStr(pTaskInfo.TEI)} to blockingcollection.");
                        }
                        else
                        {
                            // Setting-mode devices go to the gather queue, whose consumer gets a
                            // disk drive for them before gathering. Add blocks while 20 tasks are
                            // waiting.
                            m_bcGATask.Add(new Tuple<TaskGaInfo, Device>(pTaskInfo, device));
                            AppLogger.LogInfo(
                                $"[SetTaskGaInfo] Add setting mode device:{GetDeviceLogStr(pTaskInfo.TEI)} to blockingcollection.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the background work stops the heartbeat and reports a
                        // forbidden-write failure.
                        HeartbeatManager.Instance.StopSendHeartbeatTo(device.SN);
                        AppLogger.LogError(
                            $"[SetTaskGaInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} start gathered data failure:{ex.ToString()}");
                        ReportGaStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                            TaskExecutedStatusCodes.DataGatheringFailureForbiddenWriteData);
                    }
                });

                return true;
            }
            catch (DeviceNotFoundException ex)
            {
                // These catches cover only the synchronous part; failures inside the background
                // task are reported there.
                AppLogger.LogError(
                    $"[SetTaskGaInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} gathered data failure:{ex.ToString()}");
                ReportGaStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.DataGatheringCheckDeviceConnection);
                return false;
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[SetTaskGaInfo] Device:{GetDeviceLogStr(pTaskInfo.TEI)} gathered data failure:{ex.ToString()}");
                ReportGaStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.DataGatheringFailureForbiddenWriteData);
                return false;
            }
        }

        /// <summary>
        /// 预采集：通知设备准备采集
        /// </summary>
        /// <param name="pTaskInfo"></param>
        /// <returns></returns>
        public bool SetPreGatherTask(TaskGaInfo pTaskInfo)
        {
            // In disk mode the start-gather command is sent, and the return value comes from the
            // progress message that follows. In setting mode the device gets a pre-gather command
            // with the task's UPwd.
            try
            {
                AppLogger.LogInfo(
                    $"[SetPreGatherTask] Device:{GetDeviceLogStr(pTaskInfo.TEI)} pre-gather ----------begin----------");
                var device = GetDevice(pTaskInfo.TEI);
                if (device == null)
                {
                    AppLogger.LogWarning(
                        $"[SetPreGatherTask] Device:{GetDeviceLogStr(pTaskInfo.TEI)} prepare to gather failed, device not found");
                    return false;
                }

                if (device.DeviceMode == DeviceMode.DiskMode)
                {
                    StartGatherFlashData(device.SN);
                    // Progress stage 2 with value 0 marks the start of pre-gathering. Stage 1 is
                    // used for template pushes and stage 3 for firmware copies.
                    return GatherFlashProgress(device.SN, 2, 0);
                }

                return DeviceService.Instance.SendPreGatherCommandToDevice(device.SN, pTaskInfo.UPwd);
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[SetPreGatherTask] Device:{GetDeviceLogStr(pTaskInfo.TEI)} prepare to gather failed, ex={ex.ToString()}");
            }

            return false;
        }

        /// <summary>
        /// 筛选模板中的通用参数
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        private ParamCollection GetCommonParamsFromTemplate(ParamCollection template)
        {
            // Returns a new collection holding only whitelisted parameters. Null or empty input is
            // logged and gives an empty collection, which PushBatchWriteFrequencyFile treats as a
            // template failure.
            var commonParams = new ParamCollection();
            if (template == null || template.Count <= 0)
            {
                AppLogger.LogError("[GetCommonParamsFromTemplate] srcParams is null or params count is 0.");
                return commonParams;
            }

            // Parameter ids allowed in a batch push; template parameters with other ids are
            // dropped. Order and repeats in the list make no difference, since it is only searched
            // with Contains.
            List<int> listCommonParamsId = new List<int>()
            {
                806, 815, 816,
                4020, 4021, 4022, 4023, 4061,
                4024, 4025, 4026, 4027, 4076, 4077, 4079,
                4030, 4031, 4032, 4060,
                4034, 4035, 4036, 4037,
                4038, 4039, 4041, 4143,
                4082, 4132, 4133, 4052, 4053, 4051,
                4062, 4083, 4084, 4085, 4086,
                4154, 4126, 4120, 4121, 4094, 4095, 4050,
                4054, 4055, 4056, 4057, 4058, 4090, 4065, 4066, 4067, 4068,
                4080, 4087, 4088, 4089, 4091, 4092, 4093, 4096, 4097, 4098, 4099, 4100, 4101, 4102,
                4105, 4108, 4109, 4110, 4112, 4113, 4114, 4115, 4116, 4117, 4118, 4119, 4122, 4123, 4124,
                4125, 4127, 4128, 4129, 4130, 4131,
                4134, 4135, 4136, 4137, 4138, 4139, 4140, 4141, 4142,
                4144, 4148, 4149,
                4155, 4156, 4157, 4158,
                4270,
                4160, 4161, 4162, 4163, 4164, 4165,
                4166, 4167, 4168, 4169, 4170, 4171,
                4174, 4175,
                4178, 4179, 4180, 4181, 4183, 4182, 4184, 4185, 4186, 4187, 4188,
                4194, 4195, 4196, 4197, 4198, 4201, 4202, 4203, 4204,
                4207, 4208,
                4211, 4212,
                4213, 4214, 4215, 4216, 4217, 4218, 4219, 4220,
                4223, 4224, 4225, 4226, 4227,
                4229, 4230, 4231, 4232, 4233, 4234, 4235, 4236, 4237, 4238,
                4239, 4240, 4241, 4242,
                4243, 4244, 4245, 4246, 4247, 4248, 4249,
                4250, 4251, 4252, 4255, 4256, 4257, 4258, 4259, 4260, 4261, 4262, 4263, 4264, 4265, 4266, 4267,
                4268, 4270, 4271, 4272, 4273
            };

            foreach (var param in template)
            {
                // Null items and ids of 0 or less are skipped before the linear Contains lookup.
                if (param != null && param.ParamId > 0 && listCommonParamsId.Contains(param.ParamId))
                {
                    commonParams.AddParamItem(param);
                }
            }

            return commonParams;
        }

        /// <summary>
        /// 下发批量写频文件接口
        /// </summary>
        /// <param name="input">写频任务</param>
        /// <returns></returns>
        public bool PushBatchWriteFrequencyFile(TaskPfInfo input)
        {
            try
            {
                // A null task cannot be reported, because ReportPushFileStatus ignores null, so
                // only the log records that case.
                if (input == null || !File.Exists(input.Path))
                {
                    ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.PushFileGetTemplateFailure);
                    AppLogger.LogError($"[PushBatchWriteFrequencyFile] input null or file not exist.");
                    return false;
                }

                AppLogger.LogInfo(
                    $"[PushBatchWriteFrequencyFile] start, sn:{GetDeviceLogStr(input.TEI)},Path:{input.Path}");
                // The executing report is sent only after the input has been validated.
                ReportPushFileStatus(input, TaskStateCodes.TaskExecuting, 0, -1);

                // .xtpl files, compared case-insensitively, take a separate path with their own
                // loader and no APN file.
                if (Path.GetExtension(input.Path).ToLower() == ".xtpl")
                {
                    return SendXTemplate(input);
                }

                // 写频时都带上apn文件
                var strApnFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    $"data\\apnTemp\\{input.TEI}\\apn_config.xml");

                // 加载模板
                var template = DeviceService.Instance.LoadTemplate(input.Path, "");
                // LoadTemplate gets an empty second argument, and a null template fails the push.
                // The APN path built above points at data\apnTemp\{TEI}\apn_config.xml under the
                // base directory and is used only if that file exists.
                if (template == null)
                {
                    ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.PushFileGetTemplateFailure);
                    AppLogger.LogError(
                        $"[PushBatchWriteFrequencyFile] device:{GetDeviceLogStr(input.TEI)} Load Template Error.");
                    return false;
                }

                // Model and configuration version must both match the device before anything is
                // written. A device unknown to DeviceService fails the model check.
                if (!CheckModelNumberSame(input.TEI, template.ModelNumber))
                {
                    ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.PushFileErrorAsInconsistentModel);
                    return false;
                }

                if (!CheckConfigVersionSame(input.TEI, template.ConfigurationVersion))
                {
                    ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.PushFileErrorAsInconsistentConfigVersion);
                    return false;
                }

                var commonParams = GetCommonParamsFromTemplate(template.Params);
                if (commonParams == null || commonParams.Count <= 0)
                {
                    ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.PushFileGetTemplateFailure);
                    AppLogger.LogError(
                        $"[PushBatchWriteFrequencyFile]  device:{GetDeviceLogStr(input.TEI)} " +
                        $"commonParams count is 0.");
                    return false;
                }

                // The loaded template is narrowed to the whitelisted parameters in place, before
                // either write path uses it.
                template.Params = commonParams;

                AppLogger.LogInfo(
                    $"[PushBatchWriteFrequencyFile] device:{GetDeviceLogStr(input.TEI)} " +
                    $"params count:{commonParams.Count}");

                // GetDeviceMode returns -1 for a missing device. That value falls into the final
                // else and returns false without a final report.
                var deviceMode = GetDeviceMode(input.TEI);
                AppLogger.LogInfo(
                    $"[PushBatchWriteFrequencyFile] device:{GetDeviceLogStr(input.TEI)} current device mode:{(deviceMode == (int) DeviceMode.DiskMode ? "disk mode" : deviceMode == (int) DeviceMode.SettingMode ? "setting mode" : deviceMode.ToString())}");

                if (deviceMode == (int) DeviceMode.SettingMode)
                {
                    // Both helpers return 0 on success and a nonzero code otherwise, and each
                    // sends its own final status report.
                    return WriteFrequencyAsSettingMode(template, input, strApnFile) == 0;
                }
                else if ((int) DeviceMode.DiskMode == deviceMode)
                {
                    // 设置磁盘模式下写频
                    return WriteFrequencyAsDiskMode(template, input, strApnFile) ==
                           0;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[PushBatchWriteFrequencyFile] Device:{GetDeviceLogStr(input.TEI)} set template info failure:{ex.ToString()}");
                ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                    0,
                    TaskExecutedStatusCodes.PushFileFailure);
            }

            return false;
        }

        /// <summary>
        /// xtpl格式的模板文件写频
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private bool SendXTemplate(TaskPfInfo input)
        {
            // Checks and routes an .xtpl template. Setting mode writes it directly with
            // WriteFrequencyEx; disk mode converts it to a CPS XML file and copies that to the
            // device volume.
            var template = DeviceService.Instance.LoadXTemplate(input.Path);
            if (template == null || template.XTemplate == null || template.XTemplate.param_infos == null ||
                template.XTemplate.param_infos.Count <= 0)
            {
                ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                    0,
                    TaskExecutedStatusCodes.PushFileGetTemplateFailure);
                AppLogger.LogError(
                    $"[WriteFrequencyWithXTPL] device:{GetDeviceLogStr(input.TEI)} Load Template Error.");
                return false;
            }

            if (!CheckModelNumberSame(input.TEI, template.XTemplate.model_number))
            {
                ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                    0,
                    TaskExecutedStatusCodes.PushFileErrorAsInconsistentModel);
                return false;
            }

            if (!CheckConfigVersionSame(input.TEI, template.XTemplate.config_version))
            {
                ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                    0,
                    TaskExecutedStatusCodes.PushFileErrorAsInconsistentConfigVersion);
                return false;
            }

            var deviceMode = GetDeviceMode(input.TEI);
            AppLogger.LogInfo(
                $"[WriteFrequencyWithXTPL] device:{GetDeviceLogStr(input.TEI)} current device mode:{(deviceMode == (int) DeviceMode.DiskMode ? "disk mode" : deviceMode == (int) DeviceMode.SettingMode ? "setting mode" : deviceMode.ToString())}");

            switch (deviceMode)
            {
                case (int) DeviceMode.SettingMode:
                {
                    // 设定模式下使用直接写频方式
                    try
                    {
                        // A fixed progress of 50 is reported before the single blocking write.
                        ReportPushFileStatus(input, TaskStateCodes.TaskExecuting, 50, -1);

                        var ret =
                            DeviceService.Instance.WriteFrequencyEx(input.TEI, input.Pwd, template);
                        if (!ret)
                        {
                            AppLogger.LogInfo("[WriteFrequencyWithXTPL] Write Frequency in setting mode failed.");
                            ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                                0,
                                TaskExecutedStatusCodes.PushFileWriteFrequencyFailureAsSettingMode);
                            return false;
                        }

                        ReportPushFileStatus(input, TaskStateCodes.TaskExecutedSuccess, 100,
                            TaskExecutedStatusCodes.PushFileSuccess);

                        AppLogger.LogInfo("[WriteFrequencyWithXTPL] end write.");
                        return true;
                    }
                    catch (Exception ex)
                    {
                        AppLogger.LogError(
                            $"[WriteFrequencyWithXTPL] Device:{GetDeviceLogStr(input.TEI)} set template info failure:{ex.ToString()}");
                        ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                            0,
                            TaskExecutedStatusCodes.PushFileFailure);
                        return false;
                    }
                }
                case (int) DeviceMode.DiskMode:
                {
                    // 转成cps文件形式写频
                    var strXmlPath = XTemplateToCpsTemplate(input.TEI, template);
                    // XTemplateToCpsTemplate returns empty on failure, which
                    // PushCpsTemplateFileToDevice reports as a template failure with -102. No APN
                    // file is passed for this format.
                    return PushCpsTemplateFileToDevice(input, string.Empty, strXmlPath) == 0;
                }
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// 将xtpl模板转换为cps模板文件
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private string XTemplateToCpsTemplate(string sn, XTPLTemplate template)
        {
            // Maps each xtpl parameter to a CPS parameter and serializes the result to {sn}.xml in
            // TempDir. Returns that path, or empty when the template has no parameters or the
            // write fails.
            if (template == null || template.XTemplate == null || template.XTemplate.param_infos.Count <= 0)
            {
                return string.Empty;
            }

            try
            {
                var cpsTpl = new CpsTemplate();
                cpsTpl.paramInfo = new List<JALREVAN.StructInfo.parameter>();
                foreach (var paramInfo in template.XTemplate.param_infos)
                {
                    // The constructor sets id, opcode and value. arg1 and arg2 are overwritten
                    // only when the source has a non-blank value that differs from what the
                    // constructor set.
                    var cpsParam = new JALREVAN.StructInfo.parameter(paramInfo.id, (int) paramInfo.opcode, paramInfo.value);
                    if (!string.IsNullOrWhiteSpace(paramInfo.arg1) && paramInfo.arg1 != cpsParam.arg1)
                    {
                        cpsParam.arg1 = paramInfo.arg1;
                    }

                    if (!string.IsNullOrWhiteSpace(paramInfo.arg2) && paramInfo.arg2 != cpsParam.arg2)
                    {
                        cpsParam.arg2 = paramInfo.arg2;
                    }

                    cpsTpl.paramInfo.Add(cpsParam);
                }

                // 序列化到磁盘
                var xmlSerializerNamespaces = new XmlSerializerNamespaces();
                // An empty prefix and namespace pair is handed to XmlOperation; with XmlSerializer
                // such a pair keeps the default xsi and xsd declarations off the root element.
                xmlSerializerNamespaces.Add("", "");
                ISerializerOperation<CpsTemplate> cpsTplSO = new XmlOperation<CpsTemplate>
                {
                    Namespaces = xmlSerializerNamespaces
                };

                // This is the same file name TemplateToCpsTemplateFile uses for the device, and
                // PushCpsTemplateFileToDevice deletes the file once the push ends.
                var strTempPath = Path.Combine(TempDir, sn + ".xml");
                cpsTplSO.InitToDocument(strTempPath, cpsTpl);
                return strTempPath;
            }
            catch (UnauthorizedAccessException udx)
            {
                AppLogger.LogError(
                    $"[XTemplateToCpsTemplate] device:{sn} Disk Access Error.Info:{udx.ToString()}");
            }
            catch (IOException iox)
            {
                AppLogger.LogError(
                    $"[XTemplateToCpsTemplate] device:{sn} create template xml io Error:{iox.ToString()}");
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[XTemplateToCpsTemplate] device:{sn} create template xml Error:{ex.ToString()}");
            }

            return string.Empty;
        }

        /// <summary>
        /// 判断模板和产品信息中型号是否相同（检查模板文件中型号和设备型号）
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="tempModelNumber"></param>
        /// <returns></returns>
        private bool CheckModelNumberSame(string sn, string tempModelNumber)
        {
            // Passes when either the device's real or its virtual model number matches according
            // to ModelNumberHelper.SameModelNameList. An unknown device fails.
            var device = GetDevice(sn);
            if (device == null)
            {
                return false;
            }

            if (ModelNumberHelper.SameModelNameList(device.ModelNumber, tempModelNumber) ||
                ModelNumberHelper.SameModelNameList(device.VirtualModelNumber, tempModelNumber))
            {
                return true;
            }

            AppLogger.LogInfo(
                $"[{MethodBase.GetCurrentMethod().Name}] device:{sn} model not consistent, " +
                $"template modelnumber: {tempModelNumber}, device ModelNumber: {device.ModelNumber}" +
                $"  VirtualModelNumber: {device.VirtualModelNumber}.");
            return false;
        }

        /// <summary>
        /// 判断模板和产品信息中系统版本兼容是否相同
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="tempConfigVer"></param>
        /// <returns></returns>
        private bool CheckConfigVersionSame(string sn, string tempConfigVer)
        {
            var device = GetDevice(sn);
            if (device == null)
            {
                return false;
            }

            // Exact, case-sensitive string equality; no compatibility range is applied.
            if (device.ConfigurationVersion == tempConfigVer)
            {
                return true;
            }

            AppLogger.LogInfo(
                $"[{MethodBase.GetCurrentMethod().Name}] device:{sn} model not consistent, " +
                $"template ConfigurationVersion: {tempConfigVer}, device ConfigurationVersion: {device.ConfigurationVersion}.");
            return false;
        }

        private int WriteFrequencyAsSettingMode(Template template, TaskPfInfo input, string strApnFile)
        {
            // Return codes are 0 for success, -1 for a missing argument or a failed write, -2 for
            // a failed APN push and -5 for an exception. Every failure except a missing argument
            // sends a failure report first.
            if (null == template || input == null)
            {
                return -1;
            }

            var retCode = false;
            try
            {
                // The APN file goes first, under the name APN_config.xml. If that push fails, the
                // template is not written at all.
                if (!string.IsNullOrWhiteSpace(strApnFile) && File.Exists(strApnFile))
                {
                    retCode = DeviceService.Instance.PushApnFile(input.TEI, strApnFile, "APN_config.xml");
                    if (retCode)
                    {
                        AppLogger.LogInfo(
                            "[PushWFFileAsSettingMode] send apn file to device: " + strApnFile +
                            ". result:" + retCode);
                    }
                    else
                    {
                        AppLogger.LogError("[PushWFFileAsSettingMode] send apn file to device: " + strApnFile +
                                           ". failed");
                        ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                            0,
                            TaskExecutedStatusCodes.PushFileWriteFrequencyFailureAsSettingMode);
                        return -2;
                    }
                }

                // The whole template is written in one call with the task's password; the last
                // argument is passed empty.
                retCode = DeviceService.Instance.WriteFrequency(input.TEI, input.Pwd, template, "");
                if (!retCode)
                {
                    AppLogger.LogInfo("[PushWFFileAsSettingMode] Write Frequency in setting mode failed.");
                    ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.PushFileWriteFrequencyFailureAsSettingMode);
                    return -1;
                }

                ReportPushFileStatus(input, TaskStateCodes.TaskExecutedSuccess, 100,
                    TaskExecutedStatusCodes.PushFileSuccess);

                AppLogger.LogInfo("[PushWFFileAsSettingMode] end write.");
                return 0;
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[PushWFFileAsSettingMode] Device:{GetDeviceLogStr(input.TEI)} set template info failure:{ex.ToString()}");
                ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                    0,
                    TaskExecutedStatusCodes.PushFileFailure);
                return -5;
            }
        }

        private int WriteFrequencyAsDiskMode(Template template, TaskPfInfo input, string strApnFile)
        {
            try
            {
                // Converts the template to a CPS XML file and passes on the return code of
                // PushCpsTemplateFileToDevice; only an exception raised here gives -100.
                var xmlParh = TemplateToCpsTemplateFile(template, input.TEI);
                var ret = PushCpsTemplateFileToDevice(input, strApnFile, xmlParh);
                return ret;
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[PushWFFileAsDiskMode] Device:{GetDeviceLogStr(input.TEI)} set template info failure:{ex.ToString()}.");
                ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                    0,
                    TaskExecutedStatusCodes.PushFileErrorAsDiskMode);
                return -100;
            }
        }


        /// <summary>
        /// 将template类型转换为cpsTemplate文件
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        private string TemplateToCpsTemplateFile(Template template, string sn)
        {
            // Builds a document of the form xml > paramInfo > parameter elements, each with id,
            // opcode, arg1, arg2 and value attributes, and saves it as {sn}.xml in TempDir. An
            // empty template gives null and a write error gives empty; the caller treats both as a
            // missing file.
            if (template == null || template.Params == null || template.Params.Count <= 0)
            {
                return null;
            }

            try
            {
                AppLogger.LogInfo(
                    $"[TemplateToCpsTemplateFile] device:{sn} create template.");
                var xmlAttroName = "xml";
                var xmlAttroParam = "paramInfo";
                var doc = new XDocument();
                var rootEle = new XElement(xmlAttroName);
                var paraInfoEle = new XElement(xmlAttroParam);
                rootEle.Add(paraInfoEle);
                // Each top-level parameter adds zero, one or several parameter elements, depending
                // on its type.
                foreach (var param in template.Params)
                {
                    ConverToCpsTemplateParam(paraInfoEle, param);
                }

                doc.Add(rootEle);

                var strTempPath = Path.Combine(TempDir, sn + ".xml");
                doc.Save(strTempPath);
                AppLogger.LogInfo(
                    $"[TemplateToCpsTemplateFile]  device:{sn} create template xml success.");
                return strTempPath;
            }
            catch (UnauthorizedAccessException udx)
            {
                AppLogger.LogError(
                    $"[TemplateToCpsTemplateFile] device:{sn} Disk Access Error.Info:{udx.ToString()}");
            }
            catch (IOException iox)
            {
                AppLogger.LogError(
                    $"[TemplateToCpsTemplateFile] device:{sn} create template xml io Error:{iox.ToString()}");
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[TemplateToCpsTemplateFile] device:{sn} create template xml Error:{ex.ToString()}");
            }

            return string.Empty;
        }

        private void ConverToCpsTemplateParam(XElement parent, ParamBase param)
        {
            // Writes the parameter under parent as a parameter element with its write-command
            // opcode. The type tests use exact GetType equality, so a subclass of one of the
            // special types falls through to the generic ParamItem branch. Integer values are
            // written as text, and arg1 or arg2 default to -1 where the type has nothing to put
            // there.
            const string ParameterEleName = "parameter", IDAttrName = "id", OpcodeAttrName = "opcode";
            const string ValueAttrName = "value", ArgAttrPrefix = "arg";
            const string Arg1Value = "-1";
            var parameter = new XElement(ParameterEleName);
            if (param.GetType() == typeof(DevicePasswordParamItem))
            {
                //密码
                var paramDev = param as DevicePasswordParamItem;
                // A password parameter without a value adds no element, so an empty password is
                // never written.
                if (paramDev == null || string.IsNullOrWhiteSpace(paramDev.RAMValue))
                {
                    return;
                }

                var strValue = string.Empty;
                if (!string.IsNullOrWhiteSpace(paramDev.RAMValue))
                {
                    strValue = paramDev.RAMValue;
                }

                parameter.SetAttributeValue(IDAttrName, param.ParamId);
                parameter.SetAttributeValue(OpcodeAttrName, paramDev.GetCommandCode(OperationType.WriteData));
                parameter.SetAttributeValue(ArgAttrPrefix + 1, Arg1Value);
                parameter.SetAttributeValue(ArgAttrPrefix + 2, Arg1Value);
                parameter.SetAttributeValue(ValueAttrName, strValue);
                parent.Add(parameter);
            }
            else if (param.GetType() == typeof(WLANParamItem))
            {
                //WLAN参数
                var paramDev = param as WLANParamItem;
                if (paramDev == null)
                {
                    return;
                }

                var strValue = string.Empty;
                if (!string.IsNullOrWhiteSpace(paramDev.RAMValue))
                {
                    strValue += paramDev.RAMValue;
                }

                parameter.SetAttributeValue(IDAttrName, param.ParamId);
                parameter.SetAttributeValue(OpcodeAttrName, paramDev.GetCommandCode(OperationType.WriteData));
                // arg1 carries the WLAN mode and arg2 the serial number, with arg2 forced to 0
                // when the mode is 0. Mode 2 with serial 5 gives arg1=2 and arg2=5; mode 0 gives
                // arg1=0 and arg2=0.
                parameter.SetAttributeValue(ArgAttrPrefix + 1, paramDev.WLANMode);
                parameter.SetAttributeValue(ArgAttrPrefix + 2,
                    paramDev.WLANMode == 0 ? 0 : paramDev.SeriaNumber);
                parameter.SetAttributeValue(ValueAttrName, strValue);
                parent.Add(parameter);
            }
            else if (param.GetType() == typeof(PKeyParamItem))
            {
                var paramPKey = param as PKeyParamItem;
                if (paramPKey == null)
                {
                    return;
                }

                string strValue = string.Empty;
                if (!string.IsNullOrEmpty(paramPKey.RAMValue))
                {
                    strValue = paramPKey.RAMValue;
                }

                parameter.SetAttributeValue(IDAttrName, param.ParamId);
                parameter.SetAttributeValue(OpcodeAttrName, paramPKey.GetCommandCode(OperationType.WriteData));
                // arg1 carries the key id and arg2 stays -1.
                parameter.SetAttributeValue(ArgAttrPrefix + 1, paramPKey.PKeyId);
                parameter.SetAttributeValue(ArgAttrPrefix + 2, Arg1Value);
                parameter.SetAttributeValue(ValueAttrName, strValue);
                parent.Add(parameter);
            }
            else if (param.GetType() == typeof(MultiTextParamItem))
            {
                var paramDev = param as MultiTextParamItem;
                if (paramDev == null)
                {
                    return;
                }

                var strValue = string.Empty;
                if (!string.IsNullOrEmpty(paramDev.RAMValue))
                {
                    strValue = paramDev.RAMValue;
                }

                parameter.SetAttributeValue(IDAttrName, param.ParamId);
                parameter.SetAttributeValue(OpcodeAttrName, paramDev.GetCommandCode(OperationType.WriteData));
                parameter.SetAttributeValue(ArgAttrPrefix + 1, Arg1Value);
                // Multi-text items keep arg1 at -1 and carry their serial number in arg2.
                parameter.SetAttributeValue(ArgAttrPrefix + 2, paramDev.SeriaNumber);
                parameter.SetAttributeValue(ValueAttrName, strValue);
                parent.Add(parameter);
            }
            else if (param.GetType() == typeof(OneDimensionalParamItem))
            {
                var param1D = param as OneDimensionalParamItem;
                if (param1D == null)
                {
                    return;
                }

                // One-dimensional parameters add no element of their own. Each row item is
                // converted recursively and appended directly under parent, which flattens the
                // table.
                foreach (RowParam rowParams in param1D.RowParams)
                {
                    foreach (RowParamItem itsParam in rowParams.RowParamItem)
                    {
                        ConverToCpsTemplateParam(parent, itsParam);
                    }
                }
            }
            else
            {
                // Any other type must be a ParamItem; anything else is skipped without a log
                // entry.
                var paramDev = param as ParamItem;
                if (paramDev == null)
                {
                    return;
                }

                var strValue = string.Empty;
                if (!string.IsNullOrWhiteSpace(paramDev.RAMValue))
                {
                    strValue = paramDev.RAMValue;
                }

                parameter.SetAttributeValue(IDAttrName, param.ParamId);
                parameter.SetAttributeValue(OpcodeAttrName, paramDev.GetCommandCode(OperationType.WriteData));
                parameter.SetAttributeValue(ArgAttrPrefix + 1, Arg1Value);
                parameter.SetAttributeValue(ArgAttrPrefix + 2, Arg1Value);
                parameter.SetAttributeValue(ValueAttrName, strValue);
                parent.Add(parameter);
            }
        }

        private int PushCpsTemplateFileToDevice(TaskPfInfo input, string strApnFile, string xmlPath)
        {
            // Copies a CPS XML file to a disk-mode volume as cpstemplate.xml, after an optional
            // APN file. Return codes are 0 success, -102 missing file, -1 unknown device, 666
            // setting mode, -3 no volume after waiting, -4 failed copy, -5 access denied, -6 IO
            // error and -7 other error. Each path sends a final report. This first check runs
            // before the try, so the finally block does not run for a missing file.
            if (string.IsNullOrEmpty(xmlPath) || !File.Exists(xmlPath))
            {
                ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                    0,
                    TaskExecutedStatusCodes.PushFileGetTemplateFailure);
                AppLogger.LogError(
                    $"[PushCpsTemplateFileToDevice] device:{GetDeviceLogStr(input.TEI)} " +
                    $"xmlPath is err: " + xmlPath);
                return -102;
            }

            try
            {
                var device = GetDevice(input.TEI);
                if (device == null)
                {
                    AppLogger.LogError(
                        $"[PushCpsTemplateFileToDevice] device:{GetDeviceLogStr(input.TEI)} not found.");
                    ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.PushFileGetDeviceFailureAsDiskMode);
                    return -1;
                }

                // A setting-mode device is not written. The push is reported as failed with the
                // blocking-collection code and 666 is returned; nothing is queued.
                if (device.DeviceMode == DeviceMode.SettingMode)
                {
                    AppLogger.LogInfo(
                        $"[PushCpsTemplateFileToDevice] add device:{GetDeviceLogStr(input.TEI)} to blockingcollection.");
                    ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.PushFileBlockingcollection);
                    return 666;
                }

                int num = 45;
                try
                {
                    // Waits up to 45 rounds of one second for DiskVolumePhysicalPath to be filled
                    // in on the same Device object, for a device still mounting after a mode
                    // switch.
                    while (device != null && string.IsNullOrWhiteSpace(device.DiskVolumePhysicalPath) && num-- > 0)
                    {
                        AppLogger.LogDebug(
                            $"[PushCpsTemplateFileToDevice] device:{GetDeviceLogStr(input.TEI)} wait for switching mode {device.DeviceMode}.");
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.LogError(
                        $"[PushCpsTemplateFileToDevice] device:{GetDeviceLogStr(input.TEI)} wait for " +
                        " switching mode " + $"{device.DeviceMode} failed, ex={ex.ToString()}.");
                }

                // Checked again after the wait, because the loop also ends after 45 rounds with
                // the path still blank.
                if (device == null || string.IsNullOrWhiteSpace(device.DiskVolumePhysicalPath))
                {
                    ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                        0,
                        TaskExecutedStatusCodes.PushFileGetVolumeFailureAsDiskMode);
                    AppLogger.LogWarning(
                        $"[PushCpsTemplateFileToDevice] Device:{GetDeviceLogStr(input.TEI)} push write frequency info " +
                        $"failure,disk drive is null or empty.");
                    return -3;
                }

                var strDiskDrive = device.DiskVolumePhysicalPath;
                AppLogger.LogInfo(
                    $"[PushCpsTemplateFileToDevice] Device:{GetDeviceLogStr(input.TEI)} DiskVolume:{strDiskDrive}");
                AppLogger.LogInfo(
                    $"[PushCpsTemplateFileToDevice] device:{GetDeviceLogStr(input.TEI)} " +
                    $"CopyDataToUSBDisk DiskVolume:{strDiskDrive},xmlPath:{xmlPath}");

                // Progress stage 1 is sent with 0 before copying and with 100 after a successful
                // copy.
                GatherFlashProgress(input.TEI, 1, 0);
                //如果APN文件存在，先将APN文件拷贝到U盘
                if (!string.IsNullOrWhiteSpace(strApnFile) && File.Exists(strApnFile))
                {
                    // The result of the APN copy is only logged; a failed APN copy does not stop
                    // the template copy.
                    FileOperateEx.CopyDataToUSBDisk(strDiskDrive, strApnFile,
                        "apn_config.xml");
                    AppLogger.LogInfo(
                        $"[PushCpsTemplateFileToDevice] device:{GetDeviceLogStr(input.TEI)} copy apn file to device" +
                        ": " + strApnFile);
                }

                // The template is always stored as cpstemplate.xml on the volume path given,
                // whatever the source file is called.
                if (FileOperateEx.CopyDataToUSBDisk(strDiskDrive, xmlPath,
                        "cpstemplate.xml"))
                {
                    AppLogger.LogInfo(
                        $"[PushCpsTemplateFileToDevice] Device:{GetDeviceLogStr(input.TEI)} " +
                        $"set template info success.");

                    GatherFlashProgress(input.TEI, 1, 100);
                    ReportPushFileStatus(input, TaskStateCodes.TaskExecutedSuccess, 100,
                        TaskExecutedStatusCodes.PushFileSuccess);

                    return 0;
                }
                else
                {
                    AppLogger.LogWarning(
                        $"[PushCpsTemplateFileToDevice] Device:{GetDeviceLogStr(input.TEI)} " +
                        $"set template info failure,ensure disk available.");
                    ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.PushFileFailure);
                    return -4;
                }
            }
            catch (UnauthorizedAccessException uaex)
            {
                AppLogger.LogError(
                    $"[PushCpsTemplateFileToDevice] Device:{GetDeviceLogStr(input.TEI)} " +
                    $"set template info failure:{uaex.ToString()}");
                ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.PushFileUnauthorizedAccessAsDiskMode);
                return -5;
            }
            catch (IOException iox)
            {
                AppLogger.LogError(
                    $"[PushCpsTemplateFileToDevice] Device:{GetDeviceLogStr(input.TEI)} " +
                    $"set template info failure:{iox.ToString()}");
                ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure,
                    0,
                    TaskExecutedStatusCodes.PushFileErrorAsDiskMode);

                return -6;
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[PushCpsTemplateFileToDevice] Device:{GetDeviceLogStr(input.TEI)} " +
                    $"set template info failure:{ex.ToString()}");
                ReportPushFileStatus(input, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.PushFileErrorAsDiskMode);

                return -7;
            }
            finally
            {
                // The generated XML is deleted on every path that entered the try, success or
                // failure, so each push starts from a freshly generated file.
                AppLogger.LogInfo("[PushCpsTemplateFileToDevice] del xml: " + xmlPath);
                if (File.Exists(xmlPath))
                {
                    File.Delete(xmlPath);
                }
            }
        }

        /// <summary>
        /// 下发关机命令
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public int PowerOff(string sn)
        {
            try
            {
                // Return codes are 0 when the command is accepted, -2 for an unknown device, -3
                // when the command returns false and -4 for an exception.
                var device = GetDevice(sn);
                if (device == null)
                {
                    return -2; // 未找到设备
                }

                return (DeviceService.Instance.PowerOff(sn) ? 0 : -3);
            }
            catch (Exception e)
            {
                AppLogger.LogError(
                    $"[{MethodBase.GetCurrentMethod().Name}] send power off to " +
                    $" Device:{GetDeviceLogStr(sn)} " +
                    $" failed:{e.ToString()}");
                return -4;
            }
        }


        /// <summary>
        /// 下发重启命令
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public int RebootDevice(string sn)
        {
            try
            {
                // Uses the same return codes as PowerOff.
                var device = GetDevice(sn);
                if (device == null)
                {
                    return -2; // 未找到设备
                }

                return (DeviceService.Instance.SendRebootCommand(sn) ? 0 : -3);
            }
            catch (Exception e)
            {
                AppLogger.LogError(
                    $"[{MethodBase.GetCurrentMethod().Name}] send Reboot to" +
                    $" Device:{GetDeviceLogStr(sn)}" +
                    $" failed:{e.ToString()}");
                return -4;
            }
        }

        /// <summary>
        /// 服务进程退出前释放SDK资源
        /// </summary>
        /// <returns></returns>
        public int ReleaseResourceBeforeTerminated()
        {
            try
            {
                // Only heartbeats are stopped; the event handlers and consumer loops keep running.
                HeartbeatManager.Instance.StopAllHeartbeat();
                return 0;
            }
            catch (Exception e)
            {
                AppLogger.LogErrorWithException($"[{MethodBase.GetCurrentMethod().Name}] release resource failed",e);
                return -1;
            }
        }

        private bool IsG13(string model, string version)
        {
            // True only when both the model string and the firmware version match. The result is
            // passed to GatherPortManager with each gather task.
            return IsModelMatch(model) && IsVersionMatch(version);
        }

        private bool IsVersionMatch(string version)
        {
            // version must not be null. Anything from the first underscore on is cut off, unless
            // the underscore is the first character, and the rest must match V d.d.dd.ddd.dddd
            // exactly, with group 3 equal to 17 and group 5 equal to 0103. V1.0.17.002.0103_test
            // passes; V1.0.18.002.0103 fails on group 3.
            Regex r = new Regex(@"^V([0-9]{1})\.([0-9]{1})\.([0-9]{2})\.([0-9]{3})\.([0-9]{4})$");
            var match = r.Match(version.IndexOf("_") > 0 ? version.Substring(0, version.IndexOf("_")) : version);
            return match.Success && match.Groups[3].Value == "17" && match.Groups[5].Value == "0103";
        }

        private bool IsModelMatch(string model)
        {
            // Model strings shorter than 50 characters never match. Otherwise the 45th character,
            // at index 44, must be H.
            if (string.IsNullOrEmpty(model) || model.Length < 50)
            {
                return false;
            }

            return model.Substring(44, 1).Equals("H");
        }


        #region ThreadRun

        private void RunFWTask()
        {
            // LongRunning asks for a dedicated thread, because the consumer blocks on its queue
            // for the life of the object.
            Task.Factory.StartNew(new Action(ConsumerDeviceFWTaskBlock), TaskCreationOptions.LongRunning);
        }

        private void RunGATask()
        {
            Task.Factory.StartNew(new Action(ConsumerDeviceGATaskBlock), TaskCreationOptions.LongRunning);
        }

        private void ConsumerDeviceFWTaskBlock()
        {
            // Blocks until a task arrives; nothing in this class calls CompleteAdding, so the loop
            // keeps waiting. Each task is handed to its own thread-pool task, so several upgrades
            // can run at once and a slow one does not hold up the queue.
            foreach (var task in m_bcFWTask.GetConsumingEnumerable())
            {
                Action func = null;
                func = () =>
                {
                    var taskInfo = task.Item1;
                    var device = task.Item2;
                    AppLogger.LogInfo(
                        $"[ConsumerDeviceFWTaskBlock] Get device:{GetDeviceLogStr(device.SN)} disk drive.----------begin---------- ");
                    // A task whose device has unlinked, or has linked again with a new Guid since
                    // the task was queued, is dropped with only a log entry.
                    if (!m_cdDevs.ContainsKey(device.SN))
                    {
                        AppLogger.LogWarning(
                            $"[ConsumerDeviceFWTaskBlock] WsJalrevanMgr10 not exist device:{GetDeviceLogStr(device.SN)}.");
                        return;
                    }

                    if (device.Guid != m_cdDevs[device.SN].Guid)
                    {
                        AppLogger.LogWarning(
                            $"[ConsumerDeviceFWTaskBlock] Device:{GetDeviceLogStr(device.SN)} guid:{device.Guid.ToString()} has changed to {m_cdDevs[device.SN].Guid.ToString()}.");
                        return;
                    }

                    // GetDeviceDiskDrive blocks on DeviceService using the task's UPwd. On failure
                    // it has already sent the firmware failure report, so this task simply ends.
                    string strDiskDrive = GetDeviceDiskDrive(device.SN, taskInfo.UPwd, taskInfo, 1);

                    if (string.IsNullOrEmpty(strDiskDrive))
                    {
                        AppLogger.LogError(
                            $"[ConsumerDeviceFWTaskBlock] Device:{GetDeviceLogStr(device.SN)} get disk drive failed");
                        return;
                    }

                    AppLogger.LogInfo(
                        $"[ConsumerDeviceFWTaskBlock] Get device:{GetDeviceLogStr(device.SN)} disk drive:{strDiskDrive}" +
                        $" ----------end---------- ");
                    // CheckUpgradeRequirement looks the device up again and requires disk mode and
                    // a volume path before copying.
                    CheckUpgradeRequirement(taskInfo);
                };
                Task.Factory.StartNew(func);
            }
        }

        private void ConsumerDeviceGATaskBlock()
        {
            foreach (var task in m_bcGATask.GetConsumingEnumerable())
            {
                Action func = null;
                func = () =>
                {
                    var taskInfo = task.Item1;
                    var device = task.Item2;
                    AppLogger.LogInfo(
                        $"[ConsumerDeviceGATaskBlock] Get device:{GetDeviceLogStr(device.SN)} disk drive.----------begin---------- ");
                    // This consumer checks the device against DeviceService's record rather than
                    // m_cdDevs.
                    var ddevice = DeviceService.Instance.FindDevice(device.SN);
                    if (ddevice == null)
                    {
                        AppLogger.LogWarning(
                            $"[ConsumerDeviceGATaskBlock] not exist device:{GetDeviceLogStr(device.SN)}. ");
                        return;
                    }

                    if (device.Guid != ddevice.Guid)
                    {
                        AppLogger.LogWarning(
                            $"[ConsumerDeviceGATaskBlock] Device:{GetDeviceLogStr(device.SN)} guid:{device.Guid.ToString()} has changed to {m_cdDevs[device.SN].Guid.ToString()}.");
                        return;
                    }

                    // taskType 0 makes GetDeviceDiskDrive report failures through the gather
                    // callback.
                    string strDiskDrive = GetDeviceDiskDrive(device.SN, taskInfo.UPwd, taskInfo, 0);

                    if (string.IsNullOrEmpty(strDiskDrive))
                    {
                        AppLogger.LogError(
                            $"[ConsumerDeviceGATaskBlock] Device:{GetDeviceLogStr(device.SN)} get disk drive failed.");
                        return;
                    }

                    AppLogger.LogInfo(
                        $"[ConsumerDeviceGATaskBlock] Get device:{GetDeviceLogStr(device.SN)} disk drive:{strDiskDrive}.----------end---------- ");
                    // StartGatherFile repeats the device, volume and OnlineGuid checks before
                    // handing the task to GatherPortManager.
                    StartGatherFile(taskInfo);
                };
                Task.Factory.StartNew(func);
            }
        }

        #endregion

        #region SendResult2Service

        /// <summary>
        /// 发送设备连接状态信息
        /// </summary>
        /// <param name="device"></param>
        /// <param name="curState"></param>
        private void ReportTerminalLinkState(Device device, int curState)
        {
            // Builds the full link report. It includes the device's Guid as OnlineGuid, which
            // later gather tasks carry back for SetTaskGaInfo and StartGatherFile to compare.
            var state = new TerminalStatusInfo();
            state.Model = device.ModelNumber;
            state.TEI = device.SN;
            state.PortType = "1";
            state.PortName = device.HubIndex + "-" + device.PortIndex;
            state.State = curState.ToString();
            state.OnlineGuid = device.Guid.ToString();
            // ExParams is a JSON string. Battery, resolution, Unit, DeviceId, CSRVersion and
            // UnitNo are fixed values rather than device readings, and DeviceMode is 0 for setting
            // mode and 1 otherwise.
            state.ExParams = JsonHelper.SerializeParams(new ExParams()
            {
                Owner = device.UserName,
                PSN = device.UserId,
                Unit = "",
                DeviceId = "",
                ModelName = device.ModelName,
                ModelNumber = device.ModelNumber,
                FwVersion = device.HostVersion,
                Battery = 0,
                ResolutionWidth = 1024,
                ResolutionHeight = 768,
                IdCode = device.IdCode,
                DeviceMode = device.DeviceMode == DeviceMode.SettingMode ? "0" : "1", //设备模式
                RcdbVersion = device.ConfigurationVersion,
                CSRVersion = "",
                UnitNo = ""
            });

            // With no callback registered the report is dropped silently.
            if (pTerminalStatusCallback != null)
            {
                AppLogger.LogDebug(
                    $"[DeviceConnectCallback] Device:{GetDeviceLogStr(device.SN)} " +
                    $"has send {(curState == DeviceLinkedStateCodes.Linked ? "linked" : "unlinked")} call back.");
                pTerminalStatusCallback(state);
                AppLogger.LogInfo(
                    $"[DeviceConnectCallback] Device:{GetDeviceLogStr(device.SN)} " +
                    $"has send {(curState == DeviceLinkedStateCodes.Linked ? "linked" : "unlinked")} call back.");
            }
        }

        /// <summary>
        /// 发送设备状态信息
        /// </summary>
        /// <param name="device"></param>
        /// <param name="curState"></param>
        private void ReportTerminalState(Device device, int curState)
        {
            // A lighter report used for link errors and pre-link notices: State carries a status
            // code, ExParams is an empty object and OnlineGuid is left unset.
            var state = new TerminalStatusInfo();

            state.Model = device.ModelNumber ?? "";
            state.TEI = device.SN;
            state.PortType = "1";
            state.PortName = device.HubIndex + "-" + device.PortIndex;
            state.State = curState.ToString();
            state.ExParams = JsonHelper.SerializeParams(new ExParams());

            if (pTerminalStatusCallback != null)
            {
                AppLogger.LogDebug(
                    $"[DeviceLinkStatusCallback] Device:{GetDeviceLogStr(device.SN)} send link state:{curState} to server. ************begin");
                pTerminalStatusCallback(state);
                AppLogger.LogInfo(
                    $"[DeviceLinkStatusCallback] Device:{GetDeviceLogStr(device.SN)} send link state:{curState} to server. ************end");
            }
        }



        /// <summary>
        /// 调用写频下发文件回调函数上报结果
        /// </summary>
        /// <param name="pTaskInfo">文件下发任务对象</param>
        /// <param name="state">任务状态</param>
        /// <param name="curValue">当前值</param>
        /// <param name="errorMsg">错误代码</param>
        private void ReportPushFileStatus(TaskPfInfo pTaskInfo, int state, int curValue
            , int errorMsg)
        {
            // A null task is ignored, so validation failures on a null input can still call this
            // method.
            if (pTaskInfo == null)
            {
                return;
            }

            var pExecStatus = new ExecPushFileStatusInfo();
            pExecStatus.Model = pTaskInfo.Model;
            pExecStatus.TEI = pTaskInfo.TEI;
            pExecStatus.TaskID = pTaskInfo.TaskID;
            pExecStatus.PortType = pTaskInfo.PortType;
            pExecStatus.PortName = pTaskInfo.PortName;
            // OptFlag tags the report kind: 8 for file pushes, 0 for writes and reads, 1 for
            // firmware and 2 for gathering.
            pExecStatus.OptFlag = "8";
            pExecStatus.State = state.ToString();
            pExecStatus.Progress = curValue.ToString();
            // -1 means no error and becomes an empty ErrMsg; any other code is sent as its decimal
            // text, so 5 becomes "5".
            pExecStatus.ErrMsg = errorMsg == -1 ? string.Empty : errorMsg.ToString();

            if (pExecTaskPushFileStatusCallBack != null)
            {
                pExecTaskPushFileStatusCallBack(pExecStatus);
            }
        }

        /// <summary>
        /// 上报状态信息
        /// </summary>
        /// <param name="Password"></param>
        /// <param name="pTaskInfo"></param>
        /// <param name="State"></param>
        /// <param name="Progress"></param>
        /// <param name="ErrMsg"></param>
        private void ReportWpStatus(string Password, TaskWpInfo pTaskInfo,
            int State, int Progress, int ErrMsg)
        {
            // The single password is written into all three password fields, and the write account
            // into all three account fields.
            ExecWpStatusInfo info = default(ExecWpStatusInfo);
            info.Model = pTaskInfo.Model;
            info.TEI = pTaskInfo.TEI;
            info.TaskID = pTaskInfo.TaskID;
            info.PortType = pTaskInfo.PortType;
            info.PortName = pTaskInfo.PortName;
            info.OptFlag = "0";
            info.RAcount = pTaskInfo.WAcount;
            info.RPwd = Password;
            info.WAcount = pTaskInfo.WAcount;
            info.WPwd = Password;
            info.UAcount = pTaskInfo.WAcount;
            info.UPwd = Password;
            info.State = State.ToString();
            info.Progress = Progress.ToString();
            info.ErrMsg = ErrMsg == -1 ? string.Empty : ErrMsg.ToString();
            if (pExecTaskWpStatusCallBack != null)
            {
                pExecTaskWpStatusCallBack(info);
            }
        }

        private void ReportReadStatus(string Password, TaskReadInfo pTaskInfo, int state, int Progress,
            int ErrMsg, string Path)
        {
            // Path is empty for every report except success, which carries the temp template file.
            ExecReadStatusInfo info = new ExecReadStatusInfo();
            info.Model = pTaskInfo.Model;
            info.TEI = pTaskInfo.TEI;
            info.TaskID = pTaskInfo.TaskID;
            info.PortType = pTaskInfo.PortType;
            info.PortName = pTaskInfo.PortName;
            info.OptFlag = "0";
            info.State = state.ToString();
            info.Progress = Progress.ToString();
            info.ErrMsg = ErrMsg == -1 ? string.Empty : ErrMsg.ToString();
            info.Path = Path;
            if (pExecTaskReadStatusCallBack != null)
            {
                pExecTaskReadStatusCallBack(info);
            }
        }

        /// <summary>
        /// 执行固件包下发文件状态返回
        /// </summary>
        /// <param name="pTaskInfo">文件任务</param>
        /// <param name="state">文件下发任务状态</param>
        /// <param name="curValue">当前值</param>
        /// <param name="errorMsg">错误代码：没有则填-1</param>
        private void ReportFwStatus(TaskFwInfo pTaskInfo, int state, int curValue, int errorMsg)
        {
            var pExecStatus = new ExecFwStatusInfo();

            pExecStatus.Model = pTaskInfo.Model;
            pExecStatus.TEI = pTaskInfo.TEI;
            pExecStatus.TaskID = pTaskInfo.TaskID;
            pExecStatus.PortType = pTaskInfo.PortType;
            pExecStatus.PortName = pTaskInfo.PortName;
            pExecStatus.OptFlag = "1";
            pExecStatus.State = state.ToString();
            pExecStatus.Progress = curValue.ToString();
            pExecStatus.ErrMsg = errorMsg == -1 ? string.Empty : errorMsg.ToString();

            if (pExecTaskFwStatusCallBack != null)
            {
                pExecTaskFwStatusCallBack(pExecStatus);
            }
        }


        /// <summary>
        /// Converts the int code to the string form, turning -1 into an empty string, and defers to
        /// the string overload.
        /// </summary>
        private int ReportGaStatus(TaskGaInfo pTaskInfo, int state, int curValue, int errorMsg)
        {
            return ReportGaStatus(pTaskInfo, state, curValue,
                errorMsg == -1 ? string.Empty : errorMsg + "");
        }

        /// <summary>
        /// 文件采集结果返回
        /// </summary>
        ///<param name="pTaskInfo"></param>
        ///<param name="state">采集任务状态</param>
        /// <param name="curValue">当前值</param>
        /// <param name="errorMsg">错误代码：没有则填null</param>
        private int ReportGaStatus(TaskGaInfo pTaskInfo, int state, int curValue, string errorMsg)
        {
            // Failure reports first check the task's target drives. If any drive is not ready, the
            // error code is replaced by GatherDiskDisconnect, whatever the caller passed.
            if (state == TaskStateCodes.TaskExecutedFailure)
            {
                var isReady = IsDisksReady(pTaskInfo.Path);
                if (!isReady)
                {
                    errorMsg = TaskExecutedStatusCodes.GatherDiskDisconnect + "";
                }
            }

            var pExecStatus = new ExecGaStatusInfo();
            {
                pExecStatus.Model = pTaskInfo.Model;
                pExecStatus.TEI = pTaskInfo.TEI;
                pExecStatus.ProductId = pTaskInfo.ProductId;
                pExecStatus.TaskID = pTaskInfo.TaskID;
                pExecStatus.PortType = pTaskInfo.PortType;
                pExecStatus.PortName = pTaskInfo.PortName;
                pExecStatus.OptFlag = "2";
                pExecStatus.State = state + "";
                pExecStatus.Path = pTaskInfo.Path;
                pExecStatus.Progress = curValue + "";
                pExecStatus.ErrMsg = errorMsg;
            }

            var ret = 0;
            // The host's return value decides whether a second report goes out:
            // GatherDiskDisconnect makes the same status go out again with that code as ErrMsg.
            // The method returns 0 when no callback is registered.
            if (pExecTaskGaStatusCallBack != null)
            {
                ret = pExecTaskGaStatusCallBack(pExecStatus);
                if (ret == TaskExecutedStatusCodes.GatherDiskDisconnect)
                {
                    pExecStatus.ErrMsg = TaskExecutedStatusCodes.GatherDiskDisconnect + "";
                    AppLogger.LogInfo($"[FWCallback] report to ids timeout report network error to ids.");
                    pExecTaskGaStatusCallBack(pExecStatus);
                }
            }

            return ret;
        }

        /// <summary>
        /// 判断，多个磁盘是否有效的
        /// </summary>
        /// <param name="path">磁盘路径，以;分隔</param>
        /// <returns></returns>
        private bool IsDisksReady(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                // A blank path counts as ready.
                return true;
            }

            var ret = true;
            // path lists targets separated by ';', for example D:\a;E:\b, and each is checked by
            // its drive root. Blank entries are skipped.
            var drivers = path.Split(';');

            foreach (var driver in drivers)
            {
                if (!string.IsNullOrWhiteSpace(driver))
                {
                    try
                    {
                        var driveName = Path.GetPathRoot(driver);
                        AppLogger.LogInfo("[IsDisksReady] check driver is ready begin:" + driveName);
                        // A relative entry has an empty root, which DriveInfo rejects with an
                        // exception; the catch then marks the result not ready.
                        var di = new DriveInfo(driveName);
                        if (!di.IsReady)
                        {
                            AppLogger.LogWarning("[IsDisksReady] check driver is ready end, isReady is false:" +
                                                  driveName);
                            ret = false;
                            // The first drive that is not ready ends the loop. An exception marks
                            // the result false but lets the loop go on.
                            break;
                        }

                        AppLogger.LogInfo("[IsDisksReady] check driver is ready end, isReady is true:" +
                                              driveName);
                    }
                    catch (Exception ex)
                    {
                        AppLogger.LogErrorWithException("[IsDisksReady] get total space of disk drive failed" + path, ex);
                        ret = false;
                    }
                }
            }

            return ret;
        }

        #endregion


        #region Conversation

        private bool WriteFrequencyWithTF(TaskWpInfo pTaskInfo, ref string password)
        {
            // Writes the file at the task's Path in one call. The password ref is updated only
            // after success, and only when DeviceService's record shows a changed write password.
            var ret = DeviceService.Instance.WriteMixedFrequency(
                pTaskInfo.TEI, pTaskInfo.WPwd, pTaskInfo.Path);
            if (!ret)
            {
                return false;
            }

            //如果设备修改了写频密码，使用新的密码
            var device = GetDevice(pTaskInfo.TEI);
            if (!string.IsNullOrEmpty(device.UpdatePassword))
            {
                password = device.UpdatePassword;
            }

            return true;
        }

        private string GetTFTemplateFile(TaskReadInfo pTaskInfo)
        {
            // Each read gets a new GUID-named .tcf file in %TEMP%, so concurrent reads do not
            // overwrite each other.
            string strXmlPath = Path.Combine(GetTempDataFile(), Guid.NewGuid().ToString() + ".tcf");
            // ReadFrequency returns the path of a file it produced; that file is copied to the
            // temp name, not moved.
            string strTemFile = DeviceService.Instance.ReadFrequency(pTaskInfo.TEI, pTaskInfo.Pwd, 1, "");
            File.Copy(strTemFile, strXmlPath, true);
            return strXmlPath;
        }

        #endregion

        #region StartGather

        /// <summary>
        /// 设置采集任务
        /// </summary>
        /// <param name="pTaskInfo"></param>
        /// <returns></returns>
        private bool StartGatherFile(TaskGaInfo pTaskInfo)
        {
            // Checks the device, its volume path and the task's OnlineGuid, then hands the task to
            // GatherPortManager. A true result means only that the task was handed over.
            var device = GetDevice(pTaskInfo.TEI);
            if (device == null)
            {
                AppLogger.LogError(
                    $"[DiskGatherFile] Device:{GetDeviceLogStr(pTaskInfo.TEI)} gathered data failure,device not exist.");
                ReportGaStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.DataGatheringCheckDeviceConnection);
                return false;
            }

            var diskDrive = device.DiskVolumePhysicalPath;
            if (string.IsNullOrEmpty(diskDrive))
            {
                AppLogger.LogError(
                    $"[DiskGatherFile] Device:{GetDeviceLogStr(pTaskInfo.TEI)} gathered data failure,device " +
                    $"disk drive is null or empty.");
                ReportGaStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.DataGatheringGetDiskDriveFailure);
                return false;
            }

            // A Guid mismatch ends the task without any report, as in SetTaskGaInfo.
            if (!string.IsNullOrWhiteSpace(pTaskInfo.OnlineGuid))
            {
                if (pTaskInfo.OnlineGuid != device.Guid.ToString())
                {
                    AppLogger.LogWarning(
                        $"[DiskGatherFile] Device:{GetDeviceLogStr(pTaskInfo.TEI)} gather data failure, device reonline, task online guid:{pTaskInfo.OnlineGuid}.");
                    return false;
                }
            }

            // The hub-port key matches the one DeviceLinked registers.
            var portName = $"{device.HubIndex}-{device.PortIndex}";
            var isG13 = IsG13(device.ModelNumber, device.HostVersion);
            // GatherPortManager receives the reporting method and the four device-command wrappers
            // below, so the gather commands and reports for this task go through this class.
            GatherPortManager.Instance.InitialGatherTask(portName, GetDeviceLogStr(pTaskInfo.TEI),
                pTaskInfo, diskDrive, ReportGaStatus, StartGatherFlashData, StopGatherFlashData,
                GatherFlashProgress, GatherFlashException, isG13);
            return true;
        }


        /// <summary>
        /// 发送开始采集命令
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        private bool StartGatherFlashData(string sn)
        {
            return DeviceService.Instance.SendStartGatherFlashCommand(sn);
        }

        private bool StopGatherFlashData(string sn)
        {
            return DeviceService.Instance.SendStopGatherFlashCommand(sn);
        }

        private bool GatherFlashProgress(string sn, int process, int total)
        {
            return DeviceService.Instance.SendGahterProgress(sn, process, total);
        }

        private bool GatherFlashException(string sn)
        {
            return DeviceService.Instance.SendGatherExceptionFlashCommand(sn);
        }

        #endregion


        #region StartUpgrade

        private bool CheckUpgradeRequirement(TaskFwInfo pTaskInfo)
        {
            // Shared by the disk-mode path of SetTaskFwInfo and the firmware consumer. The device
            // must be known, in disk mode and mounted before CopyFirmwarePackage runs.
            var device = GetDevice(pTaskInfo.TEI);
            if (device == null)
            {
                AppLogger.LogWarning(
                    $"[CopyFirmwarePackage] Device:{GetDeviceLogStr(pTaskInfo.TEI)} upgrade firmware package failure,device not exist.");
                ReportFwStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.UpgradeCheckDeviceConnection);
                return false;
            }

            //disk mode upgrade
            string strDiskDrive = device.DiskVolumePhysicalPath;
            if (device.DeviceMode != DeviceMode.DiskMode || string.IsNullOrEmpty(strDiskDrive))
            {
                AppLogger.LogWarning(
                    $"[CopyFirmwarePackage] Device:{GetDeviceLogStr(pTaskInfo.TEI)} upgrade firmware package failure,disk drive is null or empty.");
                ReportFwStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.UpgradeFailureGetDiskDriveFailure);
                return false;
            }

            return CopyFirmwarePackage(pTaskInfo, strDiskDrive);
        }

        // copy firmware file to target device.
        private bool CopyFirmwarePackage(TaskFwInfo pTaskInfo, string strDiskDrive)
        {
            string strSourceFile = pTaskInfo.Path;

            try
            {
                // Progress arrives as a fraction: 0.42 is reported as 42 with state executing. A
                // negative value is reported as a failure, with the truncated negative number as
                // the progress.
                Action<string, double> onProgress = (path, percent) =>
                {
                    if (percent >= 0)
                    {
                        ReportFwStatus(pTaskInfo, TaskStateCodes.TaskExecuting, (int) (percent * 100), -1);
                    }
                    else
                    {
                        ReportFwStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, (int) percent,
                            TaskExecutedStatusCodes.UpgradeDiskForbiddenWriteData);
                    }
                };

                // Progress stage 3 marks a firmware copy: 0 now, and 100 after success.
                GatherFlashProgress(pTaskInfo.TEI, 3, 0);

                // The package keeps its own file name on the device volume. CopyDataToUSBDisk takes
                // folders, so the package's folder is given and filtered to the package itself.
                string strPackage = Path.GetFullPath(strSourceFile);
                Func<string, bool> isPackage = f => string.Equals(Path.GetFullPath(f), strPackage, StringComparison.OrdinalIgnoreCase);
                // Only the package file passes the filter, which compares full paths ignoring
                // case.
                if (FileOperateEx.CopyDataToUSBDisk(strDiskDrive, new string[] {Path.GetDirectoryName(strPackage)}, "", isPackage, onProgress, false))
                {
                    AppLogger.LogInfo(
                        $"[CopyFirmwarePackage] Device:{GetDeviceLogStr(pTaskInfo.TEI)} upgrade firmware package success.");
                    ReportFwStatus(pTaskInfo, TaskStateCodes.TaskExecutedSuccess, 100,
                        TaskExecutedStatusCodes.UpgradedSuccess);
                    // After a successful copy the device is rebooted. If that command fails, a
                    // switch back to setting mode is tried instead, which can wait about ten
                    // seconds.
                    var succ = DeviceService.Instance.SendRebootCommand(pTaskInfo.TEI);
                    if (!succ)
                    {
                        SwitchDiskModeToSettingMode(pTaskInfo.TEI);
                    }

                    GatherFlashProgress(pTaskInfo.TEI, 3, 100);
                    return true;
                }
                else
                {
                    AppLogger.LogWarning(
                        $"[CopyFirmwarePackage] Device:{GetDeviceLogStr(pTaskInfo.TEI)} upgrade firmware package failure,ensure disk available.");
                    ReportFwStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.UpgradeDiskForbiddenWriteData);
                    return false;
                }
            }
            catch (UnauthorizedAccessException udx)
            {
                AppLogger.LogError(
                    $"[CopyFirmwarePackage] Device:{GetDeviceLogStr(pTaskInfo.TEI)} upgrade firmware package " +
                    $"failure:{udx.ToString()}");
                ReportFwStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.UpgradeDiskForbiddenWriteData);

                return false;
            }
            catch (IOException ix)
            {
                AppLogger.LogError(
                    $"[CopyFirmwarePackage] Device:{GetDeviceLogStr(pTaskInfo.TEI)} upgrade firmware package failure:{ix.ToString()}");
                ReportFwStatus(pTaskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                    TaskExecutedStatusCodes.UpgradeDiskForbiddenWriteData);

                return false;
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[CopyFirmwarePackage] Device:{GetDeviceLogStr(pTaskInfo.TEI)} upgrade firmware package" +
                    $" failure:{ex.ToString()}");

                return false;
            }
        }

        #endregion


        #region GetDiskDrive

        /// <summary>
        /// 获取临时数据目录
        /// </summary>
        /// <returns></returns>
        private string GetTempDataFile()
        {
            // Resolves the TEMP environment variable to a full path and creates that folder if it
            // is missing. If TEMP is unset, DirectoryInfo throws.
            string tempPath = Environment.GetEnvironmentVariable("TEMP");
            var dirInfo = new DirectoryInfo(tempPath);
            string fullName = dirInfo.FullName;
            if (!Directory.Exists(fullName))
            {
                Directory.CreateDirectory(fullName);
            }

            return fullName;
        }

        /// <summary>
        /// 获取设备盘符
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="strPassword"></param>
        /// <param name="taskInfo"></param>
        /// <param name="taskType"></param>
        /// <returns></returns>
        private string GetDeviceDiskDrive(string sn, string strPassword, object taskInfo, int taskType)
        {
            try
            {
                // Blocks on the async call. Result wraps task faults in AggregateException, so the
                // first two catch clauses only see exceptions raised before the task is returned,
                // and the AggregateException branch handles the rest.
                return
                    DeviceService.Instance.GetDiskDriveAsyncEx(sn, strPassword)
                        .Result;
            }
            catch (DeviceNotFoundException ex)
            {
                AppLogger.LogError(
                    $"[GetDeviceDiskDrive]Get device:{GetDeviceLogStr(sn)} disk drive failed:{ex.ToString()}");
                // taskType picks the report channel: 0 for gathering, 1 for firmware; any other
                // value sends no report.
                if (taskType == 0)
                {
                    ReportGaStatus((TaskGaInfo) taskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.DataGatheringCheckDeviceConnection);
                }
                else if (taskType == 1)
                {
                    ReportFwStatus((TaskFwInfo) taskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                        TaskExecutedStatusCodes.UpgradeCheckDeviceConnection);
                }
            }
            catch (DeviceAuthorticationExcption ex2)
            {
                AppLogger.LogError(
                    $"[GetDeviceDiskDrive]Get device disk drive failed:{ex2.ToString()}");
                if (ex2.ErrorCode == MessageCodes.PasswordError)
                {
                    if (taskType == 0)
                    {
                        ReportGaStatus((TaskGaInfo) taskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                            TaskExecutedStatusCodes.PasswordError);
                    }
                    else if (taskType == 1)
                    {
                        ReportFwStatus((TaskFwInfo) taskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                            TaskExecutedStatusCodes.PasswordError);
                    }
                }
                else
                {
                    if (taskType == 0)
                    {
                        ReportGaStatus((TaskGaInfo) taskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                            TaskExecutedStatusCodes.DataGatheringLoginFailure);
                    }
                    else if (taskType == 1)
                    {
                        ReportFwStatus((TaskFwInfo) taskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                            TaskExecutedStatusCodes.UpgradeLoginFailure);
                    }
                }
            }
            catch (AggregateException aex)
            {
                // Handle counts an inner exception as handled only when the predicate returns
                // true. Those returning false are rethrown in a new AggregateException that leaves
                // this method, because the catch clause below does not catch exceptions thrown
                // from a sibling catch block.
                aex.Handle(e =>
                {
                    if (e is DeviceServiceException)
                    {
                        var ex = e as DeviceServiceException;
                        AppLogger.LogError(
                            $"[GetDeviceDiskDrive]Get device {sn} disk drive failed :{ex.ToString()}");
                        // An SetMSDCFailed code produces a mode-switch failure report to the host.
                        // Other service errors report a disk-drive failure and are treated as
                        // handled, so they return an empty drive.
                        if (ex.ErrorCode != MessageCodes.SetMSDCFailed)
                        {
                            switch (taskType)
                            {
                                case 0:
                                    ReportGaStatus((TaskGaInfo) taskInfo,
                                        TaskStateCodes.TaskExecutedFailure, 0,
                                        TaskExecutedStatusCodes.DataGatheringGetDiskDriveFailure);
                                    break;
                                case 1:
                                    ReportFwStatus((TaskFwInfo) taskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                                        TaskExecutedStatusCodes.UpgradeFailureGetDiskDriveFailure);
                                    break;
                                default:
                                    break;
                            }

                            return true;
                        }

                        switch (taskType)
                        {
                            case 0:
                                ReportGaStatus((TaskGaInfo) taskInfo,
                                    TaskStateCodes.TaskExecutedFailure, 0,
                                    TaskExecutedStatusCodes.DataGatheringSwitchDiskModeFailure);
                                break;
                            case 1:
                                ReportFwStatus((TaskFwInfo) taskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                                    TaskExecutedStatusCodes.UpgradeSwitchDiskModeFailure);
                                break;
                            default:
                                break;
                        }
                    }
                    else if (e is DeviceAuthorticationExcption)
                    {
                        var ex = e as DeviceAuthorticationExcption;
                        AppLogger.LogError(
                            $"[GetDeviceDiskDrive]Get device {sn} disk drive failed:{ex.ToString()}");

                        switch (taskType)
                        {
                            case 0:
                                ReportGaStatus((TaskGaInfo) taskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                                    ex.ErrorCode == MessageCodes.PasswordError
                                        ? TaskExecutedStatusCodes.PasswordError
                                        : TaskExecutedStatusCodes.DataGatheringLoginFailure);
                                break;
                            case 1:
                                ReportFwStatus((TaskFwInfo) taskInfo, TaskStateCodes.TaskExecutedFailure, 0,
                                    ex.ErrorCode == MessageCodes.PasswordError
                                        ? TaskExecutedStatusCodes.PasswordError
                                        : TaskExecutedStatusCodes.DataGatheringLoginFailure);
                                break;
                            default:
                                break;
                        }
                    }
                    else if (e is TaskCanceledException)
                    {
                        var ex = e as TaskCanceledException;
                        AppLogger.LogError(
                            $"[GetDeviceDiskDrive]Get device {sn} disk drive failed:{ex.ToString()}, " +
                            $"cancel by user, maybe device remove or re-insert");
                    }
                    else
                    {
                        AppLogger.LogError(
                            $"[GetDeviceDiskDrive]Get device {sn} disk drive failed:{aex.ToString()}, other AggregateException");
                    }

                    // Reached for SetMSDCFailed, authentication errors, cancellation and unknown
                    // errors, so Handle rethrows these after any report above.
                    return false;
                });
            }
            catch (Exception ex)
            {
                AppLogger.LogError(
                    $"[GetDeviceDiskDrive]Get device disk drive failed:{ex.ToString()}, other exception");
            }

            // Every handled failure returns an empty string, and both consumers treat that as the
            // end of the task.
            return string.Empty;
        }

        #endregion


        #region Util

        private void InitLog()
        {
            // Requests the two named log4net loggers, which log4net creates on first request.
            var log = LogManager.GetLogger("MainLogger");
            var dsLog = LogManager.GetLogger("DeviceServiceLogger");
        }

        public void ClearLogsBefore()
        {
            DeviceService.Instance.ClearLogsBefore();
        }

        #region DateService Event

        private void OnUsbLinkChanged(object sender, UsbLinkChangedEventArgs e)
        {
            // Events without a device are ignored.
            if (e.Device == null)
            {
                return;
            }

            switch (e.Device.LinkedStatus)
            {
                case DeviceLinkStatus.Linked:
                {
                    DeviceLinked(e.Device);
                    break;
                }
                case DeviceLinkStatus.UnLinked:
                {
                    DeviceUnLinked(e.Device);
                    break;
                }
                // Any status other than Linked or UnLinked is handled as a link.
                default:
                {
                    DeviceLinked(e.Device);
                    break;
                }
            }

            // 停止发送心跳包
            HeartbeatManager.Instance.StopSendHeartbeatTo(e.Device.SN);
        }

        private void OnUsbLinkedError(object sender, UsbLinkedErrorEventArgs e)
        {
            // The link error reaches the host as a terminal status whose State is the sync-failure
            // code.
            ReportTerminalState(e.Device, TaskExecutedStatusCodes.ReadDeviceInfoSyncDeviceInfoFailure);
            AppLogger.LogError(
                $"[UsbLinkedError] Device:{e.Device.SN} linked error, report state" +
                $"{TaskExecutedStatusCodes.ReadDeviceInfoSyncDeviceInfoFailure}");
        }

        private void OnUsbLinkedPreReport(object sender, PreReportUsbLinkedEventArgs e)
        {
            // Sent ahead of the full link report from DeviceLinked, with the pre-report code as
            // State.
            ReportTerminalState(e.Device, TaskExecutedStatusCodes.ReadDeviceInfoPreReportDeviceLined);
            AppLogger.LogInfo(
                $"[OnUsbLinkedPreReport] Device:{e.Device.SN} linked, report state" +
                $"{TaskExecutedStatusCodes.ReadDeviceInfoPreReportDeviceLined}");
        }

        /// <summary>
        /// 添加设备
        /// </summary>
        /// <param name="device"></param>
        private void DeviceLinked(Device device)
        {
            // 如果已经存在，删除老device记录,解决插入的device和旧的device的sn相同的问题
            if (m_cdDevs.ContainsKey(device.SN))
            {
                // When a known SN links again, DeviceUnLinked receives the new object, but its
                // TryRemove swaps in the stored old one. The port reset and unlinked report
                // therefore describe the old connection, and the host sees unlinked and then
                // linked.
                DeviceUnLinked(device);
            }

            // 老的被移除，那么需要重新添加
            if (!m_cdDevs.ContainsKey(device.SN))
            {
                // TryAdd stores the new record, whose Guid is what queued tasks and OnlineGuid
                // checks are later compared against.
                m_cdDevs.TryAdd(device.SN, device);
            }

            var port = $"{device.HubIndex}-{device.PortIndex}";
            // The port is registered with GatherPortManager and the host is told before this
            // method returns.
            GatherPortManager.Instance.AddPort(port);
            ReportTerminalLinkState(device, DeviceLinkedStateCodes.Linked);
        }


        /// <summary>
        /// 移除设备
        /// </summary>
        /// <param name="device"></param>
        private void DeviceUnLinked(Device device)
        {
            const string str = "JALREVAN Device {0}-{1} start Remove!";

            // Logged before the null check, with empty strings used when the device is null.
            AppLogger.LogInfo(
                string.Format(str, device?.SN ?? "", device?.Guid.ToString() ?? ""));

            if (device == null)
            {
                return;
            }

            // The mode log reads the object passed in, before it is swapped for the stored record.
            if (device.DeviceMode == DeviceMode.DiskMode)
            {
                AppLogger.LogInfo(
                    $"[RemoveDevice] Device:{GetDeviceLogStr(device.SN)} is Removed,Disk Mode,Disk Drive:{device.DiskDrive}.");
            }
            else
            {
                AppLogger.LogInfo(
                    $"[RemoveDevice] Device:{GetDeviceLogStr(device.SN)} is Removed,Setting Mode.");
            }

            //判断device是否存在，如果已经存在，删除老device记录
            if (m_cdDevs.ContainsKey(device.SN))
            {
                //返回释放的对象
                m_cdDevs.TryRemove(device.SN, out device);
            }

            // From here device is the record removed from m_cdDevs when one existed, and otherwise
            // the object passed in.
            var port = $"{device.HubIndex}-{device.PortIndex}";
            GatherPortManager.Instance.ResetPort(port);
            ReportTerminalLinkState(device, DeviceLinkedStateCodes.UnLinked);
        }

        #endregion

        /// <summary>
        /// 查找设备
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        private Device GetDevice(string sn)
        {
            // Asks DeviceService rather than m_cdDevs, so the result reflects DeviceService's
            // current record for the SN; callers must handle null.
            var device = DeviceService.Instance.FindDeviceBySN(sn);
            return device;
        }

        /// <summary>
        /// 获取设备日志标识
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        private string GetDeviceLogStr(string sn)
        {
            // Devices in the link map are logged as sn-guid, so log lines from separate
            // connections of one device can be told apart; others are logged as the bare sn.
            if (!m_cdDevs.ContainsKey(sn))
                return sn;
            return string.Format("{0}-{1}", sn, m_cdDevs[sn].Guid);
        }

        #endregion

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
        }
    }
}
