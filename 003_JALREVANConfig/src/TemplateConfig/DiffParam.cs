/*
 * Describes one personalised parameter of a terminal (id, English and Chinese names, value) as
 * stored in XML. The XmlRoot and XmlElement names fix lowercase tags such as
 * <diffparam><paramid>…</paramid></diffparam>, so renaming a property does not change the file
 * format.
 */
using System.Xml.Serialization;

namespace JALREVAN.Config.TemplateConfig
{
    [XmlRoot("diffparam", IsNullable = false)]
    public class DiffParam
    {
        /// <summary>
        /// 参数ID
        /// </summary>
        [XmlElement("paramid")]
        public string ParamId { get; set; }

        /// <summary>
        /// 个性化参数的英文名称
        /// </summary>
        [XmlElement("enname")]
        public string ParamNameEN { get; set; }

        /// <summary>
        /// 个性化参数的中文名称
        /// </summary>
        [XmlElement("cnname")]
        public string ParamNameCN { get; set; }

        /// <summary>
        /// 个性化参数的值
        /// </summary>
        [XmlElement("value")]
        public string ParamValue { get; set; }
    }
}
