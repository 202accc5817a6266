using System.Collections.Generic;
using System.Xml.Serialization;
using JALREVAN.Config.SerializerOperation;

namespace JALREVAN.Config.TemplateConfig
{
    /// <summary>
    /// Saved through DiffTemplateConfigManager as encoded JSON rather than XML. Renaming a property
    /// breaks reading of files already saved.
    /// </summary>
    public class DiffTemplateConfig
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
        /// 设备编号
        /// </summary>
        public string SN { get; set; }

        /// <summary>
        /// 参数类表
        /// </summary>
        public List<DiffParamItem> ParamItems { get; set; }
    }
}
