using System.Xml.Serialization;

namespace JALREVAN.Config.TemplateConfig
{
    /// <summary>
    /// Holds a parameter entry of DiffTemplateConfig. It is saved as encoded JSON, so the property
    /// names act as the keys.
    /// </summary>
    public class DiffParamItem
    {
        /// <summary>
        /// 参数的ID
        /// </summary>
        public string ParamId { get; set; }

        /// <summary>
        /// 参数的中文名称
        /// </summary>
        public string ParamNameCN { get; set; }

        /// <summary>
        /// 参数的英文名称
        /// </summary>
        public string ParamName { get; set; }

        /// <summary>
        /// 参数的值
        /// </summary>
        public string ParamValue { get; set; }
    }
}
