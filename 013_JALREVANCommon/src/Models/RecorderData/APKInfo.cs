using GALTANEX.DeviceSDK.Models;

namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// An app installed on a recorder.
    /// </summary>
    public class APKInfo
    {
        public string ApkName { get; set; }

        /// <summary>
        /// The app as the recorder listed it, handed back to uninstall it.
        /// </summary>
        internal ApkInfo Apk { get; set; }
    }
}
