using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.TemplateResolution;
using ParserFactories;
using System;
using System.IO;

namespace TemplateHost
{
    /// <summary>
    /// Templates parser.
    /// </summary>
    class TemplateFacade
    {
        /// <summary>
        /// template parser
        /// </summary>
        private ITemplateResolver _template;

        /// <summary>
        /// _templatePath
        /// </summary>
        private string _templatePath;

        /// <summary>
        /// Load template
        /// </summary>
        /// <param name="templatePath"></param>
        internal TemplateFacade(string templatePath)
        {
            // The path is reset first, so an instance built from a path without an extension has
            // no parser and an empty path.
            _templatePath = string.Empty;

            if (string.IsNullOrEmpty(templatePath))
                throw new ArgumentNullException("templatePath");

            var fileExtension = Path.GetExtension(templatePath);

            // A path with no extension leaves _template null, so every later call fails in
            // CheckTemplatePath, not here.
            if (!string.IsNullOrEmpty(fileExtension))
            {
                // An unknown extension makes the factory throw NotSupportedException, so
                // construction fails.
                _template = ParserFactory.CreateParser(fileExtension);
                _templatePath = templatePath;
            }
        }

        /// <summary>
        /// Read template
        /// </summary>
        /// <param name="apnPath"></param>
        /// <returns></returns>
        internal DataTemplateBase Parse(string apnPath)
        {
            CheckTemplatePath();

            // The apnPath value is passed to the parser unchanged.
            return _template.GetDataTemplate(_templatePath, apnPath);
        }

        /// <summary>
        /// Read template
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        internal DataTemplateBase Parse(Template template)
        {
            CheckTemplatePath();

            return _template.GetDataTemplate(template);
        }


        /// <summary>
        /// Save template
        /// </summary>
        /// <param name="template"></param>
        /// <param name="fileName"></param>
        /// <param name="apnPath"></param>
        /// <returns></returns>
        internal string Save(DataTemplateBase template,string fileName, string apnPath)
        {
            CheckTemplatePath();

            return _template.FormatTemplateField(template, fileName, _templatePath, apnPath);
        }

        /// <summary>
        /// check template path.
        /// </summary>
        private void CheckTemplatePath()
        {
            // Each public method calls this first, so a facade built without a parser fails with
            // InvalidOperationException instead of a NullReferenceException.
            if (_template == null)
                throw new InvalidOperationException("_template parser is not null");
        }
    }
}
