/*
 * Static save and load helpers for the public template, in two formats. PublicTemplateReadMeConfig
 * is stored as plain XML through XmlOperation. PublicTemplateConfig is stored as Json that is
 * passed through Encrypt.Encode and written as bytes by JsonOperation's binary methods. All four
 * methods reject a null or empty path with ArgumentNullException, and both savers also reject a
 * null template before any file is touched. The loaders return null when the file does not exist.
 */
using System;
using JALREVAN.Config.SerializerOperation;

namespace JALREVAN.Config.TemplateConfig
{
    public class PublicTemplateConfigManager
    {
        /// <summary>
        /// 保存readme.xml配置
        /// </summary>
        /// <param name="template"></param>
        /// <param name="configPath"></param>
        public static void SaveReadMeConfig(PublicTemplateReadMeConfig template, string configPath)
        {
            if (string.IsNullOrEmpty(configPath))
            {
                throw new ArgumentNullException("ConfigPath is null or empty!");
            }

            if (template == null)
            {
                throw new ArgumentNullException("PublicTemplate is null!");
            }

            ISerializerOperation<PublicTemplateReadMeConfig> xmlOp = new XmlOperation<PublicTemplateReadMeConfig>();
            // Creates the parent folder if needed and overwrites any existing file at configPath.
            xmlOp.InitToDocument(configPath, template);
        }

        /// <summary>
        /// 读取配置
        /// </summary>
        /// <param name="configPath"></param>
        /// <returns></returns>
        public static PublicTemplateReadMeConfig GetReadMeConfig(string configPath)
        {
            if (string.IsNullOrEmpty(configPath))
            {
                throw new ArgumentNullException("ConfigPath is null or empty!");
            }

            ISerializerOperation<PublicTemplateReadMeConfig> xmlOp = new XmlOperation<PublicTemplateReadMeConfig>();
            return xmlOp.LoadDocumentToObject(configPath);
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="template"></param>
        /// <param name="configPath"></param>
        public static void SaveTempalteConfig(PublicTemplateConfig template, string configPath)
        {
            if (string.IsNullOrEmpty(configPath))
            {
                throw new ArgumentNullException("ConfigPath is null or empty!");
            }

            if (template == null)
            {
                throw new ArgumentNullException("PublicTemplateConfig is null!");
            }

            JsonOperation<PublicTemplateConfig> jsonOp = new JsonOperation<PublicTemplateConfig>();
            // Must be read back with GetTemplateConfig; the plain Json loader does not apply
            // Encrypt.Decode.
            jsonOp.InitToBinaryDocument(configPath, template);
        }

        /// <summary>
        /// 读取配置
        /// </summary>
        /// <param name="configPath"></param>
        /// <returns></returns>
        public static PublicTemplateConfig GetTemplateConfig(string configPath)
        {
            if (string.IsNullOrEmpty(configPath))
            {
                throw new ArgumentNullException("ConfigPath is null or empty!");
            }

            JsonOperation<PublicTemplateConfig> jsonOp = new JsonOperation<PublicTemplateConfig>();
            // Returns null for a missing file or for blank decoded text.
            return jsonOp.LoadBinaryDocumentToObject(configPath);
        }
    }
}
