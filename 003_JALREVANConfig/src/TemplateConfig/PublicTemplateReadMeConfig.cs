/*
 * XML model written and read by PublicTemplateConfigManager under the root <PublicTemplate>. Its
 * attributes fix mixed-case element names such as templateId and terminalNum. XmlSerializer
 * matches names case-sensitively, so these spellings must match existing files exactly.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JALREVAN.Config.TemplateConfig
{
    /// <summary>
    /// [Serializable] has no effect on XmlSerializer, which uses only the public properties and Xml
    /// attributes. BlockIds has no item name set, so it is written as
    /// &lt;BlockIds&gt;&lt;string&gt;…&lt;/string&gt;&lt;/BlockIds&gt;.
    /// </summary>
    [Serializable]
    [XmlRoot("PublicTemplate", IsNullable = false)]
    public class PublicTemplateReadMeConfig
    {
        /// <summary>
        /// 产品型号
        /// </summary>
        [XmlElement("modelnumber")]
        public string ModelNumber { get; set; }

        /// <summary>
        /// 当前产品版本
        /// </summary>
        [XmlElement("rcdbversion")]
        public string ConfigVersion { get; set; }

        /// <summary>
        /// 模版ID
        /// </summary>
        [XmlElement("templateId")]
        public string TemplateId { get; set; }

        /// <summary>
        /// 终端个数
        /// </summary>
        [XmlElement("terminalNum")]
        public int TerminalNum { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        [XmlElement("deviceType")]
        public string DeviceType { get; set; } 

        /// <summary>
        /// BlockIds
        /// </summary>
        [XmlArray(ElementName = "BlockIds")]
        public List<string> BlockIds { get; set; }
    }
}
