/*
 * Loads a ParamConfig from an XML file through the ISerializerOperation interface. An empty path
 * throws ArgumentNullException and a missing file gives null. For a malformed file,
 * XmlSerializer's exception reaches the caller.
 */
using System;
using JALREVAN.Config.SerializerOperation;

namespace JALREVAN.Config.TemplateConfig
{
    public class ParamConfigManager
    {
        /// <summary>
        /// 根据配置文件名返回参数配置对象
        /// </summary>
        /// <param name="configPath"></param>
        /// <returns></returns>
        public static ParamConfig GetParamConfig(string configPath)
        {
            if (string.IsNullOrEmpty(configPath))
            {
                throw new ArgumentNullException("ConfigPath is null or empty!");
            }

            ISerializerOperation<ParamConfig> xmlOp = new XmlOperation<ParamConfig>();
            return xmlOp.LoadDocumentToObject(configPath);
        }
    }
}
