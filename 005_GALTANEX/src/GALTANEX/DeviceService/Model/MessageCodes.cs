using GALTANEX.DeviceSDK.Models;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// Error codes carried by DeviceServiceException and DeviceAuthorticationExcption. A lost link
    /// and a failed login keep the SDK's own codes, so an APIException's code can be compared with
    /// them; the others lie in a range of their own.
    /// </summary>
    public class MessageCodes
    {
        public static readonly int CommunicationError = SDKCodes.CommunicationFailed;
        public static readonly int LoginFailed = SDKCodes.LoginFailed;

        public static readonly int PasswordError = 1001;
        public static readonly int InitDeviceFailed = 1002;
        public static readonly int SyncDeviceInfoFailed = 1003;
        public static readonly int GetZFYInfoFailed = 1004;
        public static readonly int WriteZFYInfoFailed = 1005;
        public static readonly int UserNameLengthTooLong = 1006;
        public static readonly int UserNoLengthTooLong = 1007;
        public static readonly int DiskModeNotSupportSetting = 1008;
        public static readonly int SetMSDCFailed = 1009;
        public static readonly int NotSupportParameterOperate = 1010;
        public static readonly int GetDefaultTemplateFailed = 1011;
        public static readonly int ParseTemplateFailed = 1012;
        public static readonly int SaveTemplateFailed = 1013;
        public static readonly int LoadParameterAuthorityDataFailed = 1014;
        public static readonly int RegisterDeviceScanServiceFailed = 1015;
        public static readonly int RegisterLoggerServiceError = 1016;
    }
}
