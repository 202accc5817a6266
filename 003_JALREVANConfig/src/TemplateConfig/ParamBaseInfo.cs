using System.Xml.Serialization;

namespace JALREVAN.Config.TemplateConfig
{
    /// <summary>
    /// The XmlRoot only applies when this type is the document root; inside ParamConfig the
    /// ArrayItem name is what counts.
    /// </summary>
    [XmlRoot("ParamItem", IsNullable = false)]
    public class ParamBaseInfo
    {
        /// <summary>
        /// 参数ID
        /// </summary>
        public string ParamId { get; set; }

        /// <summary>
        /// 参数名称中文
        /// </summary>
        public string ParamNameCN { get; set; }

        /// <summary>
        /// 参数名称英文
        /// </summary>
        public string ParamNameEN { get; set; }
    }
}
