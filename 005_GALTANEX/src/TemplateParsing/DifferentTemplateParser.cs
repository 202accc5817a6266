/*
 * Reads and writes dtpl templates: zip archives whose top-level "AP" file carries the DB
 * parameters of a DifferentTemplate. Both directions work in a fresh GUID-named folder under
 * DifferentTemplate.FolderPath and delete it afterwards. Loading extracts the archive there and
 * parses AP through APXmlData.GetDBParams. Saving writes AP there through APXmlData.SaveApXmlData
 * and passes it to ZipHelper.CreateZip with the template path as target.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using App.ZipArchive;
using AppLogger;
using GALTANEX.DeviceService.Exceptions;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.TemplateResolution;
using FileSystemHelpers;
using IO = System.IO;

namespace TemplateParsing
{
    internal class DifferentTemplateParser : ITemplateResolver
    {
        private static readonly string apFileName = "AP";

        public virtual DataTemplateBase GetDataTemplate(string templatePath, string appVersion="")
        {
           
            if (string.IsNullOrEmpty(templatePath))
            {
                throw new ArgumentNullException("templatePath");
            }

            // The extension check runs before the existence check, so a missing file with the
            // wrong extension reports the extension. The comparison is case-sensitive string
            // equality.
            if (!IsDtplTemplate(templatePath))
            {
                throw new JALREVANConfigException(string.Format("{0} is not dtpl template.",templatePath));
            }

            if (!IO.File.Exists(templatePath))
            {
                throw new JALREVANConfigException(string.Format("{0} is not exist.",templatePath));
            }

            var tempFolderPath = Path.Combine(DifferentTemplate.FolderPath, Guid.NewGuid().ToString());
            FileHelper.EnsureDirectory(tempFolderPath);
            try
            {
                using (ZipFile zip = new ZipFile(templatePath))
                {
                    // Files already present in the temp folder are overwritten without prompting.
                    zip.ExtractAll(tempFolderPath, ExtractExistingFileAction.OverwriteSilently);
                }
            }
            catch (Exception ex)
            {
                // The finally below covers only the second try, so a failed unzip removes its
                // partly filled folder here. The original error message is carried into the config
                // exception.
                LogHelper.LogError(string.Format("[ParseTemplate] Unzip {1} failed, Delete temp folder:{0}", tempFolderPath, templatePath));
                FileHelper.DeleteFolder(tempFolderPath, true);
                throw new JALREVANConfigException(string.Format("UnZipFile {1} failed:{0}", ex.Message, templatePath));
            }

            try
            {
                // Only files directly in the folder are listed, so an AP file inside a subfolder
                // of the archive is not found.
                var paths = IO.Directory.GetFiles(tempFolderPath).ToList();
                if (paths == null || paths.Count==0)
                {
                    throw new JALREVANConfigException(string.Format("DTPL template:{0} is empty",templatePath));
                }

                // File names are upper-cased before comparing, so "ap" also matches, but a name
                // with an extension such as "AP.xml" does not.
                var apPath = paths.FirstOrDefault(x=> IO.Path.GetFileName(x).ToUpper().Equals(apFileName));
                if (string.IsNullOrEmpty(apPath))
                {
                    throw new JALREVANConfigException(string.Format("Template:{0} not exist ap file:{1}",templatePath,apFileName));
                }

                DifferentTemplate diffTeam = new DifferentTemplate()
                {
                    DBParams = GALTANEX.DeviceService.Configs.APXmlData.GetDBParams(apPath)
                };
           
                // The finally runs after this value is built, so the extracted files are already
                // deleted when the caller receives the template.
                return diffTeam;
           }
           finally
            {
                FileHelper.DeleteFolder(tempFolderPath, true);
            }
        }

        /// <summary>
        /// Loading from a template model is not supported.
        /// </summary>
        public virtual DataTemplateBase GetDataTemplate(Template template)
        {
            throw new NotSupportedException();
        }

        public virtual string FormatTemplateField(DataTemplateBase template, string versionCode, string templatePath, string deviceModelName)
        {
            if (template==null)
            {
                throw new ArgumentNullException("template");
            }

            if (string.IsNullOrEmpty(templatePath))
            {
                throw new ArgumentNullException("templatePath");
            }

            if (!IsDtplTemplate(templatePath))
            {
                throw new JALREVANConfigException(string.Format("{0} is not dtpl template.", templatePath));
            }
            var diffTemplate = template as DifferentTemplate;
            if (diffTemplate == null)
            {
                // A template of another type is not saved and yields an empty string instead of
                // the path.
                return string.Empty;
            }
           
            // The AP file is written into its own GUID-named folder under FolderPath, so
            // concurrent saves do not write the same file.
            var tempFolderPath = Path.Combine(DifferentTemplate.FolderPath, Guid.NewGuid().ToString());
            FileHelper.EnsureDirectory(tempFolderPath);
            try
            {
                var apPath = Path.Combine(tempFolderPath, apFileName);
                GALTANEX.DeviceService.Configs.APXmlData.SaveApXmlData(diffTemplate.DBParams, apPath);
            
                // templatePath is the zip target, and the freshly written AP file is the only
                // entry passed.
                ZipHelper.CreateZip(templatePath, new string[] { apPath });
            }
            finally
            {
                FileHelper.DeleteFolder(tempFolderPath, true);
            }
  
            // Returns the same path it was given, now holding the new archive.
            return templatePath;
        }

        private bool IsDtplTemplate(string templatePath)
        {
            return Path.GetExtension(templatePath).Equals(DifferentTemplate.DTPLFileExtension);
        }
       

    }
}
