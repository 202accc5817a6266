/*
 * XML shape of the command code table. A codeConfig root holds a codes element, and each
 * commandCode child inside it supplies the code, paramId and codeType attributes.
 * CommandCodeRegistry searches this list either by ParamId plus CodeType or by the value of Code.
 */
using GALTANEX.DeviceService.Model;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALTANEX.DeviceService.Configs
{
    /// <summary>
    /// 单个指令编码,如03 88 02 特定协议编码
    /// codeValue=0a,就表示该参数指令码为 0A 指令
    /// </summary>
    [XmlRoot("codeItem")]
    [Serializable]
    public class CommandCode
    {
        #region XmlConfig

        /// <summary>
        /// The attribute text is kept exactly as written; no conversion happens in this class.
        /// </summary>
        private string _code;
        /// <summary>
        /// code代表下发到设备的十六进制数据，转换的二进制字节流，可以直接下发到设备
        /// </summary>
        [XmlAttribute("code")]
        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }

        private int _paramId;
        /// <summary>
        /// 系统参数Id
        /// </summary>
        [XmlAttribute("paramId")]
        public int ParamId
        {
            get
            {
                return _paramId;
            }
            set
            {
                _paramId = value;
            }
        }

        /// <summary>
        /// XmlSerializer reads and writes this attribute by OperationType member name. Text that
        /// names no member makes deserialization fail.
        /// </summary>
        private OperationType _codeType;
        /// <summary>
        /// code的类型，读或者写
        /// </summary>
        [XmlAttribute("codeType")]
        public OperationType CodeType
        {
            get
            {
                return _codeType;
            }
            set
            {
                _codeType = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// 指令码配置
    /// </summary>
    [XmlRoot("codeConfig")]
    public class CommandCodes
    {
        /// <summary>
        /// Left null at construction and filled by XmlSerializer from the codes element. The
        /// registry treats null or empty as not yet loaded.
        /// </summary>
        private List<CommandCode> _codes;
        /// <summary>
        /// 编码列表
        /// </summary>
        [XmlArray("codes")]
        [XmlArrayItem("commandCode")]
        public List<CommandCode> Codes
        {
            get
            {
                return _codes;
            }
            set
            {
                _codes = value;
            }
        }
    }
}
