/*
 * Wraps the native device API in static methods that keep an administrator password and turn
 * native failures into exceptions. The static constructor adds an SDK folder to the process PATH,
 * and SetAdminPassword or AdminLogin stores the password in shared state that later calls pass to
 * the native side. Each native call runs under one shared lock and reports a bool plus a UInt16
 * code; code 4 becomes a password-check APIException, any other failure a call-specific one. Field
 * getters read the whole ZFY_INFO record, and each setter changes one field and writes the full
 * record back.
 */
using GALTANEX.DeviceSDK.Exceptions;
using GALTANEX.DeviceSDK.Models;
using System;
using System.IO;
using System.Text;

namespace GALTANEX.DeviceSDK
{
    /// <summary>
    /// 手持EDR
    /// </summary>
    public class StandardSDK
    {
        /// <summary>
        /// Runs once before any StandardSDK member is used, appending the SDKLibs\StandardSDK
        /// folder under the application base directory to this process's PATH so the Windows loader
        /// can search it when GALTANEX.API.dll and its dependencies are first loaded. The change
        /// affects only this process's environment.
        /// </summary>
        static StandardSDK()
        {
            var paths = Environment.GetEnvironmentVariable("PATH");
            var an = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"SDKLibs\StandardSDK");
            // Appending means directories already on PATH are searched first; if PATH is unset,
            // the new value begins with a semicolon.
            paths = paths + ";" + an;
            Environment.SetEnvironmentVariable("PATH", paths);
        }

        /// <summary>
        /// Shared by every wrapper so only one native call runs at a time across threads; the lock
        /// covers just the native call, not the exception mapping after it.
        /// </summary>
        private static object _lockObj = new object();

        /// <summary>
        /// Empty until SetAdminPassword or AdminLogin runs; every wrapper that sends a password
        /// without taking one as an argument reads this field.
        /// </summary>
        private static string _adminPassword = string.Empty;

        /// <summary>
        /// 设置管理员密码
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool SetAdminPassword(string password)
        {
            // Stores the value without contacting the device, so a wrong password shows up only on
            // the next call that uses it, as a CheckPasswordFailed APIException.
            _adminPassword = password;
            return true;
        }

        /// <summary>
        /// 获取当前设备列表
        /// </summary>
        /// <returns></returns>
        public static DeviceDetail[] GetCurDeviceList()
        {
            // A null or empty stored password returns an empty array before any native call is
            // made.
            if (!CheckAdminPasswordValid()) return new DeviceDetail[0];

            UInt16 iRet = 0;
            // Gives the native side a writable buffer for the ID code; the text it writes is not
            // used here.
            StringBuilder strIDCode = new StringBuilder(5);

            bool bIsSuccess = false;
            lock (_lockObj)
                bIsSuccess = StandardSDKExtension.Init_Device(strIDCode, ref iRet);

            if (!bIsSuccess) return new DeviceDetail[0];

            // Can throw APIException, for example when the stored password fails the device check,
            // so this method does not always return an array.
            ZFY_INFO info = GetZFYInfo(_adminPassword);
            // Reports exactly one device, with hub, port, PID and VID fixed at zero; only SN comes
            // from the device.
            DeviceDetail[] deviceDetails = new DeviceDetail[1]
            {
                new DeviceDetail()
                {
                    HubIndex = 0,
                    PortIndex = 0,
                    PID = 0,
                    VID = 0,
                    SN =  info.cSerial,
                    IsNew = false,
                    IsOpen = true,
                    SDKType = SDKType.StandardSDK,
                }
            };
            return deviceDetails;
        }

        /// <summary>
        /// 管理员登录
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool AdminLogin(string password)
        {
            // Validates the password by reading ZFY_INFO with it: a rejected password throws
            // before the field is set, so a normal return means the device accepted it. The record
            // itself is discarded.
            var zfyInfo = GetZFYInfo(password);
            _adminPassword = password;

            // Returns true on every path that does not throw.
            return true;
        }

        /// <summary>
        /// 获取设备特征码
        /// </summary>
        /// <returns></returns>
        public static string GetIDCode()
        {
            UInt16 iRet = 0;
            // The native call's bool and iRet are ignored, so a failed read returns whatever the
            // buffer holds, possibly an empty string.
            StringBuilder strIDCode = new StringBuilder(6);

            lock (_lockObj)
                StandardSDKExtension.GetIDCode(strIDCode, ref iRet);

            return strIDCode.ToString();
        }

        /// <summary>
        /// 获取执法仪信息
        /// </summary>        
        /// <param name="password">管理员密码</param>
        /// <returns></returns>
        public static ZFY_INFO GetZFYInfo(string password)
        {
            // Starts from a default record that the native call fills in through the ref
            // parameter.
            ZFY_INFO info = new ZFY_INFO();
            UInt16 iRet = 0;
            bool result;

            lock (_lockObj)
                result = StandardSDKExtension.GetZFYInfo(ref info, password, ref iRet);

            if (!result)
            {
                // Code 4 is the only status mapped to a password failure; every other failing code
                // is reported as GetZFYInfoFailed. The wrappers below use the same split with
                // their own codes.
                if (iRet == 4)
                    throw new APIException(SDKCodes.CheckPasswordFailed, "Check password failed.");
                else
                    throw new APIException(SDKCodes.GetZFYInfoFailed, "Get ZFY information failed.");
            }

            return info;
        }

        /// <summary>
        /// 获取执法仪用户名
        /// </summary>
        /// <returns></returns>
        public static string GetZFYUserName()
        {
            var zFY_INFO = GetZFYInfo(_adminPassword);
            // An empty or null serial makes the getter return an empty string instead of the
            // requested field, even if that field has a value.
            if (string.IsNullOrEmpty(zFY_INFO.cSerial)) return string.Empty;

            return zFY_INFO.userName;
        }

        /// <summary>
        /// 获取执法仪用户编号
        /// </summary>
        /// <returns></returns>
        public static string GetZFYUserNo()
        {
            var zFY_INFO = GetZFYInfo(_adminPassword);
            // Same serial check as GetZFYUserName, returning userNo when a serial is present.
            if (string.IsNullOrEmpty(zFY_INFO.cSerial)) return string.Empty;

            return zFY_INFO.userNo;
        }

        /// <summary>
        /// 获取执法单位名称
        /// </summary>
        /// <returns></returns>
        public static string GetZFYUnitName()
        {
            var zFY_INFO = GetZFYInfo(_adminPassword);
            if (string.IsNullOrEmpty(zFY_INFO.cSerial)) return string.Empty;

            return zFY_INFO.unitName;
        }

        /// <summary>
        /// 获取执法单位编号
        /// </summary>
        /// <returns></returns>
        public static string GetZFYUnitNo()
        {
            var zFY_INFO = GetZFYInfo(_adminPassword);
            if (string.IsNullOrEmpty(zFY_INFO.cSerial)) return string.Empty;

            return zFY_INFO.unitNo;
        }

        /// <summary>
        /// 获取设备SN号
        /// </summary>
        /// <returns></returns>
        public static string GetDeviceSN()
        {
            var zFY_INFO = GetZFYInfo(_adminPassword);
            // Here the check and the result read the same field, so the check only turns a null
            // serial into an empty string.
            if (string.IsNullOrEmpty(zFY_INFO.cSerial)) return string.Empty;

            return zFY_INFO.cSerial;
        }

        /// <summary>
        /// 写入执法仪信息
        /// </summary>
        /// <param name="info">待写入的执法仪信息</param>
        /// <returns></returns>
        public static bool SetZFYInfo(ZFY_INFO info)
        {
            UInt16 iRet = 0;
            bool result;

            lock (_lockObj)
                result = StandardSDKExtension.WriteZFYInfo(ref info, _adminPassword, ref iRet);

            // Sends the stored password, not one from the caller, so SetAdminPassword or
            // AdminLogin must have set the matching password first.
            if (!result)
            {
                if (iRet == 4)
                    throw new APIException(SDKCodes.CheckPasswordFailed, "Check password failed.");
                else
                    throw new APIException(SDKCodes.WriteZFYInfoFailed, "Write ZFY information failed.");
            }
            // Always true at this point, since every false result throws above.
            return result;
        }

        /// <summary>
        /// 设置执法仪用户名
        /// </summary>
        /// <param name="userName">待设置的执法仪用户名</param>
        /// <returns></returns>
        public static bool SetZFYUserName(string userName)
        {
            var zFY_INFO = GetZFYInfo(_adminPassword);
            // Returns false without writing anything when the device reports no serial.
            if (string.IsNullOrEmpty(zFY_INFO.cSerial)) return false;

            // Only this field changes; the rest of the record read above is written back as read,
            // so the other fields keep their device values.
            zFY_INFO.userName = userName;

            return SetZFYInfo(zFY_INFO);
        }

        /// <summary>
        /// 设置执法仪用户编号
        /// </summary>
        /// <param name="userNumber">待设置的执法仪用户编号</param>
        /// <returns></returns>
        public static bool SetZFYUserNo(string userNumber)
        {
            var zFY_INFO = GetZFYInfo(_adminPassword);
            // Same read-modify-write as SetZFYUserName, with only userNo replaced.
            if (string.IsNullOrEmpty(zFY_INFO.cSerial)) return false;

            zFY_INFO.userNo = userNumber;

            return SetZFYInfo(zFY_INFO);
        }

        /// <summary>
        /// 设置执法单位名称
        /// </summary>
        /// <param name="unitName">待设置的执法单位名称</param>
        /// <returns></returns>
        public static bool SetZFYUnitName(string unitName)
        {
            // Same read-modify-write pattern, replacing only unitName before the full record is
            // written back.
            var zFY_INFO = GetZFYInfo(_adminPassword);
            if (string.IsNullOrEmpty(zFY_INFO.cSerial)) return false;

            zFY_INFO.unitName = unitName;
            return SetZFYInfo(zFY_INFO);
        }

        /// <summary>
        /// 设置执法单位编号
        /// </summary>
        /// <param name="unitNumber">待设置的执法单位编号</param>
        /// <returns></returns>
        public static bool SetZFYUnitNo(string unitNumber)
        {
            var zFY_INFO = GetZFYInfo(_adminPassword);
            if (string.IsNullOrEmpty(zFY_INFO.cSerial)) return false;

            zFY_INFO.unitNo = unitNumber;
            return SetZFYInfo(zFY_INFO);
        }

        /// <summary>
        /// 读取手持EDR分辨率
        /// </summary>
        /// <returns></returns>
        public static Tuple<int, int> ReadDeviceResolution()
        {
            UInt16 iRet = 0;
            // Both start at zero; on success they hold the values the native call wrote through
            // the ref parameters.
            Int32 width = 0, height = 0;
            bool result;

            lock (_lockObj)
                result = StandardSDKExtension.ReadDeviceResolution(ref width, ref height, _adminPassword, ref iRet);

            if (!result)
            {
                if (iRet == 4)
                    throw new APIException(SDKCodes.CheckPasswordFailed, "Check password failed.");
                else
                    throw new APIException(SDKCodes.ReadDeviceResolutionFailed, "Read device resolution failed.");
            }

            // Item1 is the width and Item2 the height, in the order the native call returned them.
            return new Tuple<int, int>(width, height);
        }

        /// <summary>
        /// 校准当前系统时间
        /// </summary>
        /// <returns></returns>
        public static bool SyncDeviceTime()
        {
            UInt16 iRet = 0;
            bool result;

            lock (_lockObj)
                result = StandardSDKExtension.SyncDevTime(_adminPassword, ref iRet);

            if (!result)
            {
                if (iRet == 4)
                    throw new APIException(SDKCodes.CheckPasswordFailed, "Check password failed.");
                else
                    throw new APIException(SDKCodes.SyncSystemTimeFailed, "Synchronizer system time failed.");
            }

            // Always true here, because a false result has already thrown above.
            return result;
        }

        /// <summary>
        /// 设置MSDC (Mass Storage Device Class 大容量储存类) 是用于USB 传输协议的一种大容量存储设备类，即简单说：USB电脑盘
        /// </summary>
        /// <returns></returns>
        public static bool SetMSDC()
        {
            UInt16 iRet = 0;
            bool result;

            lock (_lockObj)
                result = StandardSDKExtension.SetMSDC(_adminPassword, ref iRet);

            if (!result)
            {
                if (iRet == 4)
                    throw new APIException(SDKCodes.CheckPasswordFailed, "Check password failed.");
                else
                    throw new APIException(SDKCodes.SetMSDCFailed, "Set MSDC failed.");
            }

            // Always true here; failure never reaches this line.
            return result;
        }

        /// <summary>
        /// 读取手持EDR能量值
        /// </summary>
        /// <returns></returns>
        public static int ReadDeviceBatteryDumpEnergy()
        {
            UInt16 iRet = 0;
            // Returned as the raw Int32 the native call wrote; no range check or unit conversion
            // is applied.
            Int32 battery = 0;
            bool result;

            lock (_lockObj)
                result = StandardSDKExtension.ReadDeviceBatteryDumpEnergy(ref battery, _adminPassword, ref iRet);

            if (!result)
            {
                if (iRet == 4)
                    throw new APIException(SDKCodes.CheckPasswordFailed, "Check password failed.");
                else
                    throw new APIException(SDKCodes.ReadBatteryDumpEnergyFailed, "Read device energy failed.");
            }

            return battery;
        }

        /// <summary>
        /// Only tests for null or empty; whether the device accepts the password is decided by the
        /// native calls that receive it.
        /// </summary>
        private static bool CheckAdminPasswordValid()
        {
            if (string.IsNullOrEmpty(_adminPassword)) return false;

            return true;
        }
    }

    public class StandardSDKExtension
    {
        [System.Runtime.InteropServices.DllImport("GALTANEX.API.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool Init_Device(StringBuilder lpszIdCode, ref UInt16 iRet);

        [System.Runtime.InteropServices.DllImport("GALTANEX.API.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool GetIDCode(StringBuilder lpszIdCode, ref UInt16 iRet);

        [System.Runtime.InteropServices.DllImport("GALTANEX.API.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool GetZFYInfo(ref ZFY_INFO info, string adminPwd, ref UInt16 iRet);

        [System.Runtime.InteropServices.DllImport("GALTANEX.API.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool WriteZFYInfo(ref ZFY_INFO info, string adminPwd, ref UInt16 iRet);

        [System.Runtime.InteropServices.DllImport("GALTANEX.API.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool SyncDevTime(string adminPwd, ref UInt16 iRet);

        [System.Runtime.InteropServices.DllImport("GALTANEX.API.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool SetMSDC(string adminPwd, ref UInt16 iRet);

        [System.Runtime.InteropServices.DllImport("GALTANEX.API.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool ReadDeviceResolution(ref Int32 Width, ref Int32 Height, string adminPwd, ref UInt16 iRet);

        [System.Runtime.InteropServices.DllImport("GALTANEX.API.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool ReadDeviceBatteryDumpEnergy(ref Int32 Battery, string adminPwd, ref UInt16 iRet);
    }
}
