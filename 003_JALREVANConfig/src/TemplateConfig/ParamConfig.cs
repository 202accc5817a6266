/*
 * Model loaded from XML by ParamConfigManager: a model number, a version and a list of parameter
 * names. Each list entry is a <ParamItem> element inside a <ParamItems> wrapper. With no XmlRoot,
 * the root element is the class name ParamConfig.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JALREVAN.Config.TemplateConfig
{
    public class ParamConfig
    {
        /// <summary>
        /// 对应产品的型号
        /// </summary>
        public string ModelNum { get; set; }

        /// <summary>
        /// 当前配置文件的版本
        /// </summary>
        public string ConfigVersion { get; set; }

        /// <summary>
        /// 产品的参数列表
        /// </summary>
        [XmlArrayItem("ParamItem", typeof(ParamBaseInfo))]
        public List<ParamBaseInfo> ParamItems { get; set; }
    }
}
