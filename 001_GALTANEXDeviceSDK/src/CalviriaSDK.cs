/*
 * Wraps the native Calviria device calls in static methods that list attached devices and read or
 * change a device's identity fields, screen resolution, clock, battery level and storage mode.
 * Nearly every device call follows one pattern under a shared lock. It builds a ProductID_s from
 * the caller's identity string, selects it as the active device, then issues a call that names no
 * device. The lock keeps another thread from switching the selection between those two steps.
 * Calls that need authorization use a stored admin password, which SetAdminPassword or a
 * successful AdminLogin must set first. A failed selection yields a neutral value, while a failed
 * device call throws APIException, with status 4 mapped to CheckPasswordFailed.
 */
using GALTANEX.DeviceSDK.Exceptions;
using GALTANEX.DeviceSDK.Models;
using System;

namespace GALTANEX.DeviceSDK
{
    /// <summary>
    /// Every member is static, so the stored password and the lock are shared by all callers in the
    /// process and apply to every device alike.
    /// </summary>
    public class CalviriaSDK
    {
        /// <summary>
        /// Password passed to each authorized device call. It is one field for the whole process,
        /// so setting it for one device changes it for all; SetAdminPassword and a successful
        /// AdminLogin replace it.
        /// </summary>
        private static string _adminPassword = string.Empty;

        /// <summary>
        /// Serializes device selection together with the call that depends on it; the device list
        /// query also takes it.
        /// </summary>
        private static object _lockObj = new object();

        /// <summary>
        /// Stores the password without contacting any device, so it always returns true; a wrong
        /// password only shows up later as a CheckPasswordFailed exception from a device call.
        /// </summary>
        public static bool SetAdminPassword(string password)
        {
            _adminPassword = password;
            return true;
        }

        //获取设备列表
        public static DeviceDetail[] GetCurDeviceList()
        {
            ProductID_s[] productIds;
            // Only the native query runs under the lock; building the result array afterwards uses
            // no shared device state.
            lock (_lockObj)
            {
                productIds = CalviriaSDKExtension.GetDeviceList();
            }
            // Null is returned, not an empty array, when no device is found, so callers must check
            // for null.
            if (productIds == null || productIds.Length == 0)
            {
                return null;
            }
            DeviceDetail[] devices = new DeviceDetail[productIds.Length];
            Random random = new Random();
            for (int i = 0; i < productIds.Length; i++)
            {
                devices[i].HubIndex = random.Next(10, 1000);
                devices[i].PortIndex = random.Next(10, 1000);
                devices[i].PID = 0;
                devices[i].VID = 0;
                // The SN is the 7 characters starting at index 11 of the product ID. IDs shorter
                // than 18 characters cannot hold that span and get an empty SN. For an
                // 18-character ID the SN is its last 7 characters; in a longer ID, characters
                // after index 17 are not part of it.
                if (string.IsNullOrEmpty(productIds[i].sProductID))
                {
                    devices[i].SN = string.Empty;
                }
                else if (productIds[i].sProductID.Length < 18)
                {
                    devices[i].SN = string.Empty;
                }
                else
                {
                    devices[i].SN = productIds[i].sProductID.Substring(11, 7);
                }
                // The full product ID is kept because ParseProductId turns exactly this string
                // back into the ProductID_s used to select the device.
                devices[i].ProductId = productIds[i].sProductID;
                devices[i].IsNew = false;
                devices[i].IsOpen = true;
                devices[i].SDKType = SDKType.CalviriaSDK;
            }
            return devices;
        }

        /// <summary>
        /// 管理员登陆
        /// </summary>
        /// <param name="deviceIdentity"></param> 设备SN
        /// <param name="password"></param>
        /// <returns></returns>       
        public static bool AdminLogin(string deviceIdentity, string password)
        {
            // GetZFYInfo checks the password on the device, and a wrong password throws
            // APIException instead of returning false. False comes only when the info arrives
            // without a serial, which includes a failed device selection.
            ZFY_INFO zfyInfo = GetZFYInfo(deviceIdentity, password);
            if (string.IsNullOrEmpty(zfyInfo.cSerial))
            {
                return false;
            }
            // The password is stored only after the device has accepted it, so later calls reuse a
            // known-good value.
            _adminPassword = password;
            return true;
        }

        /// <summary>
        /// 得到设备IDCode
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <returns></returns>
        public static string GetIDCode(string deviceIdentity)
        {
            // Unlike most device calls here, a failed ID-code read returns an empty string instead
            // of throwing, and the status value is never inspected.
            lock (_lockObj)
            {
                ushort status = 0;
                System.Text.StringBuilder sb = new System.Text.StringBuilder(6);
                // Selection failure and read failure both give an empty string, so the caller
                // cannot tell them apart.
                var result = CalviriaSDKExtension.SetCurrentActiveDevice(ParseProductId(deviceIdentity));
                if (result == false)
                {
                    return string.Empty;
                }
                result = CalviriaSDKExtension.GetIDCode(sb,ref status);
                if (result == false)
                {
                    return string.Empty;
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 得到执法仪信息
        /// </summary>
        /// <param name="deviceIdentity"></param>设备SN
        /// <param name="password"></param>
        /// <returns></returns>
        public static ZFY_INFO GetZFYInfo(string deviceIdentity, string password)
        {
            lock (_lockObj)
            {
                // This default record is returned untouched if selection fails; every caller
                // detects that case by its empty cSerial.
                ZFY_INFO zfyInfo = new ZFY_INFO();
                ushort status = 0;
                var result = CalviriaSDKExtension.SetCurrentActiveDevice(ParseProductId(deviceIdentity));
                if (result == false)
                {
                    return zfyInfo;
                }
                // The password comes in as an argument rather than from the stored field, which
                // lets AdminLogin test a candidate before storing it.
                result = CalviriaSDKExtension.GetZFYInfo(ref zfyInfo, password, ref status);
                if (result == false)
                {
                    // Status 4 becomes CheckPasswordFailed; any other failure status becomes
                    // GetZFYInfoFailed.
                    if (status == 4)
                    {
                        throw new APIException(SDKCodes.CheckPasswordFailed, "Check password failed.");
                    }
                    else
                    {
                        throw new APIException(SDKCodes.GetZFYInfoFailed, "Check password failed.");
                    }
                }
                return zfyInfo;
            }
        }
        /// <summary>
        /// 得到执法仪UserName
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <returns></returns>
        public static string GetZFYUserName(string deviceIdentity)
        {
            // Reads the whole record with the stored password and returns one field. An empty
            // serial, such as after a failed selection, yields an empty string, while device
            // errors propagate as APIException.
            ZFY_INFO zfyInfo = GetZFYInfo(deviceIdentity, _adminPassword);
            if (string.IsNullOrEmpty(zfyInfo.cSerial))
            {
                return string.Empty;
            }
            return zfyInfo.userName;
        }
        /// <summary>
        /// 得到执法仪UserNo
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <returns></returns>
        public static string GetZFYUserNo(string deviceIdentity)
        {
            // Same read path as GetZFYUserName, returning userNo instead.
            ZFY_INFO zfyInfo = GetZFYInfo(deviceIdentity, _adminPassword);
            if (string.IsNullOrEmpty(zfyInfo.cSerial))
            {
                return string.Empty;
            }
            return zfyInfo.userNo;
        }
        /// <summary>
        /// 得到执法仪UnitName
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <returns></returns>
        public static string GetZFYUnitName(string deviceIdentity)
        {
            // Same read path as GetZFYUserName, returning unitName instead.
            ZFY_INFO zfyInfo = GetZFYInfo(deviceIdentity, _adminPassword);
            if (string.IsNullOrEmpty(zfyInfo.cSerial))
            {
                return string.Empty;
            }
            return zfyInfo.unitName;
        }
        /// <summary>
        /// 得到执法仪UnitNo
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <returns></returns>
        public static string GetZFYUnitNo(string deviceIdentity)
        {
            // Same read path as GetZFYUserName, returning unitNo instead.
            ZFY_INFO zfyInfo = GetZFYInfo(deviceIdentity, _adminPassword);
            if (string.IsNullOrEmpty(zfyInfo.cSerial))
            {
                return string.Empty;
            }
            return zfyInfo.unitNo;
        }
        /// <summary>
        /// 得到设备SN
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <returns></returns>
        public static string GetDeviceSN(string deviceIdentity)
        {
            // Returns the serial itself, so an empty result means either a failed selection or a
            // device that reported no serial.
            ZFY_INFO zfyInfo = GetZFYInfo(deviceIdentity, _adminPassword);
            if (string.IsNullOrEmpty(zfyInfo.cSerial))
            {
                return string.Empty;
            }
            return zfyInfo.cSerial;
        }

        /// <summary>
        /// 写入设备信息
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool SetZFYInfo(string deviceIdentity, ZFY_INFO info)
        {
            // Writes the whole record at once, which is why each single-field setter below first
            // reads the current record and changes only one field before calling this.
            lock (_lockObj)
            {
                ushort status = 0;
                var result = CalviriaSDKExtension.SetCurrentActiveDevice(ParseProductId(deviceIdentity));
                if (result == false)
                {
                    return false;
                }
                result = CalviriaSDKExtension.WriteZFYInfo(ref info, _adminPassword, ref status);
                if (result == false)
                {
                    // Status 4 means the stored password was rejected; other failures become
                    // WriteZFYInfoFailed. Returning true is the only non-throwing outcome after a
                    // successful selection.
                    if (status == 4)
                    {
                        throw new APIException(SDKCodes.CheckPasswordFailed, "Check password failed.");
                    }
                    else
                    {
                        throw new APIException(SDKCodes.WriteZFYInfoFailed, "Write ZFY information failed.");
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// 设置执法仪用户姓名
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static bool SetZFYUserName(string deviceIdentity, string userName)
        {
            // The current record is fetched with the stored password, one field is replaced, and
            // SetZFYInfo writes the whole record back. False means the read found no serial;
            // APIException from either step propagates.
            ZFY_INFO zfyInfo = GetZFYInfo(deviceIdentity, _adminPassword);
            if (string.IsNullOrEmpty(zfyInfo.cSerial))
            {
                return false;
            }
            zfyInfo.userName = userName;
            return SetZFYInfo(deviceIdentity, zfyInfo);
        }
        /// <summary>
        /// 设置执法仪用户ID
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <param name="userNumber"></param>
        /// <returns></returns>
        public static bool SetZFYUserNo(string deviceIdentity, string userNumber)
        {
            // Same read, change and write sequence as SetZFYUserName, replacing userNo.
            ZFY_INFO zfyInfo = GetZFYInfo(deviceIdentity, _adminPassword);
            if (string.IsNullOrEmpty(zfyInfo.cSerial))
            {
                return false;
            }
            zfyInfo.userNo = userNumber;
            return SetZFYInfo(deviceIdentity, zfyInfo);
        }
        /// <summary>
        /// 设置执法仪单位姓名
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <param name="unitName"></param>
        /// <returns></returns>
        public static bool SetZFYUnitName(string deviceIdentity, string unitName)
        {
            // Same read, change and write sequence as SetZFYUserName, replacing unitName.
            ZFY_INFO zfyInfo = GetZFYInfo(deviceIdentity, _adminPassword);
            if (string.IsNullOrEmpty(zfyInfo.cSerial))
            {
                return false;
            }
            zfyInfo.unitName = unitName;
            return SetZFYInfo(deviceIdentity, zfyInfo);
        }
        /// <summary>
        /// 设置执法仪单位ID
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <param name="unitNumber"></param>
        /// <returns></returns>
        public static bool SetZFYUnitNo(string deviceIdentity, string unitNumber)
        {
            // Same read, change and write sequence as SetZFYUserName, replacing unitNo.
            ZFY_INFO zfyInfo = GetZFYInfo(deviceIdentity, _adminPassword);
            if (string.IsNullOrEmpty(zfyInfo.cSerial))
            {
                return false;
            }
            zfyInfo.unitNo = unitNumber;
            return SetZFYInfo(deviceIdentity, zfyInfo);
        }

        /// <summary>
        /// 得到屏幕的显示分辨率
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <returns></returns>
        public static Tuple<int, int> ReadDeviceResolution(string deviceIdentity)
        {
            // Returns (width, height). A failed selection gives (0, 0) instead of an exception, so
            // callers should treat a zero size as unknown.
            lock (_lockObj)
            {
                ushort status = 0;
                int width = 0, height = 0;
                var result = CalviriaSDKExtension.SetCurrentActiveDevice(ParseProductId(deviceIdentity));
                if (result == false)
                {
                    return new Tuple<int, int>(0, 0);
                }
                result = CalviriaSDKExtension.ReadDeviceResolution(ref width, ref height, _adminPassword, ref status);
                if (result == false)
                {
                    if (status == 4)
                    {
                        throw new APIException(SDKCodes.CheckPasswordFailed, "Check password failed.");
                    }
                    else
                    {
                        throw new APIException(SDKCodes.ReadDeviceResolutionFailed, "Read device resolution failed.");
                    }
                }
                return new Tuple<int, int>(width, height);
            }
        }
        /// <summary>
        /// 同步系统时间
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <returns></returns>
        public static bool SyncDeviceTime(string deviceIdentity)
        {
            // Returns false only when selection fails; a rejected sync throws, so any returned
            // true means the device accepted the call.
            lock (_lockObj)
            {
                ushort status = 0;
                var result = CalviriaSDKExtension.SetCurrentActiveDevice(ParseProductId(deviceIdentity));
                if (result == false)
                {
                    return false;
                }
                result = CalviriaSDKExtension.SyncDevTime(_adminPassword, ref status);
                if (result == false)
                {
                    if (status == 4)
                    {
                        throw new APIException(SDKCodes.CheckPasswordFailed, "Check password failed.");
                    }
                    else
                    {
                        throw new APIException(SDKCodes.SyncSystemTimeFailed, "Synchronizer system time failed.");
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// 设置设备切换为SD卡模式
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <returns></returns>
        public static bool SetMSDC(string deviceIdentity)
        {
            // Same pattern as SyncDeviceTime: false for a failed selection, an exception for a
            // failed switch, true otherwise.
            lock (_lockObj)
            {
                ushort status = 0;
                var result = CalviriaSDKExtension.SetCurrentActiveDevice(ParseProductId(deviceIdentity));
                if (result == false)
                {
                    return false;
                }
                result = CalviriaSDKExtension.SetMSDC(_adminPassword, ref status);
                if (result == false)
                {
                    if (status == 4)
                    {
                        throw new APIException(SDKCodes.CheckPasswordFailed, "Check password failed.");
                    }
                    else
                    {
                        throw new APIException(SDKCodes.SetMSDCFailed, "Set MSDC failed.");
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// 读取执法仪电量
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <returns></returns>
        public static int ReadDeviceBatteryDumpEnergy(string deviceIdentity)
        {
            // A failed selection returns 0, which cannot be told apart from a real reading of 0.
            lock (_lockObj)
            {
                ushort status = 0;
                int energyValue = 0;
                var result = CalviriaSDKExtension.SetCurrentActiveDevice(ParseProductId(deviceIdentity));
                if (result == false)
                {
                    return 0;
                }
                result = CalviriaSDKExtension.ReadDeviceBatteryDumpEnergy(ref energyValue, _adminPassword, ref status);
                if (result == false)
                {
                    if (status == 4)
                    {
                        throw new APIException(SDKCodes.CheckPasswordFailed, "Check password failed.");
                    }
                    else
                    {
                        throw new APIException(SDKCodes.ReadBatteryDumpEnergyFailed, "Read device energy failed.");
                    }
                }
                return energyValue;
            }
        }

        /// <summary>
        /// 设置活动的设备，在调用SDK之前，必须先调用这个方法进行设置
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        private static bool SetCurrentActiveDevice(string deviceIdentity)
        {
            ProductID_s activeDevice = new ProductID_s();
            activeDevice.sProductID = deviceIdentity;
            lock (_lockObj)
            {
                var result = CalviriaSDKExtension.SetCurrentActiveDevice(activeDevice);
            }
            return true;
        }

        /// <summary>
        /// ProductId转换为设备对象
        /// </summary>
        /// <param name="deviceIdentity"></param>
        /// <returns></returns>
        private static ProductID_s ParseProductId(string deviceIdentity)
        {
            // Wraps the identity string unchanged, with no trimming or validation, so the caller's
            // exact text is what the device selection receives.
            ProductID_s device = new ProductID_s();
            device.sProductID = deviceIdentity;
            return device;
        }
    }
}
