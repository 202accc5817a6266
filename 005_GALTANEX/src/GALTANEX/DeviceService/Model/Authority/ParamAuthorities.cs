/*
 * Describes the root of an XML parameter-authority configuration for XmlSerializer, holding a
 * terminal model number, a configuration version and a list of per-parameter authority entries,
 * each mapped to an element name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALTANEX.DeviceService.Model.Authority
{
    [Serializable]
    [XmlRoot("paramAuthorityConfig")]
    public class ParamAuthorities
    {
        #region 构造方法
        /// <summary>
        /// Starts with an empty list so that a new instance exposes a non-null collection before
        /// any items are added.
        /// </summary>
        public ParamAuthorities()
        {
            this.ParamAuthorityCollection = new List<ParamAuthority>();
        }
        #endregion
        #region 配置文件参数字段
        private string _ModelNumber;
        /// <summary>
        /// 终端型号
        /// </summary>
        [XmlElement("modelNumber")]
        public string ModelNumber { get { return _ModelNumber; } set { _ModelNumber = value; } }

        private string _ConfigurationVersion;
        /// <summary>
        /// 配置版本号
        /// </summary>
        [XmlElement("configVersion")]
        public string ConfigurationVersion { get { return _ConfigurationVersion; } set { _ConfigurationVersion = value; } }

        /// <summary>
        /// Serialized as one authorityCollection element that wraps one authorityItem element per
        /// entry.
        /// </summary>
        private List<ParamAuthority> _ParamAuthorityCollection;
        /// <summary>
        /// 参数权限集合
        /// </summary>
        [XmlArray("authorityCollection")]
        [XmlArrayItem("authorityItem")]
        public List<ParamAuthority> ParamAuthorityCollection { get { return _ParamAuthorityCollection; } set { _ParamAuthorityCollection = value; } }
        #endregion
    }
}
