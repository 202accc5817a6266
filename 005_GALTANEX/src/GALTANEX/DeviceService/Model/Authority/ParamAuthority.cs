/*
 * Holds one parameter's access entry, read from and written to XML attributes on an authorityItem
 * element: its ID, read and write codes, user type and parameter type.
 */
using System;
using System.Xml.Serialization;

namespace GALTANEX.DeviceService.Model.Authority
{
    [Serializable]
    [XmlRoot("authorityItem")]
    public class ParamAuthority
    {
        #region 配置文件参数字段
        private int _ParamId;
        /// <summary>
        /// 参数ID
        /// </summary>
        [XmlAttribute("paramId")]
        public int ParamId { get { return _ParamId; } set { _ParamId = value; } }

        /// <summary>
        /// The string codes stay null when their attribute is absent, while the int fields fall
        /// back to 0.
        /// </summary>
        private string _ReadCode;
        /// <summary>
        /// 读权限码
        /// </summary>
        [XmlAttribute("readCode")]
        public string ReadCode { get { return _ReadCode; } set { _ReadCode = value; } }

        private string _WriteCode;
        /// <summary>
        /// 写权限码
        /// </summary>
        [XmlAttribute("writeCode")]
        public string WriteCode { get { return _WriteCode; } set { _WriteCode = value; } }

        /// <summary>
        /// XmlSerializer writes the enum by member name, and an attribute value that matches no
        /// member fails deserialization.
        /// </summary>
        private UserType _UserType;
        /// <summary>
        /// 用户类型
        /// </summary>
        [XmlAttribute("userType")]
        public UserType UserType { get { return _UserType; } set { _UserType = value; } }

        private int _ParamType;
        /// <summary>
        /// 参数类型
        /// </summary>
        [XmlAttribute("paramType")]
        public int ParamType { get { return _ParamType; } set { _ParamType = value; } }
        #endregion

        #region 构造方法
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances.
        /// </summary>
        public ParamAuthority()
        { }
        #endregion
    }
}
