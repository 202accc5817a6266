namespace GALTANEX.DeviceSDK.Models
{
    /// <summary>
    /// Error codes of <see cref="Exceptions.APIException"/>.
    /// </summary>
    public class SDKCodes
    {
        /// <summary>A command did not go through: no recorder answers, or it refused the command.</summary>
        public const int CommunicationFailed = 2001;

        public const int LoginFailed = 2002;

        /// <summary>The SDK refused the admin password (status 4).</summary>
        public const int CheckPasswordFailed = 2003;

        public const int GetZFYInfoFailed = 2004;

        public const int WriteZFYInfoFailed = 2005;

        public const int SyncSystemTimeFailed = 2006;

        public const int SetMSDCFailed = 2007;

        public const int ReadDeviceResolutionFailed = 2008;

        public const int ReadBatteryDumpEnergyFailed = 2009;
    }
}
