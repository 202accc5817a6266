/*
 * Model saved and loaded as encoded Json by PublicTemplateConfigManager. Json keys are the
 * property names, so renaming a property changes the stored format.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JALREVAN.Config.TemplateConfig
{
    public class PublicTemplateConfig
    {
        /// <summary>
        /// 产品型号
        /// </summary>
        public string ModelNum { get; set; }

        /// <summary>
        /// 当前产品版本
        /// </summary>
        public string ConfigVersion { get; set; }

        /// <summary>
        /// 参数类表
        /// </summary>
        public List<PublicParamItem> Params { get; set; }
    }
}
