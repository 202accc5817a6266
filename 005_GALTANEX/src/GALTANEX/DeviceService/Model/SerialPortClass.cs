/*
 * Serial-port transport. SerialPortClassBase is an abstract contract with default Open, Send and
 * IsOpen that return false, default Close and Dispose that do nothing, and a receive event that
 * subclasses raise through FireReceiveDataEventHandle. SerialPortClass, which stands apart from
 * that base, wraps System.IO.Ports.SerialPort. Open creates the port when needed, opens it only
 * when the name is listed by the system, and recreates it once if opening fails. Send, the
 * DataReceived handler and Close share dataLock. The isDispose flag makes Close run once and makes
 * Send and receive refuse work until Open creates a new port.
 */
using GALTANEX.DeviceSDK.Extensions;
using log4net;
using System;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 串口通讯抽象类
    /// </summary>
    public abstract class SerialPortClassBase : IDisposable
    {
        public delegate void ReceiveDataHandle(string Data);
        public event ReceiveDataHandle EventReceiveDataHandle;
        private string _portname;
        /// <summary>
        /// SerialPort name
        /// </summary>
        public string PortName
        {
            get { return _portname; }
            protected set { _portname = value; }
        }

        /// <summary>
        /// 打开Serial port
        /// </summary>
        /// <param name="portname">Port名称</param>
        /// <param name="baudRate">波特率</param>
        /// <param name="parity">验证方式</param>
        /// <param name="dataBits">数据位</param>
        /// <param name="stopBit">停止位</param>
        /// <param name="handShake">Handshake</param> 
        /// <param name="dTRControl">DTR</param>
        /// <param name="rtsControl">RTS</param>
        /// <returns>成功返回true,否则返回false</returns>
        public virtual bool Open(string portname, int baudRate = 9600, Parity parity = Parity.None, int dataBits = 8, StopBits stopBit = StopBits.One,
                Handshake handShake = Handshake.None, DTRControl dTRControl = DTRControl.Disable, RtsControl rtsControl = RtsControl.Disable)
        {
            return false;
        }

        /// <summary>
        /// 关闭Serial Port
        /// </summary>
        public virtual void Close()
        {
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="Data">发送数据内容</param>
        /// <returns>成功返回true,否则返回false</returns>
        public virtual bool Send(string Data)
        {
            return false;
        }

        /// <summary>
        /// Serial port是否打开
        /// </summary>
        /// <returns>成功返回true,否则返回false</returns>
        public virtual bool IsOpen()
        {
            return false;
        }

        public virtual void Dispose()
        {

        }

        /// <summary>
        /// Removes every NUL character before raising the event; when there are no subscribers it
        /// does nothing.
        /// </summary>
        protected void FireReceiveDataEventHandle(string message)
        {
            if (EventReceiveDataHandle != null)
            {
                EventReceiveDataHandle(message.Replace("\0", ""));
            }
        }
    }

    /// <summary>
    /// Serial port 通讯类
    /// </summary>
    public class SerialPortClass
    {
        /// <summary>
        /// Null until the first Open, and replaced by each CreateSerialPortObj call.
        /// </summary>
        private SerialPort serialPort = null;//通讯对象
        /// <summary>
        /// 线程同步对象
        /// </summary>
        private readonly object dataLock;
        /// <summary>
        /// Keeps serialPort.Dispose from running twice on the same instance.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Set by Close. While it is set, Send and receive return early, Close returns at once, and
        /// Open creates a new port. CreateSerialPortObj resets both flags.
        /// </summary>
        private bool isDispose = false;
        /// <summary>
        /// 数据接收事件代理
        /// </summary>
        /// <param name="Data">串口返回的数据</param>
        public delegate void ReceiveDataHandle(string Data);

        /// <summary>
        /// 数据接收事件;串口返回数据时触发
        /// </summary>
        public event ReceiveDataHandle EventReceiveDataHandle;

        /// <summary>
        /// Serial port name
        /// </summary>
        private string _portname;
        public string PortName
        {
            get { return _portname; }
            private set { _portname = value; }
        }

        public SerialPortClass()
        {
            dataLock = new object();
        }

        /// <summary>
        /// 打开Serial port
        /// </summary>
        /// <param name="portname">Port名称</param>
        /// <param name="baudRate">波特率</param>
        /// <param name="parity">验证方式</param>
        /// <param name="dataBits">数据位</param>
        /// <param name="stopBit">停止位</param>
        /// <param name="handShake">Handshake</param>
        /// <returns>成功返回true,否则返回false</returns>
        public bool Open(string portname, int baudRate = 9600, Parity parity = Parity.None, int dataBits = 8, StopBits stopBit = StopBits.One,
                Handshake handShake = Handshake.None)
        {
            try
            {
                // The SerialPort is created once and reused until Close; later calls keep the
                // settings from the Open that created it.
                if (serialPort == null || isDispose)
                {
                    CreateSerialPortObj(portname, baudRate, parity, dataBits, stopBit, handShake);
                }

                //检测是否连接上设备，如果设备打开则返回成功
                if (serialPort.IsOpen)
                {
                    return true;
                }
                // If opening fails, the old object is disposed, a full collection is forced and
                // awaited, and the port is recreated and opened once more.
                OpenSerialPort();
                //打开失败则重新创建后再打开
                if (!serialPort.IsOpen)
                {
                    serialPort.Dispose();
                    GC.Collect();
                    GC.WaitForFullGCComplete(); 
                    CreateSerialPortObj(portname, baudRate, parity, dataBits, stopBit, handShake);
                    OpenSerialPort();
                }
                return serialPort.IsOpen;

            }
            catch (Exception e)
            {
                // Any exception closes the port, which sets isDispose so that the next Open starts
                // from a new object.
                AppLogger.LogHelper.LogError(string.Format("{0} - {1}  error message:{2}", this.GetType(), MethodBase.GetCurrentMethod().Name, e.ToString()));
                Close();
                return false;
            }
        }

        /// <summary>
        /// 只有在设备检测到后才打开serial port
        /// </summary>
        private void OpenSerialPort()
        {
            try
            {
                if (serialPort == null)
                {
                    return;
                }
                //如果端口名不存在则直接忽略
                string[] portNames = SerialPort.GetPortNames();
                // The name must match one listed by the system exactly, so "COM3" does not match
                // "com3". An unlisted name returns silently and the caller sees IsOpen as false.
                if (portNames.FirstOrDefault(c => c == serialPort.PortName) == null)
                {
                    return;
                }
                serialPort.Open();
            }
            catch (Exception e)
            {
                // Errors from opening, such as the port being in use, are logged and swallowed;
                // Open detects the failure through IsOpen.
                AppLogger.LogHelper.LogError(string.Format("{0} - {1}  error message:{2}", this.GetType(), MethodBase.GetCurrentMethod().Name, e.ToString()));
            }
        }

        private void CreateSerialPortObj(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBit, Handshake handShake)
        {
            // The constructor takes no handshake, so it is set separately below.
            serialPort = new SerialPort(portName, baudRate, parity, dataBits, stopBit);
            PortName = portName;
            //WriteTimeout属性没有设置，可以会出现异常
            serialPort.Handshake = handShake;
            // With 3000 ms timeouts, Write and Read throw TimeoutException instead of blocking
            // with the default infinite timeout.
            serialPort.WriteTimeout = 3000;
            //ReadTimeout属性没有设置，可以会出现异常
            serialPort.ReadTimeout = 3000;
            //readBuffer属性没有设置，可以会出现异常
            serialPort.ReadBufferSize = 1024;
            //绑定设备数据接收事件到SerialPort中
            serialPort.DataReceived += serialPort_DataReceived;
            disposed = false; isDispose = false;
        }

        /// <summary>
        /// 关闭Serial Port
        /// </summary>
        public void Close()
        {
            if (isDispose)
            {
                return;
            }
            // Set before closing so that concurrent Send calls and receive events see it and
            // return.
            isDispose = true;
            if (serialPort != null)
            {
                serialPort.DataReceived -= new SerialDataReceivedEventHandler(serialPort_DataReceived);
                if (serialPort.IsOpen)
                {
                    //加锁，防止被使用中被关闭
                    try
                    {
                        // Taking the lock waits for any Send or read already in progress.
                        lock (dataLock)
                        {
                            serialPort.DiscardInBuffer();
                            serialPort.DiscardOutBuffer();
                            serialPort.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        AppLogger.LogHelper.LogError(string.Format("{0} - {1}  error message:{2}", this.GetType(), MethodBase.GetCurrentMethod().Name, e.ToString()));
                    }
                }
                try
                {
                    if (!disposed)
                    {
                        serialPort.Dispose();
                        disposed = true;
                    }
                }
                catch (ObjectDisposedException e)
                {
                    AppLogger.LogHelper.LogError(string.Format("{0} - {1}  error message:{2}", this.GetType(), MethodBase.GetCurrentMethod().Name, e.ToString()));
                }
                catch (Exception e)
                {
                    AppLogger.LogHelper.LogError(string.Format("{0} - {1}  error message:{2}", this.GetType(), MethodBase.GetCurrentMethod().Name, e.ToString()));
                }
                // A full collection is forced and awaited after every Close that had a port.
                GC.Collect();
                GC.WaitForFullGCComplete();
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="Data">发送数据内容</param>
        /// <returns>成功返回true,否则返回false</returns>
        public bool Send(string Data)
        {
            // After Close, Send returns false until Open creates a port again.
            if (isDispose)
            {
                return false;
            }
            try
            {
                // If Open was never called, serialPort is null; the exception is caught, Close
                // runs and false is returned.
                if (serialPort.IsOpen)
                {
                    //转换字符串为 Byte数组
                    lock (dataLock)
                    {
                        //写数据到SerialPort,先清除buffer，再写
                        serialPort.DiscardInBuffer();
                        serialPort.DiscardOutBuffer();
                        // Data is trimmed and encoded with Encoding.Default, so "{...}\r\n" goes
                        // out as "{...}" with no line ending.
                        var bytesRequest = Encoding.Default.GetBytes(Data.Trim());
                        serialPort.Write(bytesRequest, 0, bytesRequest.Length);
                    }
                    // True means the bytes were written to the driver, not that the device
                    // received them.
                    return true;
                }
            }
            catch (Exception e)
            {
                // A failed write closes the port, so later sends fail until Open runs again.
                Close();
                AppLogger.LogHelper.LogError(string.Format("{0} - {1}  error message:{2}", this.GetType(), MethodBase.GetCurrentMethod().Name, e.ToString()));
            }
            return false;
        }

        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (isDispose)
            {
                return;
            }
            try
            {
                int n;
                byte[] buf;
                lock (dataLock)
                {
                    // Each event delivers whatever bytes have arrived, which may be part of one
                    // message or several; no framing is done here.
                    n = serialPort.BytesToRead;
                    if (n <= 0)
                    {
                        return;
                    }
                    buf = new byte[n];
                    serialPort.Read(buf, 0, n);
                    // The event is raised inside the lock, so Send and Close on other threads wait
                    // until the handler returns.
                    if (EventReceiveDataHandle != null)
                    {
                        EventReceiveDataHandle(Encoding.Default.GetString(buf));
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogHelper.LogError(string.Format("{0} - {1}  error message:{2}", this.GetType(), MethodBase.GetCurrentMethod().Name, ex.ToString()));
            }
        }

        /// <summary>
        /// Serial port是否打开
        /// </summary>
        /// <returns>成功返回true,否则返回false</returns>
        public bool IsOpen()
        {
            // Returns false before the first Open.
            return serialPort != null && serialPort.IsOpen;
        }

    }
}
