/*
 * Base device model that runs JSON commands against a device and waits for its replies. Each
 * hardware operation does the same steps: connect, build a command with a new GUID, send it,
 * register the GUID as pending in CommandCollection, then block while polling for a result. Reply
 * text comes back through PauseCommand. It deserializes the reply, branches on its Command,
 * updates the device's state and writes "1" or "0" under the GUID that the waiting call reads. A
 * re-armed one-shot timer sends a heartbeat every 2 s and disconnects after missed replies. The
 * transport members (Connect, IsConnected, SendCommand, DisConnect) are virtual stubs here, and
 * subclasses supply them.
 */
using GALTANEX.DeviceSDK.Extensions;
using GALTANEX.DeviceService.Extensions;
using GALTANEX.DeviceService.Extensions.SerializerOperation;
using log4net;
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace GALTANEX.DeviceService.Model
{
    public class CalviriaDevice : DeviceBase
    {
        #region Variable
        protected const int HeartBeatIntervelTimeSpan = 2000;               //心跳命令发送间隔
        protected const int HeartBeatIntervelTimes = 3;                     //3次心跳失败则与设备断开连接，重新建立连接
        /// <summary>
        /// Incremented on every heartbeat timer tick, not only on failures, and reset to 0 only by
        /// a successful HeartBeat reply in PauseCommand.
        /// </summary>
        protected int HeatBeatTimeoutTimes = 0;                             //记录心跳的失败次数
        private Timer mRefreshTimer;
        #endregion

        /// <summary>
        /// When true, GetCommandResult stops polling and returns false;
        /// CalviriaDeviceCDC.DisConnect sets it.
        /// </summary>
        protected bool _colsing = false;

        #region Property
        /// <summary>
        /// Read by CalviriaDeviceCDC.Connect to choose between enabling and disabling DTR and RTS.
        /// </summary>
        private bool mIsAmbaUSB = false;

        /// <summary>
        /// 是否是Amba USB设备，这种设备的串口需要额外设置
        /// </summary>
        public bool IsAmbaUsb
        {
            get { return mIsAmbaUSB; }
            set { mIsAmbaUSB = value; }
        }
        #endregion

        /// <summary>
        /// 是否已连接设备
        /// </summary>
        /// <returns></returns>
        public virtual bool IsConnected()
        {
            return false;
        }

        /// <summary>
        /// 连接设备
        /// </summary>
        /// <returns></returns>
        public virtual bool Connect()
        {
            return false;
        }


        /// <summary>
        /// 关闭连接
        /// </summary>
        public virtual void DisConnect()
        {

        }

       

        /// <summary>
        /// 解析设备返回的数据
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        protected ResponseCommandBase PauseCommand(string command)
        {
            // Deserializes the text twice: first as ResponseCommandBase to read Command, then as
            // the type for that command. Results reach callers through CommandCollection and the
            // device properties, and the method returns null on every path.
            try
            {
                ResponseCommandBase baseCommand = JsonOperation<ResponseCommandBase>.LoadJsonContentToObject(command);
                // Text that does not parse leaves CommandCollection untouched, so any waiting
                // GetCommandResult runs to its timeout and returns false.
                if (baseCommand == null)
                {
                    return null;
                }
                switch (baseCommand.Command)
                {
                    case CommandEnum.SetMSDC:
                        ResponseNormalCommand response = JsonOperation<ResponseNormalCommand>.LoadJsonContentToObject(command);
                        if (response != null)
                        {
                            AppLogger.LogHelper.LogInfo(string.Format("{0} - command {1} run {2}",
                                MethodBase.GetCurrentMethod().Name,
                                response.Command,
                                response.Status));
                            if (response.Status == CommandExecuteStatus.Success)
                            {
                                // A successful switch to disk mode also closes the link, and this
                                // happens before the result is stored under the GUID.
                                DeviceMode = DeviceModeEnum.DiskMode;
                                DisConnectToDevice();
                            }
                            // "1" stands for Success and "0" for any other status;
                            // GetCommandResult returns true only for "1".
                            CommandCollection.Instance.UpdateValue(response.GUID, response.Status == CommandExecuteStatus.Success ? "1" : "0");
                        }
                        break;
                    case CommandEnum.SwitchToSettingMode:
                        ResponseNormalCommand response1 = JsonOperation<ResponseNormalCommand>.LoadJsonContentToObject(command);
                        if (response1 != null)
                        {
                            AppLogger.LogHelper.LogInfo(string.Format("{0} - command {1} run {2}",
                                MethodBase.GetCurrentMethod().Name,
                                response1.Command,
                                response1.Status));
                            if (response1.Status == CommandExecuteStatus.Success)
                            {
                                DeviceMode = DeviceModeEnum.SettingMode;
                                //当命令执行成功后断开连接
                                DisConnectToDevice();
                            }
                            CommandCollection.Instance.UpdateValue(response1.GUID, response1.Status == CommandExecuteStatus.Success ? "1" : "0");
                        }
                        break;
                    // SendHeartBeat does not register its GUID, so this case only resets the miss
                    // counter. A reply with a non-success status leaves the counter rising.
                    case CommandEnum.HeartBeat:
                        ResponseNormalCommand response2 = JsonOperation<ResponseNormalCommand>.LoadJsonContentToObject(command);
                        //心跳成功则清零失败次数
                        if (response2 != null && response2.Status == CommandExecuteStatus.Success)
                        {
                            HeatBeatTimeoutTimes = 0;
                            AppLogger.LogHelper.LogInfo(string.Format("{0} - command: {1} run: {2}",
                                MethodBase.GetCurrentMethod().Name,
                                response2.Command,
                                response2.Status));
                        }
                        break;
                    case CommandEnum.GetDeviceInfo:
                        ResponseDeviceInfoCommand response3 = JsonOperation<ResponseDeviceInfoCommand>.LoadJsonContentToObject(command);
                        if (response3 != null)
                        {
                            if (response3.Status == CommandExecuteStatus.Success)
                            {
                                DeviceName = response3.SN;
                                // Enum.Parse ignores case but throws on an unknown or null name.
                                // The catch below then skips UpdateValue, so GetDeviceInfo times
                                // out and returns false, while DeviceName already holds the new
                                // SN.
                                Manufacturer = (Manufacturer)Enum.Parse(typeof(Manufacturer), response3.Manufacturer, true);
                                this.ModelName = response3.ModelName;
                                this.HostVersion = response3.HostVersion;
                            }

                            CommandCollection.Instance.UpdateValue(response3.GUID, response3.Status == CommandExecuteStatus.Success ? "1" : "0"); ;
                            AppLogger.LogHelper.LogInfo(string.Format("{0} - command: {1} run: {2}",
                                 MethodBase.GetCurrentMethod().Name,
                                 response3.Command,
                                 response3.Status));
                        }
                        break;
                    // Replies without a case of their own, such as SyncDateTime and AdminLogin,
                    // only log and store their status.
                    default:
                        ResponseNormalCommand response4 = JsonOperation<ResponseNormalCommand>.LoadJsonContentToObject(command);
                        if (response4 != null)
                        {
                            AppLogger.LogHelper.LogInfo(string.Format("{0} - command {1} run {2}",
                              MethodBase.GetCurrentMethod().Name,
                              response4.Command,
                              response4.Status));
                            CommandCollection.Instance.UpdateValue(response4.GUID, response4.Status == CommandExecuteStatus.Success ? "1" : "0");
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown because this runs from the port's receive
                // event.
                AppLogger.LogHelper.LogError(string.Format("{0} - {1}  error message:{2}", this.GetType(), MethodBase.GetCurrentMethod().Name, e.ToString()));
            }

            return null;

        }

        public virtual void DisConnectToDevice()
        { 
            DisConnect();
        }


        #region 打开HRP4X/MD668通讯端口相关方法 
        /// <summary>
        /// 2秒后触发一次设备刷新（发送心跳）
        /// </summary>
        public void SetRefreshTimeTimer()
        {
            try
            {
                // One-shot timer (period -1) that fires once after 2000 ms; RefreshDevice re-arms
                // it, which makes the heartbeat repeat. The timer is held by a field so it
                // stays alive until it fires.
                mRefreshTimer = new Timer(RefreshDevice, null, HeartBeatIntervelTimeSpan, -1);
            }
            catch (Exception e)
            {
                AppLogger.LogHelper.LogInfo(string.Format("{0} - {1}  error message:{2}", this.GetType(), MethodBase.GetCurrentMethod().Name, e.ToString()));
            }
        }

        /// <summary>
        ///  刷新设备
        /// </summary>
        private void RefreshDevice(object obj)
        {
            // Post-increment: intTimeoutTimes is the count before this tick. With no successful
            // replies, ticks at counts 0, 1 and 2 send heartbeats, and the tick at count 3, about
            // 8 s after the first, disconnects and does not re-arm, which ends the cycle.
            int intTimeoutTimes = HeatBeatTimeoutTimes++;
            if (intTimeoutTimes >= HeartBeatIntervelTimes)
            {
                DisConnectToDevice();
                return;
            }
            try
            {
                // SendHeartBeat returns false without sending when not connected; the tick still
                // counts toward the limit.
                SendHeartBeat();
            }
            finally
            {
                //继续每2秒做一次心跳
                SetRefreshTimeTimer();
            }
        }

        #endregion

        public override bool SendHeartBeat()
        {
            // A send that fails closes the link at once, but the timer keeps ticking until the
            // counter limit is reached.
            if (IsConnected())
            {
                SendCommandBase command = new SendCommandBase
                {
                    GUID = GUIDHelper.GenGuid(),
                    Command = CommandEnum.HeartBeat,
                    SendTime = DateTime.Now,
                    SN = DeviceName,
                };
                bool ret = SendCommand(JsonOperation<SendCommandBase>.GetJsonResult2(command));
                if (!ret)
                {
                    DisConnect();
                }
                return ret;
            }
            return false;
        }

        #region 与硬件交互方法
        public override bool SetMSDC()
        {
            // Connect runs on every call; the CDC version returns early when the port is already
            // open.
            Connect();
            if (IsConnected())
            {
                SendCommandBase command = new SendCommandBase
                {
                    GUID = GUIDHelper.GenGuid(),
                    Command = CommandEnum.SetMSDC,
                    SendTime = DateTime.Now,
                    SN = DeviceName,
                };
                // The send result is ignored here; a failed send shows up as a timeout and a false
                // result.
                SendCommand(JsonOperation<SendCommandBase>.GetJsonResult2(command));
                // An empty value marks the GUID as pending until PauseCommand stores "1" or "0".
                CommandCollection.Instance.Add(command.GUID, string.Empty);
                return GetCommandResult(command.GUID);
            }
            return false;
        }

        public override bool SyncDateTime()
        {
            Connect();
            if (IsConnected())
            {
                // CurrentTime and SendTime are two separate reads of local time and may differ
                // slightly.
                SendSyncDateTimeCommandBase command = new SendSyncDateTimeCommandBase
                {
                    GUID = GUIDHelper.GenGuid(),
                    Command = CommandEnum.SyncDateTime,
                    CurrentTime = DateTime.Now,
                    SendTime = DateTime.Now,
                    SN = DeviceName,
                };
                SendCommand(JsonOperation<SendSyncDateTimeCommandBase>.GetJsonResult2(command));
                CommandCollection.Instance.Add(command.GUID, string.Empty);
                return GetCommandResult(command.GUID);
            }
            return false;
        }

        public override bool AdminLogin(string password)
        {
            Connect();
            if (IsConnected())
            {
                // The password is placed in the JSON command as given.
                SendPasswordCommand command = new SendPasswordCommand
                {
                    GUID = GUIDHelper.GenGuid(),
                    Command = CommandEnum.AdminLogin,
                    Password = password,
                    SendTime = DateTime.Now,
                    SN = DeviceName
                };
                SendCommand(JsonOperation<SendPasswordCommand>.GetJsonResult2(command));
                CommandCollection.Instance.Add(command.GUID, string.Empty);

                return GetCommandResult(command.GUID);
            }
            return false;
        }

        public override bool SwitchToSettingMode()
        {
            Connect();
            if (IsConnected())
            {
                SendCommandBase command = new SendCommandBase
                {
                    GUID = GUIDHelper.GenGuid(),
                    Command = CommandEnum.SwitchToSettingMode,
                    SendTime = DateTime.Now,
                    SN = DeviceName,
                };
                SendCommand(JsonOperation<SendCommandBase>.GetJsonResult2(command));
                CommandCollection.Instance.Add(command.GUID, string.Empty);
                return GetCommandResult(command.GUID);
            }
            return false;
        }

        public override bool GetDeviceInfo()
        {
            Connect();
            if (IsConnected())
            {
                SendCommandBase command = new SendCommandBase
                {
                    GUID = GUIDHelper.GenGuid(),
                    Command = CommandEnum.GetDeviceInfo,
                    SendTime = DateTime.Now,
                    SN = DeviceName,
                };
                // DeviceName, Manufacturer, ModelName and HostVersion are filled in by
                // PauseCommand when the reply arrives.
                SendCommand(JsonOperation<SendCommandBase>.GetJsonResult2(command));
                CommandCollection.Instance.Add(command.GUID, string.Empty);
                return GetCommandResult(command.GUID);
            }
            return false;
        }

        /// <summary>
        /// The parameter holds the command's GUID, not its text.
        /// </summary>
        private bool GetCommandResult(string command)
        {
            var task = new Task<bool>(() =>
            {
                // 10 polls of 500 ms each give a wait of at most about 5 s.
                int Timeout = 10;//防止死循环，最多等待5秒
                while (Timeout-- > 0)
                {
                    if (_colsing)
                    {
                        break;
                    }
                    // A whitespace or empty value means no reply yet. The value is read again for
                    // the comparison, after this check.
                    if (string.IsNullOrWhiteSpace(CommandCollection.Instance.GetValue(command)))
                    {
                        Thread.Sleep(500);
                    }
                    else
                    {
                        return CommandCollection.Instance.GetValue(command) == "1";
                    }
                }
                return false;
            });
            // The task is started and then waited on, so the calling thread blocks for the whole
            // poll.
            task.Start();
            task.Wait();
            return task.Result;
        }

        public virtual bool SendCommand(string command)
        {
            return false;
        }
        /// <summary>
        /// 从串口直接读取数据，这种方式必须采用同步接收方式
        /// </summary>
        /// <returns></returns>
        public virtual string SyncRead()
        {
            return string.Empty;
        }


        #endregion

    }
}
