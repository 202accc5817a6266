/*
 * XML model read and written by DiffTemplateConfigManager. It holds a terminal count plus a list
 * stored as <terminals><terminal>…</terminal></terminals>. TerminalNums is its own element and is
 * not derived from the list length.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JALREVAN.Config.TemplateConfig
{
    [XmlRoot("diffparamssetting", IsNullable = false)]
    public class DiffParamSettingConfig
    {
        /// <summary>
        /// 设备号条SN数
        /// </summary>
        [XmlElement("numofterminals")]
        public int TerminalNums { get; set; }

        /// <summary>
        /// 设备终端列表
        /// </summary>
        [XmlArrayItem("terminal", Type = typeof(Terminal))]
        [XmlArray("terminals")]
        public List<Terminal> Terminals { get; set; }
    }
}
