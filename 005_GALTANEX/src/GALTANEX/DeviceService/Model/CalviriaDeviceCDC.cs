/*
 * Serial-port transport for CalviriaDevice. The device's Name is both the COM port name and the
 * key into SerialPortCollection, so IsConnected, Connect, SendCommand and DisConnect all look up
 * the same shared port object. Connect opens it at 9600 baud with 8 data bits, no parity and one
 * stop bit, sends received text into PauseCommand and starts the heartbeat. DisConnect unhooks the
 * handler and closes the port.
 */
using GALTANEX.DeviceSDK.Extensions;
using GALTANEX.DeviceService.Extensions;
using log4net;
using System;
using System.IO.Ports;

namespace GALTANEX.DeviceService.Model
{
    public class CalviriaDeviceCDC : CalviriaDevice
    {
        /// <summary>
        /// 判断设备是否已经连接上
        /// </summary>
        /// <returns></returns>
        public override bool IsConnected()
        {
            // Null when no port was ever stored for this Name.
            SerialPortClassBase serialPortObj = SerialPortCollection.Instance.GetValue(Name);
            return (serialPortObj != null && serialPortObj.IsOpen());
        }

        public override bool Connect()
        {
            try
            {
                SerialPortClassBase serialPortObj = SerialPortCollection.Instance.GetValue(Name);
                if (serialPortObj == null)
                {
                    // When none is stored, a new port object is created; a stored but closed
                    // object is reused and reopened.
                    serialPortObj = new SerialPortClassEx();
                }
                else if (serialPortObj.IsOpen())
                {
                    return true;
                }

                if (IsAmbaUsb)
                {
                    serialPortObj.Open(Name, 9600, Parity.None, 8, StopBits.One, Handshake.None, DTRControl.Enable, RtsControl.Enable);
                }
                else
                {
                    serialPortObj.Open(Name, 9600, Parity.None, 8, StopBits.One, Handshake.None, DTRControl.Disable, RtsControl.Disable);
                }
                // The object is stored even when opening failed, so the next Connect reuses it.
                SerialPortCollection.Instance.Add(serialPortObj);
                // The handler and heartbeat are added only after a successful open, and the early
                // return for an already open port keeps them from being added twice.
                if (serialPortObj.IsOpen())
                {
                    //注册接受DATA事件
                    serialPortObj.EventReceiveDataHandle += new SerialPortClassBase.ReceiveDataHandle(SerialPortEventReceiveDataHandle);
                    //每2秒发送一次心跳
                    SetRefreshTimeTimer();
                }
                AppLogger.LogHelper.LogInfo(string.Format("open port {0} {1}", Name, IsConnected() ? "success" : "failed"));
            }
            catch (Exception e)
            {
                AppLogger.LogHelper.LogError(string.Format("open port {0} failed,  error mesage: {1}", Name, e.ToString()));
            }
            // The result is read again from the collection; an exception during opening yields
            // false.
            return IsConnected();
        }

        /// <summary>
        /// 设备通过serialPort返回的数据事件，先对数据进行转化
        /// </summary>
        /// <param name="data"></param>
        private void SerialPortEventReceiveDataHandle(string data)
        {

            PauseCommand(data);
        }

        /// <summary>
        /// 找到设备对应的serialPort对象，并与设备断开连接；可能通过rs232或USB口与设备通讯
        /// </summary>
        public override void DisConnect()
        {
            // Set before the lookup so that pending command waits stop even when no port exists.
            _colsing = true;
            SerialPortClassBase serialPortObj = SerialPortCollection.Instance.GetValue(Name);
            if (serialPortObj == null)
            {
                return;
            }
            // A new delegate instance still removes the earlier subscription because delegates
            // compare by target and method.
            serialPortObj.EventReceiveDataHandle -= new SerialPortClassBase.ReceiveDataHandle(SerialPortEventReceiveDataHandle);
            serialPortObj.Close();
            AppLogger.LogHelper.LogInfo(string.Format("disconnect device  {0} ", string.IsNullOrWhiteSpace(DeviceName) ? Name : DeviceName));
        }

        public override bool SendCommand(string command)
        {
            if (IsConnected())
            {
                SerialPortClassBase serialPortObj = SerialPortCollection.Instance.GetValue(Name);
                if (serialPortObj == null)
                {
                    return false;
                }
                bool ret = serialPortObj.Send(command);
                // Only the command length is logged, not its content.
                AppLogger.LogHelper.LogInfo(string.Format("[{0}] send command ({1} chars)      -  {2} ", DeviceName, command == null ? 0 : command.Length, ret ? "" : "failed"));
                return ret;
            }
            else
            {
                AppLogger.LogHelper.LogError(string.Format("send command to device {0} failed , device not opened", DeviceName));
            }
            return false;
        }
    }
}
