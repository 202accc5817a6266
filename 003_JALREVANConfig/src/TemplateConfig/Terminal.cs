/*
 * One device entry in the XML diff-template files: serial number, TEI-ESN code, alias and its
 * personalised parameters. The parameters are stored under
 * <diffparams><diffparam>…</diffparam></diffparams> with lowercase child tags. It is the item type
 * for the terminal lists in DiffParamSettingConfig and DiffTempalteReadMeConfig.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JALREVAN.Config.TemplateConfig
{
    /// <summary>
    /// XmlRoot applies only when a Terminal is serialized on its own; inside those lists, the
    /// XmlArrayItem name sets the tag.
    /// </summary>
    [XmlRoot("terminal")]
    public class Terminal
    {
        /// <summary>
        /// 设备名
        /// </summary>
        [XmlElement("sn")]
        public string SN { get; set; }

        /// <summary>
        /// TEI-ESN码
        /// </summary>
        [XmlElement("teiesn")]
        public string TeiEsn { get; set; }

        /// <summary>
        /// 别名
        /// </summary>
        [XmlElement("alias")]
        public string Alias { get; set; }

        /// <summary>
        /// 个性化参数
        /// </summary>
        [XmlArrayItem("diffparam", Type = typeof(DiffParam))]
        [XmlArray("diffparams")]
        public List<DiffParam> DiffParams { get; set; }
    }
}
