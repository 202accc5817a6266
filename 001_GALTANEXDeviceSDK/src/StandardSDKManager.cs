using System.Collections.Generic;
using System.Linq;
using GALTANEX.DeviceSDK.Configs;
using GALTANEX.DeviceSDK.Models;

namespace GALTANEX.DeviceSDK
{
    /// <summary>
    /// The standard SDKs the SDK config enables (Type 1), each known by its IdCode.
    /// </summary>
    public class StandardSDKManager
    {
        private static readonly StandardSDKManager _instance = new StandardSDKManager();

        private readonly Dictionary<int, StandardSDKContext> _sdks = new Dictionary<int, StandardSDKContext>();

        private StandardSDKManager()
        {
        }

        public static StandardSDKManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Takes the enabled standard SDKs from the SDK config.
        /// </summary>
        public void LoadSDK()
        {
            var configs = SDKConfig.GetSDKConfig() ?? new List<SDKConfig>();
            lock (_sdks)
            {
                foreach (var config in configs.Where(c => c.Type == 1 && c.Enabled && !_sdks.ContainsKey(c.IdCode)))
                {
                    _sdks.Add(config.IdCode, new StandardSDKContext(config.IdCode));
                }
            }
        }

        /// <summary>
        /// The loaded SDK with that IdCode, or null.
        /// </summary>
        public StandardSDKContext GetSDKByIdCode(int idCode)
        {
            lock (_sdks)
            {
                StandardSDKContext sdk;
                return _sdks.TryGetValue(idCode, out sdk) ? sdk : null;
            }
        }
    }

    /// <summary>
    /// One standard SDK: StandardSDK's calls, with the recorders it lists marked by its IdCode.
    /// </summary>
    public class StandardSDKContext
    {
        public StandardSDKContext(int idCode)
        {
            IdCode = idCode;
        }

        public int IdCode { get; private set; }

        public bool SetAdminPassword(string password)
        {
            return StandardSDK.SetAdminPassword(password);
        }

        public DeviceDetail[] GetCurDeviceList()
        {
            DeviceDetail[] devices = StandardSDK.GetCurDeviceList();
            for (int i = 0; i < devices.Length; i++)
            {
                devices[i].SDKIdCode = IdCode;
            }
            return devices;
        }

        public bool AdminLogin(string password)
        {
            return StandardSDK.AdminLogin(password);
        }

        public string GetIDCode()
        {
            return StandardSDK.GetIDCode();
        }

        public string GetDeviceSN()
        {
            return StandardSDK.GetDeviceSN();
        }

        public string GetZFYUserName()
        {
            return StandardSDK.GetZFYUserName();
        }

        public string GetZFYUserNo()
        {
            return StandardSDK.GetZFYUserNo();
        }

        public string GetZFYUnitName()
        {
            return StandardSDK.GetZFYUnitName();
        }

        public string GetZFYUnitNo()
        {
            return StandardSDK.GetZFYUnitNo();
        }

        public bool SetZFYUserName(string userName)
        {
            return StandardSDK.SetZFYUserName(userName);
        }

        public bool SetZFYUserNo(string userNumber)
        {
            return StandardSDK.SetZFYUserNo(userNumber);
        }

        public int ReadDeviceBatteryDumpEnergy()
        {
            return StandardSDK.ReadDeviceBatteryDumpEnergy();
        }

        public bool SyncDeviceTime()
        {
            return StandardSDK.SyncDeviceTime();
        }

        public bool SetMSDC()
        {
            return StandardSDK.SetMSDC();
        }
    }
}
