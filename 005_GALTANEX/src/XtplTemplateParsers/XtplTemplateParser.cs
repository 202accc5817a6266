using GALTANEX.DeviceService.Exceptions;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.TemplateResolution;
using System;
using System.IO;

namespace XtplTemplateParsers
{
    /// <summary>
    /// Parse xtpl template.
    /// </summary>
    internal class XtplTemplateParser : ITemplateResolver
    {
        /// <summary>
        /// Load xtpl template; null when the file holds no parameters.
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="apnPath">Not used: an xtpl template carries no APN file.</param>
        /// <returns></returns>
        public DataTemplateBase GetDataTemplate(string templatePath, string apnPath = "")
        {
            if (string.IsNullOrEmpty(templatePath))
                throw new ArgumentNullException("templatePath");

            if (!IsXtplTemplate(templatePath))
                throw new JALREVANConfigException(string.Format("{0} is not xtpl template.", templatePath));

            if (!File.Exists(templatePath))
                throw new JALREVANConfigException(string.Format("{0} is not exist.", templatePath));

            var template = new XTPLTemplate();
            return template.LoadFromFile(templatePath) ? template : null;
        }

        /// <summary>
        /// Build an xtpl template from a parameter template; null when no parameter has a write code.
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public DataTemplateBase GetDataTemplate(Template template)
        {
            if (template == null)
                throw new ArgumentNullException("template");

            var xtplTemplate = new XTPLTemplate();
            return xtplTemplate.BuildFromTemplate(template) ? xtplTemplate : null;
        }

        /// <summary>
        /// Save xtpl template.
        /// </summary>
        /// <param name="template"></param>
        /// <param name="fileName">Not used: the file is named by templatePath.</param>
        /// <param name="templatePath"></param>
        /// <param name="apnPath">Not used.</param>
        /// <returns>templatePath, or an empty string when nothing was saved.</returns>
        public string FormatTemplateField(DataTemplateBase template, string fileName, string templatePath, string apnPath = "")
        {
            if (template == null)
                throw new ArgumentNullException("template");

            if (string.IsNullOrEmpty(templatePath))
                throw new ArgumentNullException("templatePath");

            var xtplTemplate = template as XTPLTemplate;
            if (xtplTemplate == null)
                return string.Empty;

            return xtplTemplate.SaveToFile(templatePath) ? templatePath : string.Empty;
        }

        /// <summary>
        /// Check whether the path is an xtpl template.
        /// </summary>
        /// <param name="templatePath"></param>
        /// <returns></returns>
        private bool IsXtplTemplate(string templatePath)
        {
            return Path.GetExtension(templatePath).ToLower().Equals(XTPLTemplate.FileExtension);
        }
    }
}
