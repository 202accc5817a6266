/*
 * Reads and writes .tcf packages, which are zip archives wrapping one .tpl template and a readme
 * XML, by reusing the tpl parser this class inherits from. Loading extracts the package into a
 * Guid-named folder under CommonTemplate.FolderPath, deserializes the readme, hands the inner .tpl
 * to the base loader and attaches the readme to the result. A finally block then removes the
 * folder. Saving first lets the base class write a .tpl under FolderPath, then writes the readme,
 * zips both files to the target path and deletes the staging folder.
 */
using AppLogger;
using App.ZipArchive;
using GALTANEX.DeviceService.Configs;
using GALTANEX.DeviceService.Extensions.SerializerOperation;
using GALTANEX.DeviceService.Model;
using FileSystemHelpers;
using Ionic.Zip;
using System;
using System.Linq;
using System.IO;
using GALTANEX.DeviceService.Exceptions;
using TemplateParsers;

namespace TcfTemplateParsers
{
    /// <summary>
    /// Parse tcf template.
    /// </summary>
    internal class TcfTemplateParser : TplTemplateParser
    {
        /// <summary>
        /// read me file name
        /// </summary>
        private static readonly string ReadMeFileName = "readme.xml";

        /// <summary>
        /// Load tcf template
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="apnPath"></param>
        /// <returns></returns>
        public override DataTemplateBase GetDataTemplate(string templatePath, string apnPath = "")
        {
            if (string.IsNullOrEmpty(templatePath))
                throw new ArgumentNullException("templatePath");

            // The extension test runs before the existence test, so a missing file with a wrong
            // extension reports the extension error.
            if (!IsTcfTemplate(templatePath))
                throw new JALREVANConfigException(string.Format("{0} is not tcf template.", templatePath));

            if (!File.Exists(templatePath))
                throw new JALREVANConfigException(string.Format("{0} is not exist.", templatePath));

            // Each load gets its own Guid-named folder, so parallel loads of the same package
            // never extract into the same place.
            var tempFolderPath = Path.Combine(CommonTemplate.FolderPath, Guid.NewGuid().ToString());
            FileHelper.EnsureDirectory(tempFolderPath);

            try
            {
                ExtractZip(templatePath, tempFolderPath);
            }
            catch (Exception ex)
            {
                // If extraction fails, including when ExtractZip rejects an entry that points
                // outside the folder, the partly filled folder is removed here, because the
                // finally block below only covers the later steps.
                LogHelper.LogError(string.Format("[ParseTemplate] Unzip {1} failed, Delete temp folder:{0}", tempFolderPath, templatePath));
                FileHelper.DeleteFolder(tempFolderPath, true);
                throw new JALREVANConfigException(string.Format("UnZipFile {1} failed:{0}",ex.Message,templatePath));
            }

            try
            {
                //ParamStore list.
                var fileList = Directory.GetFiles(tempFolderPath).ToList();// load complete filePath.

                // Only top-level files are listed, so anything the package keeps in subfolders is
                // ignored. ToList never returns null, so the Count test is the one that fires for
                // an empty package.
                if (fileList == null || fileList.Count == 0)
                    throw new JALREVANConfigException(string.Format("TCF template:{0} is empty", templatePath));

                //Get readMe file path.
                var readMeFilePath = fileList.FirstOrDefault(c => c.ToLower().Contains("readme"));

                // The readme is chosen by a case-insensitive substring match on the full path, and
                // the first listed match wins. ReadMeFileName is only used in this error text.
                if (string.IsNullOrEmpty(readMeFilePath))
                    throw new JALREVANConfigException(string.Format("Template:{0} not exist readme file:{1}", templatePath, ReadMeFileName));

                var serializer = new XmlOperation<TCFReadMe>();
                var readMe = serializer.LoadDocumentToObject(readMeFilePath);

                //Get tpl file path.
                var tplFilePath = fileList.FirstOrDefault(c => Path.GetExtension(c).ToLower().Equals(CommonTemplate.TPLFileExtension));

                // The inner tpl is chosen by its lowered extension. If several are present, the
                // first one listed is used.
                if (string.IsNullOrEmpty(tplFilePath))
                    throw new JALREVANConfigException(string.Format("Template:{0} not exist tpl file", templatePath));

                // The base loader extracts this inner tpl again, into a separate Guid folder of
                // its own. Because an empty apnPath is passed, it skips copying any apn config, so
                // this method's apnPath argument has no effect.
                var jalrevanTemplate = base.GetDataTemplate(tplFilePath, "") as CommonTemplate;
                if (jalrevanTemplate == null)
                    return null;

                // The readme is attached after the base parse, because the base builds a fresh
                // CommonTemplate that carries no readme.
                jalrevanTemplate.TCFReadMe = readMe;
                return jalrevanTemplate;
            }
            finally
            {
                // This runs only after the base loader has finished reading the inner tpl, and it
                // also runs when any check above throws.
                FileHelper.DeleteFolder(tempFolderPath, true);
            }
        }

        /// <summary>
        /// Save as tcf template.
        /// </summary>
        /// <param name="template"></param>
        /// <param name="fileName"></param>
        /// <param name="templatePath"></param>
        /// <param name="apnPath"></param>
        /// <returns></returns>
        public override string FormatTemplateField(DataTemplateBase template, string fileName, string templatePath, string apnPath)
        {
            if (template == null)
                throw new ArgumentNullException("template");

            if (string.IsNullOrEmpty(templatePath))
                throw new ArgumentNullException("templatePath");

            if (!IsTcfTemplate(templatePath))
                throw new JALREVANConfigException(string.Format("{0} is not tcf template path", templatePath));

            var jalrevanTemplate = template as CommonTemplate;

            if (jalrevanTemplate == null)
                return string.Empty;

            //1.save jalrevan template to a temperary path
            string tplTempFileName = Guid.NewGuid().ToString();
            // The Guid string also serves as the fileName for the base save. The base assigns new
            // Guid(fileName) to the header, so a non-Guid name such as "abc" would throw there.
            string tplSavePath = Path.Combine(CommonTemplate.FolderPath, tplTempFileName + CommonTemplate.TPLFileExtension);
            // The base returns the given path on success. It returns an empty string only for a
            // template that is not a CommonTemplate, a case already excluded above.
            tplSavePath = base.FormatTemplateField(jalrevanTemplate, tplTempFileName, tplSavePath, "");
            if (string.IsNullOrEmpty(tplSavePath))
                return string.Empty;

            // The readme is written into this save's own Guid-named staging folder, so saves
            // running at the same time do not write the same file.
            var readMeFilePath = Path.Combine(CommonTemplate.FolderPath, tplTempFileName, ReadMeFileName);
            var serializer = new XmlOperation<TCFReadMe>();

            // A template loaded from a plain tpl has no readme, so one is built from its header.
            // The configuration version and model number are copied, and the temporary Guid
            // becomes the template id.
            if (jalrevanTemplate.TCFReadMe == null)
            {
                jalrevanTemplate.TCFReadMe = new TCFReadMe();
                jalrevanTemplate.TCFReadMe.ConfigurationVersion = jalrevanTemplate.TPHeader.ConfigurationVersion;
                jalrevanTemplate.TCFReadMe.ModelNumber = jalrevanTemplate.TPHeader.ModelNumber;
                jalrevanTemplate.TCFReadMe.TemplateType = TCFType.Normal;
                jalrevanTemplate.TCFReadMe.DeviceType = "JALREVAN";
                jalrevanTemplate.TCFReadMe.TemplateId = tplTempFileName;          
            }

            // The readme must be on disk before CreateZip below, which packs it from this path
            // together with the tpl written by the base save.
            serializer.InitToDocument(readMeFilePath, jalrevanTemplate.TCFReadMe);

            ZipHelper.CreateZip(templatePath, new string[] { tplSavePath, readMeFilePath });

            // This removes the Guid-named staging folder the base save created under FolderPath;
            // the tpl file outside that folder is not deleted here.
            FileHelper.DeleteFolder(Path.Combine(CommonTemplate.FolderPath, tplTempFileName), true);

            return templatePath;
        }

        /// <summary>
        /// Check whether the path is a tcf template.
        /// </summary>
        /// <param name="templatePath"></param>
        /// <returns></returns>
        private bool IsTcfTemplate(string templatePath)
        {
            // Path.GetExtension keeps the dot and Equals compares ordinally, so the test is
            // case-sensitive: "a.TCF" is rejected.
            return Path.GetExtension(templatePath).Equals(CommonTemplate.TCFFileExtension);
        }

        /// <summary>
        /// Extract a zip package into the target folder, keeping every entry inside it.
        /// </summary>
        /// <param name="zipPath"></param>
        /// <param name="targetFolder"></param>
        private static void ExtractZip(string zipPath, string targetFolder)
        {
            using (ZipFile zip = new ZipFile(zipPath))
            {
                // The appended separator makes the prefix test exact. For a target of C:\t\a the
                // base is C:\t\a\, so an entry resolving to C:\t\ab\x fails the test instead of
                // passing on the shared text.
                var basePath = Path.GetFullPath(targetFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (ZipEntry entry in zip)
                {
                    // GetFullPath collapses ".." segments. For example, entry "..\x.txt" under
                    // C:\t\a resolves to C:\t\x.txt, which lacks the prefix and throws.
                    var entryPath = Path.GetFullPath(Path.Combine(targetFolder, entry.FileName));
                    if (!entryPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                        throw new JALREVANConfigException(string.Format("Entry {0} is outside the target folder.", entry.FileName));
                }

                // Extraction starts only after every entry has passed the check, so a rejected
                // package writes nothing. OverwriteSilently replaces files that already exist
                // instead of failing.
                zip.ExtractAll(targetFolder, ExtractExistingFileAction.OverwriteSilently);
            }
        }
    }
}
