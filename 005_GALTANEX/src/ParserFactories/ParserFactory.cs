/*
 * Maps a template file extension to the parser object that reads and writes that format. Each call
 * returns a new parser instance.
 */
using GALTANEX.DeviceService.TemplateResolution;
using XtplTemplateParsers;
using TcfTemplateParsers;
using TemplateParsers;
using TemplateParsing;
using System;

namespace ParserFactories
{
    class ParserFactory
    {
        /// <summary>
        /// Get template parser.
        /// </summary>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        internal static ITemplateResolver CreateParser(string fileExtension)
        {
            if (string.IsNullOrEmpty(fileExtension))
                throw new ArgumentNullException("fileExtension");

            // Matching is exact and case-sensitive, and expects the leading dot that
            // Path.GetExtension keeps. For example, ".tpl" matches, while ".TPL" or "tpl" falls
            // through to the NotSupportedException below.
            switch (fileExtension)
            {
                case ".tpl":
                    return new TplTemplateParser();
                case ".tcf":
                    return new TcfTemplateParser();
                case ".dtpl":
                    return new DifferentTemplateParser();
                case ".xtpl":
                    return new XtplTemplateParser();
            }

            throw new NotSupportedException(string.Format("No file extension:{0} TemplateParser.", fileExtension));
        }
    }
}
