namespace GALTANEX.DeviceSDK.Models
{
    /// <summary>
    /// The recorder's hardware information, read from its JSON reply to GET_HARDWARE_INFO.
    /// </summary>
    public class HardwareInfo
    {
    }

    /// <summary>
    /// An app installed on the recorder.
    /// </summary>
    public class ApkInfo
    {
        public string ApkName { get; set; }

        public string PackageName { get; set; }
    }
}
