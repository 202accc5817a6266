/*
 * Implements the device-client contract by forwarding to a StandardSDKContext, which the
 * constructor fetches from the shared StandardSDKManager instance using an integer id code. The
 * context is looked up only once and kept in a private field, so every later call goes to that
 * same context even if the manager's mapping changes. The identity string is stored separately and
 * is read only by GetVolumeLabel. The other getters either forward to the context or return fixed
 * empty or zero values.
 */
using GALTANEX.DeviceSDK;
using GALTANEX.DeviceSDK.Models;
using System;
using System.Collections.Generic;

namespace GALTANEX.DeviceService.Model.DeviceClient
{
    /// <summary>
    /// Adapter that forwards to a StandardSDKContext chosen once, at construction, by SDK id code.
    /// Unlike the Calviria client, device calls pass no identity.
    /// </summary>
    public class StandardSDKDeviceClient : IDeviceClient
    {
        #region Field
        /// <summary>
        /// Resolved once in the constructor and dereferenced by every forwarding method. If the
        /// manager yields null for the id code, each such method throws NullReferenceException when
        /// called, not at construction.
        /// </summary>
        private StandardSDKContext standardSDK;
        #endregion Field

        #region Property
        private string deviceIdentity;
        /// <summary>
        /// Unlike in the Calviria client, this value is never sent to the SDK, so changing it after
        /// construction does not redirect calls to another device; only GetVolumeLabel reflects the
        /// change.
        /// </summary>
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

        /// <summary>
        /// The identity is assigned before the SDK lookup. The id code alone selects which context
        /// all calls use, and the identity plays no part in that choice.
        /// </summary>
        public StandardSDKDeviceClient(string deviceIdentity, int sdkIdCode)
        {
            DeviceIdentity = deviceIdentity;
            standardSDK = StandardSDKManager.Instance.GetSDKByIdCode(sdkIdCode);
        }

        #region Get Func
        /// <summary>
        /// Returns an empty string, whereas the Calviria client returns its identity here, so code
        /// that keys devices by product id gets nothing from this client.
        /// </summary>
        public string GetProductId()
        {
            return string.Empty;
        }

        /// <summary>
        /// The id code comes from the context, not from the integer that was used to select it.
        /// </summary>
        public string GetIdCode()
        {
            return standardSDK.GetIDCode();
        }

        /// <summary>
        /// Returns the whole identity without any length check, unlike the Calviria client's
        /// substring.
        /// </summary>
        public string GetVolumeLabel()
        {
            // A null identity comes back as null, not as the empty string the Calviria client
            // returns.
            return DeviceIdentity;
        }

        public string GetSN()
        {
            return standardSDK.GetDeviceSN();
        }

        /// <summary>
        /// Model name, model number and config version are not read from the context; each of them
        /// returns an empty string.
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
        /// The user and unit getters take no identity argument because the selected context is the
        /// only target of every call.
        /// </summary>
        public string GetUserName()
        {
            return standardSDK.GetZFYUserName();
        }

        public string GetUserNumber()
        {
            return standardSDK.GetZFYUserNo();
        }

        public string GetUnitName()
        {
            return standardSDK.GetZFYUnitName();
        }

        public string GetUnitNumber()
        {
            return standardSDK.GetZFYUnitNo();
        }

        /// <summary>
        /// Sets the user name before the user number, as two separate context calls. A null zfyInfo
        /// throws NullReferenceException before either call, and if the first call throws the
        /// number is not written.
        /// </summary>
        public void SetZFYInfo(ZFYUserInfo zfyInfo)
        {
            standardSDK.SetZFYUserName(zfyInfo.UserName);
            standardSDK.SetZFYUserNo(zfyInfo.UserNo);
        }

        /// <summary>
        /// The context's battery reading is turned into text with ToString, so callers that need a
        /// number must parse it.
        /// </summary>
        public string GetBatteryenergy()
        {
            return standardSDK.ReadDeviceBatteryDumpEnergy().ToString();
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
        /// Both capacity getters return 0 without consulting the context, which callers cannot tell
        /// apart from a real reading of zero.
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
        /// Returns an empty string for any securityCode.
        /// </summary>
        public string FindPassword(string securityCode)
        {
            return string.Empty;
        }

        /// <summary>
        /// Passes the password to the context alone, with no identity, and returns the context's
        /// success flag.
        /// </summary>
        public bool AdminLogin(string password)
        {
            return standardSDK.AdminLogin(password);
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
        /// Delegates to the context's time synchronisation and returns its boolean result.
        /// </summary>
        public bool SetDateTime(System.DateTime dateTime)
        {
            return standardSDK.SyncDeviceTime();
        }

        /// <summary>
        /// Forwards to the context and returns whatever boolean it reports.
        /// </summary>
        public bool SetMSDC()
        {
            return standardSDK.SetMSDC();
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
