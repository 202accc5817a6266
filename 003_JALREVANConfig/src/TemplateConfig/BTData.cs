using System.Collections.Generic;

namespace JALREVAN.Config.TemplateConfig
{
    /// <summary>
    /// Master and slave SSID lists are separate. BTMode is a free string and is never checked here.
    /// </summary>
    public class BTData
    {
        /// <summary>
        /// 参数ID
        /// </summary>
        public string ParamId { get; set; }

        /// <summary>
        /// 蓝牙工作模式
        /// </summary>
        public string BTMode { get; set; }

        /// <summary>
        /// Master模式
        /// </summary>
        public List<SSIDData> MasterSSIDData { get; set; }

        /// <summary>
        /// Slave模式
        /// </summary>
        public List<SSIDData> SlaveSSIDData { get; set; }
    }
}
