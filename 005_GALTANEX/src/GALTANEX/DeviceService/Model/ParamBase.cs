/*
 * Abstract root of the device parameter model. It holds the id, names, type and position shared by
 * every parameter, and declares read and write operations keyed by a device serial number with an
 * optional command code, two localisation hooks, and a diff operation. The XmlInclude list names
 * the concrete subclasses so that XmlSerializer can handle a ParamBase typed as any of them. Clone
 * makes its deep copy by passing the whole object graph through BinaryFormatter, so every type
 * reachable from a parameter must be marked [Serializable] or Serialize throws.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 参数基类
    /// </summary>
    [Serializable, XmlInclude(typeof(WLANParamItem)), XmlInclude(typeof(PKeyParamItem)), XmlInclude(typeof(OneDimensionalParamItem))
        , XmlInclude(typeof(ParamItem)), XmlInclude(typeof(DevicePasswordParamItem)), XmlInclude(typeof(WorkTypeParamItem)), XmlInclude(typeof(MultiTextParamItem)), XmlInclude(typeof(RowParamItem))]
    public abstract class ParamBase : ICloneable
    {
        /// <summary>
        /// 参数编号
        /// </summary>
        public int ParamId { get; set; }
        /// <summary>
        /// 参数名称
        /// </summary>
        public string ParamName { get; set; }
        /// <summary>
        /// 英文参数名称
        /// </summary>
        public string ParamNameEN { get; set; }
        /// <summary>
        /// 中文参数名称
        /// </summary>
        public string ParamNameCN { get; set; }
        /// <summary>
        /// 参数类型
        /// </summary>
        public ParamType ParamType { get; set; }

        /// <summary>
        /// 参数位置索引
        /// </summary>
        public int LocationIndex { get; set; }


        /// <summary>
        /// In ParamItem the single-argument forms look up a command code and then delegate to the
        /// opcode forms; false means the operation failed or had no command code.
        /// </summary>
        public abstract bool ReadParamData(string sn);
        public abstract bool ReadParamData(string sn, int opcode);
        public abstract bool WriteParamData(string sn);
        public abstract bool WriteParamData(string sn, int opcode);

        /// <summary>
        /// 转换
        /// <param name="languageFlag">1:表示中文 0：表示英文</param>
        /// </summary>
        public abstract void Translate(int languageFlag);

        /// <summary>
        /// 转换
        /// <param name="language">ZH-CN:表示中文 EN：表示英文</param>
        /// </summary>
        public abstract void Translate(string language);

        /// <summary>
        /// deep copy
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            MemoryStream m = new MemoryStream();
            BinaryFormatter b = new BinaryFormatter();
            b.Serialize(m, this);
            // The stream must be rewound because Serialize leaves the position at the end, and
            // Deserialize reads from the current position.
            m.Seek(0, SeekOrigin.Begin);
            object obj = b.Deserialize(m);
            m.Close();
            return obj;
        }

        /// <summary>
        /// 获取两个参数项的不同之处
        /// </summary>
        /// <param name="leftParam"></param>
        /// <returns></returns>
        public abstract ParamBase Differences(ParamBase leftParam);
    }
}
