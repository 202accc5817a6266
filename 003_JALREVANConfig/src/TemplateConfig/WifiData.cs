using System.Collections.Generic;

namespace JALREVAN.Config.TemplateConfig
{
    /// <summary>
    /// One SSID with its password. The password is held as plain text in the object.
    /// </summary>
    public class SSIDData
    {
        /// <summary>
        /// SSID 
        /// </summary>
        public string SSID { get; set; }

        /// <summary>
        /// SSID的密码
        /// </summary>
        public string Pwd { get; set; }
    }

    /// <summary>
    /// The AP and STA lists are separate. WifiMode is a free string and is never checked here.
    /// </summary>
    public class WifiData
    {
        /// <summary>
        /// 参数ID
        /// </summary>
        public string ParamId { get; set; }

        /// <summary>
        /// WIFI工作模式
        /// </summary>
        public string WifiMode { get; set; }

        /// <summary>
        /// ap模式
        /// </summary>
        public List<SSIDData> APSSIDData { get; set; }

        /// <summary>
        /// sta模式
        /// </summary>
        public List<SSIDData> STASSIDData { get; set; }
    }
}
