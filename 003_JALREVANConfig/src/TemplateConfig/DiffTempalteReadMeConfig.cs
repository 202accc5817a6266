/*
 * XML model under the root <difftemplate>. It holds a description, a version, a model number, a
 * device type, a terminal count and the terminal list. DiffTemplateConfigManager saves and loads
 * it through XmlOperation.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JALREVAN.Config.TemplateConfig
{
    /// <summary>
    /// TerminalNum is stored as its own element, and nothing here keeps it equal to
    /// Terminals.Count, so callers must set both.
    /// </summary>
    [XmlRoot("difftemplate", IsNullable = false)]
    public class DiffTempalteReadMeConfig
    {
        /// <summary>
        /// 描述
        /// </summary>
        [XmlElement("description")]
        public string Description { get; set; }

        /// <summary>
        /// 配置库版本
        /// </summary>
        [XmlElement("rcdbversion")]
        public string ConfigVersion { get; set; }

        /// <summary>
        /// 产品型号
        /// </summary>
        [XmlElement("modelnumber")]
        public string ModelNum { get; set; }

        /// <summary>
        /// 设备个数
        /// </summary>
        [XmlElement("terminalnum")]
        public int TerminalNum { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        [XmlElement("devicetype")]
        public string DeviceType { get; set; }

        /// <summary>
        /// 设备列表
        /// </summary>
        [XmlArrayItem("terminal", Type = typeof(Terminal))]
        [XmlArray("terminals")]
        public List<Terminal> Terminals { get; set; }
    }
}
