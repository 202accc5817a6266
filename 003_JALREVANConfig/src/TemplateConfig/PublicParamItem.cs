using System.Xml.Serialization;

namespace JALREVAN.Config.TemplateConfig
{
    /// <summary>
    /// Holds one entry of PublicTemplateConfig.Params. It is saved as encoded JSON.
    /// </summary>
    public class PublicParamItem
    {
        /// <summary>
        /// 参数的ID
        /// </summary>
        public string ParamId { get; set; }

        /// <summary>
        /// 参数的名称
        /// </summary>
        public string ParamName { get; set; }

        /// <summary>
        /// 参数的值
        /// </summary>
        public string ParamValue { get; set; }
    }
}
