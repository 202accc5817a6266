/*
 * Static entry points that check arguments and pick the storage format for three diff-template
 * models. DiffTemplateConfig goes through JsonOperation's encoded binary file, while
 * DiffTempalteReadMeConfig and DiffParamSettingConfig go through XmlOperation as plain XML. Each
 * call creates a new serializer object, so no state is kept between calls. Save methods reject an
 * empty path or a null template with ArgumentNullException before touching disk. Readers reject an
 * empty path and return null when the file is missing.
 */
using System;

namespace JALREVAN.Config.TemplateConfig
{
    /// <summary>
    /// The three SaveConfig overloads are chosen by the static type of the template argument, so a
    /// call with an uncast null template does not compile, being ambiguous.
    /// </summary>
    public class DiffTemplateConfigManager
    {
        /// <summary>
        /// 保存个性化模版到文件
        /// </summary>
        /// <param name="template"></param>
        /// <param name="configPath"></param>
        public static void SaveConfig(DiffTemplateConfig template, string configPath)
        {
            if (string.IsNullOrEmpty(configPath))
            {
                throw new ArgumentNullException("ConfigPath is null or empty!");
            }

            if (template == null)
            {
                throw new ArgumentNullException("DiffTemplateConfig is null!");
            }

            SerializerOperation.JsonOperation<DiffTemplateConfig> jsonOp = new SerializerOperation.JsonOperation<DiffTemplateConfig>();
            // Writing and reading must both use the binary pair, InitToBinaryDocument and
            // LoadBinaryDocumentToObject, so that Encrypt.Encode and Encrypt.Decode are applied in
            // matching order.
            jsonOp.InitToBinaryDocument(configPath, template);
        }

        /// <summary>
        /// 读取个性化模版配置
        /// </summary>
        /// <param name="configPath"></param>
        /// <returns></returns>
        public static DiffTemplateConfig GetDiffTemplate(string configPath)
        {
            if (string.IsNullOrEmpty(configPath))
            {
                throw new ArgumentNullException("ConfigPath is null or empty!");
            }

            SerializerOperation.JsonOperation<DiffTemplateConfig> jsonOp = new SerializerOperation.JsonOperation<DiffTemplateConfig>();
            // Returns null when the file is missing or decodes to blank text.
            return jsonOp.LoadBinaryDocumentToObject(configPath);
        }


        /// <summary>
        /// 保存公版readme.xml配置
        /// </summary>
        /// <param name="template"></param>
        /// <param name="configPath"></param>
        public static void SaveConfig(DiffTempalteReadMeConfig template, string configPath)
        {
            if (string.IsNullOrEmpty(configPath))
            {
                throw new ArgumentNullException("ConfigPath is null or empty!");
            }

            if (template == null)
            {
                throw new ArgumentNullException("PublicTemplateReadMeConfig is null!");
            }

            SerializerOperation.ISerializerOperation<DiffTempalteReadMeConfig> xmlOp = new SerializerOperation.XmlOperation<DiffTempalteReadMeConfig>();
            // InitToDocument is declared on ISerializerOperation, so the interface type is enough
            // here. The binary Json methods are not on the interface, so those paths need the
            // concrete JsonOperation type.
            xmlOp.InitToDocument(configPath, template);
        }

        /// <summary>
        /// 读取个性化模版的readme.xml配置
        /// </summary>
        /// <param name="configPath"></param>
        /// <returns></returns>
        public static DiffTempalteReadMeConfig GetDiffReadMeConfig(string configPath)
        {
            if (string.IsNullOrEmpty(configPath))
            {
                throw new ArgumentNullException("ConfigPath is null or empty!");
            }

            SerializerOperation.ISerializerOperation<DiffTempalteReadMeConfig> xmlOp = new SerializerOperation.XmlOperation<DiffTempalteReadMeConfig>();
            // A file that exists but lacks the <difftemplate> root, or is not valid XML, makes
            // XmlSerializer throw instead of returning null.
            return xmlOp.LoadDocumentToObject(configPath);
        }


        /// <summary>
        /// 保存个性化参数readme.xml配置
        /// </summary>
        /// <param name="template"></param>
        /// <param name="configPath"></param>
        public static void SaveConfig(DiffParamSettingConfig template, string configPath)
        {
            if (string.IsNullOrEmpty(configPath))
            {
                throw new ArgumentNullException("ConfigPath is null or empty!");
            }

            if (template == null)
            {
                throw new ArgumentNullException("DiffParamSettingConfig is null!");
            }

            SerializerOperation.ISerializerOperation<DiffParamSettingConfig> xmlOp = new SerializerOperation.XmlOperation<DiffParamSettingConfig>();
            // The XML root is always <diffparamssetting>, taken from the class attribute, whatever
            // file name is given.
            xmlOp.InitToDocument(configPath, template);
        }

        /// <summary>
        /// 读取个性化参数的readme.xml配置
        /// </summary>
        /// <param name="configPath"></param>
        public static DiffParamSettingConfig GetDiffParamSettingConfig(string configPath)
        {
            if (string.IsNullOrEmpty(configPath))
            {
                throw new ArgumentNullException("ConfigPath is null or empty!");
            }

            SerializerOperation.ISerializerOperation<DiffParamSettingConfig> xmlOp = new SerializerOperation.XmlOperation<DiffParamSettingConfig>();
            // Returns null when the file is missing.
            return xmlOp.LoadDocumentToObject(configPath);
        }
    }
}
