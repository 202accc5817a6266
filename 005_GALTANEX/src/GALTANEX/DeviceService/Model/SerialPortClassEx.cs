/*
 * Drives a Windows serial port directly through Kernel32 calls. Open creates the file handle,
 * applies 1000 ms read and write timeouts, writes a DCB built from the given settings, purges the
 * port queues and then starts a background thread. That thread polls every 100 ms, reads whatever
 * bytes are queued and passes them as text to the base class's receive event, while Send writes
 * trimmed text under mSyncObj. The mIsOpened flag is the shared stop signal: Close clears it along
 * with the handle, and the reader thread ends at its next check. Win32 failures while configuring
 * become IOExceptions built from the last error code.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using System.Reflection;
using GALTANEX.DeviceSDK.Extensions;
using System.Runtime.InteropServices;
using System.IO.Ports;
using AppLogger;

namespace GALTANEX.DeviceService.Model
{
    public class SerialPortClassEx
        : SerialPortClassBase
    {
        private string mPortPath = string.Empty;
        
        /// <summary>
        /// Handle from CreateFile; -1 means creation failed, and Close resets it to IntPtr.Zero.
        /// </summary>
        private IntPtr mHandle;

        /// <summary>
        /// Read by both the caller's thread and the reader thread; when false, ReadProcess returns
        /// and Send and SyncRead refuse to run.
        /// </summary>
        private bool mIsOpened = false;

        /// <summary>
        /// Makes Close act only once per Open; Send also returns false while it is set.
        /// </summary>
        private bool mIsDisposed = false;

        private bool mIsRunning = false;

        private object mSyncObj;

        /// <summary>
        /// 初始化串口
        /// </summary>
        /// <param name="portname">串口名称</param>
        /// <param name="baudRate">波特率</param>
        /// <param name="parity">校验</param>
        /// <param name="dataBits">数据位</param>
        /// <param name="stopBit">停止位</param>
        /// <param name="handShake">握手</param>
        /// <param name="dTRControl">dtr控制</param>
        /// <param name="rtsControl">rts控制</param>
        public override bool Open(string portname, int baudRate, Parity parity, int dataBits, 
            StopBits stopBit, Handshake handShake, DTRControl dTRControl, RtsControl rtsControl)
        {
            try
            {
                this.PortName = portname;

                // Names that parse to port 10 or higher after removing "COM" get the
                // device-namespace prefix. For example, "COM3" gives 3 and is used as is, while
                // "COM12" gives 12 and is prefixed. Names that do not parse give 0 and are also
                // used unchanged.
                this.mPortPath = ConvertImpl(portname) < 10 ? portname : "\\\\.\\\\" + this.PortName;

                // 打开串口
                this.mHandle = Kernel32.CreateFile(this.mPortPath,
                                   NativeFileAccess.GenericRead | NativeFileAccess.GenericWrite,
                                   0, IntPtr.Zero, NativeFileMode.OpenExisting, 0, IntPtr.Zero);

                // Share mode 0 requests exclusive access, so a port already held by another handle
                // fails here with -1.
                if (this.mHandle == new IntPtr(-1))
                {
                    LogHelper.LogError(string.Format("{0} - {1}  open port {2} failed, can not create file",
                        this.GetType(), MethodBase.GetCurrentMethod().Name, this.mPortPath));
                    return false;
                }

                this.mIsDisposed = false;

               InitCommTimeouts();

                this.InitCommState(baudRate, parity, dataBits, stopBit, handShake, dTRControl, rtsControl);
               
                Kernel32.PurgeComm(this.mHandle, (int)PurgeFlags.PurgeTxaher | (int)PurgeFlags.PurgeTxclear | (int)PurgeFlags.PurgeRxaher | (int)PurgeFlags.PurgeRxclear);
               
                // The flag is set before StartListening, since the reader thread exits at once if it
                // sees IsOpen false.
                this.mIsOpened = true;

                // 开始监听数据
                this.StartListening();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("{0} - {1}  error message:{2}",
                    this.GetType(), MethodBase.GetCurrentMethod().Name, ex.ToString()));
                // Close marks the object disposed; a later successful Open clears that mark.
                this.Close();
                return false;
            }
            return this.mIsOpened;
       }

        private void InitCommTimeouts()
        {
            COMMTIMEOUTS timeouts = new COMMTIMEOUTS();
            Kernel32.GetCommTimeouts(this.mHandle, ref timeouts);
            // With both multipliers at 0, each read or write call waits at most a fixed 1000 ms
            // whatever its length; the other timeout fields keep the values GetCommTimeouts
            // returned.
            timeouts.ReadTotalTimeoutConstant = 1000;
            timeouts.ReadTotalTimeoutMultiplier = 0;
            timeouts.WriteTotalTimeoutMultiplier = 0;
            timeouts.WriteTotalTimeoutConstant = 1000;
            Kernel32.SetCommTimeouts(this.mHandle, ref timeouts);
        }


        private void InitCommState(int baudRate, Parity parity, int dataBits,
            StopBits stopBit, Handshake handShake, DTRControl dTRControl, RtsControl rtsControl)
        {
            DCB dcb = new DCB();
            // Starts from the driver's current DCB so fields not set below keep their current
            // values.
            GetCommState(ref dcb);

            if (dcb.BaudRate != baudRate)
            {
                dcb.BaudRate = (UInt32)baudRate;
            }

            // Flags is rebuilt from scratch with only bit 0 (fBinary) set, so every flag the port
            // had before is dropped except those added below.
            dcb.Flags = 0x0001;

            // open parity bit
            if (parity > 0)
            {
                dcb.Flags |= 0x02;
            }

            // DTR mode occupies bits 4 and 5, and RTS mode bits 12 and 13; for example, an RTS
            // value of 1 adds 0x1000.
            dcb.Flags |= (UInt32)dTRControl << 4;
            dcb.Flags |= (UInt32)rtsControl << 12;

            // Bit 2 is fOutxCtsFlow; bits 8 and 9 are fOutX and fInX for XON/XOFF flow control.
            if (handShake == Handshake.RequestToSend || handShake == Handshake.RequestToSendXOnXOff)
            {
                dcb.Flags |= 0x04;
            }
            if (handShake == Handshake.XOnXOff || handShake == Handshake.RequestToSendXOnXOff)
            {
                dcb.Flags |= 0x0300;
            }

            // The Parity enum's numeric value is copied straight into the DCB; None (0) also
            // leaves fParity unset above, while Odd (1) sets both.
            dcb.Parity = (byte)parity;
            dcb.ByteSize = (byte)dataBits;
            // DCB codes are 0 for one, 1 for one and a half and 2 for two stop bits; any other
            // StopBits value, including None, falls through to 0.
            dcb.StopBits = (byte)(stopBit == StopBits.Two ? 2 : stopBit == StopBits.OnePointFive ? 1 : 0);

            // 设置参数
            SetCommState(ref dcb);
        }

        private void GetCommState(ref DCB dcb)
        {
            int Error = 0;
            Comstat ComStat = new Comstat();

            // Tries up to ten times, clearing any pending communication error before each try. A
            // failed clear throws at once, and a tenth failed read of the state throws the last
            // Win32 error.
            for (int attempt = 0; attempt < 10; attempt++)
            {
                if (!Kernel32.ClearCommError(this.mHandle, ref Error, ref ComStat))
                    this.ThrowIOException();

                if (Kernel32.GetCommState(this.mHandle, ref dcb))
                    break;

                if (attempt == 9)
                    this.ThrowIOException();
            }
        }

        private void ThrowIOException()
        {
            int hr = Marshal.GetLastWin32Error();
            string message = GetExceptionMessage(hr);
            int hresult = this.GetIOException(hr);
            throw new IOException(message, hresult);
        }

        private int GetIOException(int hr)
        {
            // Puts the Win32 error code into the low bits of a fixed negative HRESULT; for
            // example, error 5 gives -2147024891.
            return -2147024896 | hr;
        }

        private static string GetExceptionMessage(int hr)
        {
            // Uses a 512-character buffer; when FormatMessage returns 0, the caller gets "Unknown
            // Error" instead.
            var chars = new StringBuilder(512);

            // ignore inserts | from system | argument array
            if (Kernel32.FormatMessage(0x3200, new HandleRef(null, IntPtr.Zero),
                                      hr, 0, chars, chars.Capacity, IntPtr.Zero) != 0)
                return chars.ToString();
            else
                return "Unknown Error";
        }

        private void SetCommState(ref DCB dcb)
        {
            int Error = 0;
            Comstat ComStat = new Comstat();

            // Same ten-attempt pattern as GetCommState, here applying the prepared DCB.
            for (int attempt = 0; attempt < 10; attempt++)
            {
                if (!Kernel32.ClearCommError(this.mHandle, ref Error, ref ComStat))
                    this.ThrowIOException();

                if (Kernel32.SetCommState(this.mHandle, ref dcb))
                    break;

                if (attempt == 9)
                    this.ThrowIOException();
            }
        }

        private int ConvertImpl(string portname)
        {
            try
            {              
                // Case-insensitive, so "com5" and "COM5" both give 5. Any name that leaves a
                // non-number, such as "COM" alone, throws and is treated as 0.
                return Convert.ToInt32(portname.ToUpper().Replace("COM", ""));
            }
            catch (Exception)
            {
                return 0;
            }            
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public override void Close()
        {                    
            // Close runs at most once per successful Open; Open clears the disposed flag.
            if(this.mIsDisposed)
            {
                return;
            }            
            this.mIsDisposed = true;

            // Clearing mIsOpened here is what ends the reader thread, which checks IsOpen before
            // and after each read.
            if (this.mHandle != new IntPtr(-1))
            {
                Kernel32.CloseHandle(this.mHandle);
                this.mHandle = IntPtr.Zero;
                this.mIsOpened = false;
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public override bool Send(string Data)         
        {
            if (this.mIsDisposed)
            {
                return false; 
            }
            bool flag = false;
           
            if (this.mHandle == new IntPtr(-1) || !this.mIsOpened)
            {
                LogHelper.LogError(string.Format("{0} - {1}  {2} should open before write",
                    this.GetType(), MethodBase.GetCurrentMethod().Name, this.mPortPath));
                return flag;
            }

            // 线程同步
            lock (this.mSyncObj)
            {
                try
                {
                    int result = 0;
                    // Leading and trailing whitespace, including a trailing newline, is trimmed
                    // before encoding with the default encoding. A null Data throws inside the
                    // try, is logged, and Send returns false.
                    byte[] bytToSend = Encoding.Default.GetBytes(Data.Trim());                       
                    // Both queues are purged before each write, so any received bytes the reader
                    // thread has not yet picked up are discarded.
                    Kernel32.PurgeComm(this.mHandle, (int)PurgeFlags.PurgeTxaher | (int)PurgeFlags.PurgeTxclear | (int)PurgeFlags.PurgeRxaher | (int)PurgeFlags.PurgeRxclear);
                    flag = Kernel32.WriteFile(this.mHandle, bytToSend, bytToSend.Length, out result, IntPtr.Zero);
                    // A partial write counts as failure; for example, 10 bytes encoded but 6
                    // written returns false.
                    flag &= result == bytToSend.Length;
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("{0} - {1}  error message:{2}",
                        this.GetType(), MethodBase.GetCurrentMethod().Name, ex.ToString()));
                }
            }
            return flag;
        }
      
        /// <summary>
        /// start thread to listening port data
        /// </summary>
        private void StartListening()
        {          
            Thread mThreadRead = new Thread(new ThreadStart(ReadProcess));
            mThreadRead.IsBackground = true;
            mThreadRead.Start();
        }

        public bool SyncRead()
        {
            try
            {
                if (this.mHandle == new IntPtr(-1) || !this.mIsOpened)
                {
                    LogHelper.LogError(string.Format("{0} - {1}  {2} should open before read",
                        this.GetType(), MethodBase.GetCurrentMethod().Name, this.mPortPath));
                    return false;
                }

                int Error = 0;
                Comstat ComStat = new Comstat();
                // ClearCommError fills ComStat, whose cbInQue is the number of bytes waiting in
                // the input queue; its return value is not checked here.
                Kernel32.ClearCommError(this.mHandle, ref Error, ref ComStat);

                if (ComStat.cbInQue <= 0)
                {
                    return false;
                }

                // Reads at most 1024 bytes per call; with 3000 bytes queued, this reads 1024 and
                // the rest arrive on later polls.
                int nReadSize = Math.Min(1024, (int)ComStat.cbInQue);
                int result = 0;
                byte[] nBytes = new byte[nReadSize];
                bool result2 = Kernel32.ReadFile(this.mHandle, nBytes, nReadSize, out result, IntPtr.Zero);
                result2 &= result == nReadSize;

                if (result <= 0)
                {
                    LogHelper.LogInfo(string.Format("{0} - {1} no message to read",
                        this.GetType(), MethodBase.GetCurrentMethod().Name));
                    return false;
                }

                // When called from ReadProcess, the event is raised on the background reader
                // thread, not on the thread that opened the port.
                this.FireReceiveDataEventHandle(Encoding.Default.GetString(nBytes));
                // True only when the whole requested count came back.
                return result2;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("{0} - {1}  error message:{2}",
                    this.GetType(), MethodBase.GetCurrentMethod().Name, ex.ToString()));
            }
            return false;                      
        }

        public override bool IsOpen()
        {
            return this.mIsOpened;
        }

        public override void Dispose()
        {
            this.Close();
            GC.SuppressFinalize(this);
        }

        public SerialPortClassEx()
        {
            this.mPortPath = string.Empty;
            // mSyncObj is created here rather than in Open because Send locks on it even when the
            // port was never opened.
            this.mSyncObj = new object();
        }

        private void ReadProcess()
        {
            // Runs until mIsOpened turns false; as a background thread, it does not keep the
            // process alive.
            while (true)
            {
                if (!this.IsOpen())
                {
                    return;
                }

                this.SyncRead();
               
                // 暂停
                if (!this.IsOpen())
                {
                    return;
                }
                // The 100 ms pause sets the polling rate and bounds how long the loop may take to
                // notice a Close.
                Thread.Sleep(100);
            }
        }        
    }
}
