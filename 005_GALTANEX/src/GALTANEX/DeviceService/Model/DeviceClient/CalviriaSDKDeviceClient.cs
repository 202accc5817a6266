/*
 * Implements the device-client contract for Calviria devices by calling static CalviriaSDK
 * methods, each given the stored identity string as its first argument. The identity is set by the
 * constructor but stays writable, and every call reads it when it runs, so one instance can be
 * pointed at another device by reassigning it. Some getters work their answer out locally from the
 * identity, or return fixed empty or zero values without contacting the SDK, so callers cannot
 * tell an unset field from a real empty reading.
 */
using GALTANEX.DeviceSDK;
using GALTANEX.DeviceSDK.Models;
using System;
using System.Collections.Generic;

namespace GALTANEX.DeviceService.Model.DeviceClient
{
    /// <summary>
    /// Adapter that routes every IDeviceClient call through the static CalviriaSDK, passing
    /// DeviceIdentity to each call so that one instance addresses one device.
    /// </summary>
    public class CalviriaSDKDeviceClient : IDeviceClient
    {
        /// <summary>
        /// Stores the identity without checking it. A null or empty value is passed on unchanged to
        /// every SDK call, and GetVolumeLabel returns an empty string for it.
        /// </summary>
        public CalviriaSDKDeviceClient(string deviceIdentity)
        {
            DeviceIdentity = deviceIdentity;
        }

        #region Property
        private string deviceIdentity;
        public string DeviceIdentity
        {
            get { return deviceIdentity; }
            set { deviceIdentity = value; }
        }

        private string operationPassword;
        public string OperationPassword
        {
            get { return operationPassword; }
            set { operationPassword = value; }
        }
        #endregion Property

        #region Get Func
        /// <summary>
        /// The product id is the identity string itself, taken without any SDK call, so it is null
        /// when the identity is null.
        /// </summary>
        public string GetProductId()
        {
            return DeviceIdentity;
        }

        public string GetIdCode()
        {
            return CalviriaSDK.GetIDCode(DeviceIdentity);
        }

        /// <summary>
        /// Rejects identities shorter than 18 characters because the substring below reads up to
        /// index 17; without this check Substring would throw ArgumentOutOfRangeException.
        /// </summary>
        public string GetVolumeLabel()
        {
            if (string.IsNullOrEmpty(DeviceIdentity) || DeviceIdentity.Length < 18)
            {
                return string.Empty;
            }
            // Takes the seven characters at positions 11 to 17. For the identity
            // ABCDEFGHIJKLMNOPQR the label is LMNOPQR, and any characters past position 17 in a
            // longer identity are ignored.
            return DeviceIdentity.Substring(11, 7);
        }

        public string GetSN()
        {
            return CalviriaSDK.GetDeviceSN(DeviceIdentity);
        }

        /// <summary>
        /// Model name, model number and config version are not queried here; each of them returns
        /// an empty string.
        /// </summary>
        public string GetModelName()
        {
            return string.Empty;
        }

        public string GetModelNumber()
        {
            return string.Empty;
        }

        public string GetConfigVersion()
        {
            return string.Empty;
        }

        /// <summary>
        /// The user and unit getters each pass the identity to the matching SDK reader and return
        /// its string unchanged.
        /// </summary>
        public string GetUserName()
        {
            return CalviriaSDK.GetZFYUserName(DeviceIdentity);
        }

        public string GetUserNumber()
        {
            return CalviriaSDK.GetZFYUserNo(DeviceIdentity);
        }

        public string GetUnitName()
        {
            return CalviriaSDK.GetZFYUnitName(DeviceIdentity);
        }

        public string GetUnitNumber()
        {
            return CalviriaSDK.GetZFYUnitNo(DeviceIdentity);
        }

        /// <summary>
        /// Writes the user name first and the user number second, as two separate SDK calls, so if
        /// the first call throws the number is never sent. Only these two fields of zfyInfo are
        /// written, and a null zfyInfo throws NullReferenceException before either call is made.
        /// </summary>
        public void SetZFYInfo(ZFYUserInfo zfyInfo)
        {
            CalviriaSDK.SetZFYUserName(DeviceIdentity, zfyInfo.UserName);
            CalviriaSDK.SetZFYUserNo(DeviceIdentity, zfyInfo.UserNo);
        }

        /// <summary>
        /// Converts the SDK's battery reading to text with ToString, so callers that need a number
        /// must parse the returned string.
        /// </summary>
        public string GetBatteryenergy()
        {
            return CalviriaSDK.ReadDeviceBatteryDumpEnergy(DeviceIdentity).ToString();
        }

        public string GetHostVersion()
        {
            return string.Empty;
        }

        public string GetCSRVersion()
        {
            return string.Empty;
        }

        /// <summary>
        /// Both TF card capacity getters return 0 without consulting the device, which callers
        /// cannot tell apart from a real reading of zero.
        /// </summary>
        public int GetTFCardCapacity()
        {
            return 0;
        }

        public int GetTFCardRemainedCapacity()
        {
            return 0;
        }

        public string GetSecurityCode()
        {
            return string.Empty;
        }
        #endregion Get Func

        #region Set Func
        /// <summary>
        /// Returns an empty string whatever securityCode is passed.
        /// </summary>
        public string FindPassword(string securityCode)
        {
            return string.Empty;
        }

        /// <summary>
        /// The password goes straight to the SDK together with the identity, and the result is the
        /// SDK's own success flag.
        /// </summary>
        public bool AdminLogin(string password)
        {
            return CalviriaSDK.AdminLogin(DeviceIdentity, password);
        }

        public bool UserLogin(string password)
        {
            throw new NotImplementedException();
        }
        #endregion Set Func

        #region Change
        public bool ChangeAdminPassword(string password)
        {
            throw new NotImplementedException();
        }

        public bool ChangeUserPassword(string password)
        {
            throw new NotImplementedException();
        }

        public bool CheckAdminPassword(string password)
        {
            throw new NotImplementedException();
        }

        public bool CheckUserPassword(string password)
        {
            throw new NotImplementedException();
        }

        public bool FormatTFCard()
        {
            throw new NotImplementedException();
        }

        public bool RestoreFactorySetting()
        {
            throw new NotImplementedException();
        }

        public bool SetConnectionNumber(int seqNumber)
        {
            throw new NotImplementedException();
        }
        #endregion Change

        #region 具体服务功能
        public bool AppExit()
        {
            throw new NotImplementedException();
        }

        public bool ClearWatermarkLogo()
        {
            throw new NotImplementedException();
        }

        public HardwareInfo GetHardwareInfo()
        {
            throw new NotImplementedException();
        }

        public int GetDeviceUsingMode()
        {
            throw new NotImplementedException();
        }

        public bool DisableBussinessInMixedMode()
        {
            throw new NotImplementedException();
        }

        public bool ReadFrequency(Template template)
        {
            throw new NotImplementedException();
        }

        public bool WriteFrequency(Template template, ref string upgradePassword)
        {
            throw new NotImplementedException();
        }

        public bool WriteFrequency(XTPLTemplate template, ref string upgradePassword)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Delegates to the SDK's time synchronisation for the current identity and returns the
        /// SDK's boolean result.
        /// </summary>
        public bool SetDateTime(System.DateTime dateTime)
        {
            return CalviriaSDK.SyncDeviceTime(DeviceIdentity);
        }

        /// <summary>
        /// Forwards to the SDK for the current identity; the outcome is whatever boolean the SDK
        /// reports.
        /// </summary>
        public bool SetMSDC()
        {
            return CalviriaSDK.SetMSDC(DeviceIdentity);
        }

        public bool SetMSDCEx(string strSignatureCode)
        {
            throw new NotImplementedException();
        }

        public bool SendFileInfo(string fileName, int fileTotalSize, int packageCount, int flag)
        {
            throw new NotImplementedException();
        }

        public bool SendPackageData(int packageId, short dataLen, byte[] data)
        {
            throw new NotImplementedException();
        }

        public bool Excute(string fileName, byte operateFlag, string packageName)
        {
            throw new NotImplementedException();
        }

        public IList<ApkInfo> GetApkList()
        {
            throw new NotImplementedException();
        }

        public bool UnInstallApk(ApkInfo apk)
        {
            throw new NotImplementedException();
        }

        public bool SendFirmwareCanInstallNotice(int flag)
        {
            throw new NotImplementedException();
        }

        public bool PowerOff()
        {
            throw new NotImplementedException();
        }

        public bool SetSettingMode(int status)
        {
            throw new NotImplementedException();
        }

        public int GetSettingMode()
        {
            throw new NotImplementedException();
        }

        public bool SetLocationMode(int status)
        {
            throw new NotImplementedException();
        }

        public int GetLocationMode()
        {
            throw new NotImplementedException();
        }

        public bool SendHeartbeatCommand(ulong heartbeatId)
        {
            throw new NotImplementedException();
        }

        public bool SendStopHeartbeat()
        {
            throw new NotImplementedException();
        }

        public bool SendStartGatherFlashCommand()
        {
            throw new NotImplementedException();
        }

        public bool SetVolumeAmplifierValue(int amplifierValue)
        {
            throw new NotImplementedException();
        }

        public int GetVolumeAmplifierValue()
        {
            throw new NotImplementedException();
        }
        #endregion 具体服务功能
    }
}
