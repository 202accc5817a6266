/*
 * Reads and writes .tpl templates, which are zip archives holding a tpHeader file, one nested zip
 * (.hps) per parameter store and, when loaded, optionally an apn subfolder. Loading extracts the
 * archive into a Guid-named folder under CommonTemplate.FolderPath and deserializes the header. It
 * turns every other top-level file into a ParamStore through ParseParamStore, optionally copies
 * the apn config out to apnPath, and deletes the folder in a finally block. Saving reverses this:
 * each store's header and data are serialized and zipped into an .hps, then the .hps files, the
 * header and an optional apn file are zipped to the target path. The tcf parser derives from this
 * class and calls both the load and save paths as its inner step.
 */
using AppLogger;
using App.ZipArchive;
using GALTANEX.DeviceService.Configs;
using GALTANEX.DeviceService.Extensions.SerializerOperation;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.TemplateResolution;
using FileSystemHelpers;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using GALTANEX.DeviceService.Exceptions;

namespace TemplateParsers
{
    /// <summary>
    /// Parse tpl template.
    /// </summary>
    class TplTemplateParser : ITemplateResolver
    {
        /// <summary>
        /// paramStore header file name
        /// </summary>
        static readonly string PSHeaderFileName = "PsHeader.data";

        /// <summary>
        /// template header file name
        /// </summary>
        static readonly string TPHeaderFileName = "tpHeader.data";

        /// <summary>
        /// load tpl template.
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="apnPath"></param>
        /// <returns></returns>
        public virtual DataTemplateBase GetDataTemplate(string templatePath, string apnPath = "")
        {
            if (string.IsNullOrEmpty(templatePath))
                throw new ArgumentNullException("templatePath");

            // IsTplTemplate compares the extension case-sensitively, so "x.TPL" is rejected here
            // before the existence test runs.
            if (!IsTplTemplate(templatePath))
                throw new JALREVANConfigException(string.Format("{0} is not tpl template.", templatePath));

            if (!File.Exists(templatePath))
                throw new JALREVANConfigException(string.Format("{0} is not exist.", templatePath));

            // A new Guid folder per call keeps parallel loads apart. Such a path normally does not
            // exist yet, so the Exists test mostly decides whether the debug line is logged.
            var tempFolderPath = Path.Combine(CommonTemplate.FolderPath, Guid.NewGuid().ToString());

            if (!Directory.Exists(tempFolderPath))
            {
                LogHelper.LogDebug(string.Format("[ParseTemplate] Create temp folder:{0}", tempFolderPath));
                FileHelper.EnsureDirectory(tempFolderPath);
            }

            try
            {
                ExtractZip(templatePath, tempFolderPath);
            }
            catch (Exception ex)
            {
                // The partly extracted folder is removed here because the finally block below only
                // guards the steps after extraction. This branch also covers ExtractZip rejecting
                // an entry that escapes the folder.
                LogHelper.LogError(string.Format("[ParseTemplate] Unzip {1} failed, Delete temp folder:{0}", tempFolderPath, templatePath));
                FileHelper.DeleteFolder(tempFolderPath, true);
                throw new JALREVANConfigException(string.Format("UnZipFile {1} failed:{0}", ex.Message, templatePath));
            }

            try
            {
                //ParamStore list.
                var fileList = Directory.GetFiles(tempFolderPath).ToList();// load complete filePath.

                // Only top-level files are listed. ToList never returns null, so the Count test is
                // the one that catches an empty archive.
                if (fileList == null || fileList.Count == 0)
                    throw new JALREVANConfigException(string.Format("TPL template:{0} is empty", templatePath));

                //Get tpHeader.data file path.
                var tpHeaderFilePath = fileList.FirstOrDefault(c => c.ToLower().Contains("tpheader"));
                // The header is found by a case-insensitive substring match on the full path, and
                // the first match is used.
                if (string.IsNullOrEmpty(tpHeaderFilePath))
                    throw new JALREVANConfigException(string.Format("Template:{0} not exist tpHeader file:{1}", templatePath, TPHeaderFileName));

                var serializer = new XmlOperation<TPHeader>();
                var jalreVanTemplate = new CommonTemplate();
                jalreVanTemplate.TPHeader = serializer.LoadDocumentToObject(tpHeaderFilePath);
                // Removing the header leaves only store packages in the list, so every remaining
                // top-level file is treated as an .hps package below, whatever its name.
                fileList.Remove(tpHeaderFilePath);

                fileList.ForEach(file =>
                {
                    // ParseParamStore unpacks into a new subfolder of tempFolderPath, created
                    // after fileList was taken, so those extracted files are never mistaken for
                    // stores. It returns null only for a file that no longer exists, and any parse
                    // error propagates and aborts the whole load.
                    var ps = ParseParamStore(file, tempFolderPath);

                    if (ps == null)
                    {
                        return;
                    }

                    jalreVanTemplate.ParamStores.Add(ps);
                });

                //check apn config file.

                var apnFolder = Path.Combine(tempFolderPath, "apn");

                // The apn copy needs an apn subfolder, a file in it whose name contains
                // "apn_config", and a non-blank apnPath. If any of these is missing, the copy is
                // skipped silently.
                if (Directory.Exists(apnFolder))
                {
                    var files = Directory.GetFiles(apnFolder);
                    var apnConfigFilePath = files.FirstOrDefault(c => c.ToLower().Contains("apn_config"));

                    if (!string.IsNullOrEmpty(apnConfigFilePath) && File.Exists(apnConfigFilePath) && !string.IsNullOrWhiteSpace(apnPath))
                    {
                        try
                        {
                            // An existing file at apnPath is deleted first, because File.Copy
                            // without the overwrite flag throws when the destination exists.
                            if (File.Exists(apnPath))
                            {
                                File.Delete(apnPath);
                            }

                            File.Copy(apnConfigFilePath, apnPath);
                            LogHelper.LogInfo(string.Format("[ParseTemplate] load apn config:{0}", apnPath));
                        }
                        catch (Exception ex)
                        {
                            // A failed apn copy is only logged, and the parsed template is still
                            // returned.
                            LogHelper.LogError(string.Format("[ParseTemplate] load apn config in template:{0}, error message:{1}", templatePath, ex.ToString()));
                        }
                    }
                }

                return jalreVanTemplate;
            }
            finally
            {
                LogHelper.LogInfo(string.Format("[ParseTemplate] Parse Template complete, Delete temp folder:{0}", tempFolderPath));
                // This runs on success and on any exception thrown after extraction, so the
                // template's temp folder never outlives the call.
                FileHelper.DeleteFolder(tempFolderPath, true);
            }
        }

        /// <summary>
        /// Loading from a template model is not supported.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public virtual DataTemplateBase GetDataTemplate(Template c)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Save tpl template.
        /// </summary>
        /// <param name="template"></param>
        /// <param name="fileName"></param>
        /// <param name="templatePath"></param>
        /// <param name="apnPath"></param>
        /// <returns></returns>
        public virtual string FormatTemplateField(DataTemplateBase template, string fileName, string templatePath, string apnPath)
        {
            if (template == null)
                throw new ArgumentNullException("template");

            if (string.IsNullOrEmpty(templatePath))
                throw new ArgumentNullException("templatePath");

            var jalrevanTemplate = template as CommonTemplate;

            if (jalrevanTemplate == null)
                return string.Empty;

            // The staging root is FolderPath\fileName\<new Guid>. Only this innermost folder is
            // deleted at the end, while the fileName folder above it stays; the tcf save removes
            // that folder itself.
            var rootDirectory = Path.Combine(CommonTemplate.FolderPath, fileName, Guid.NewGuid().ToString());
            var serializer = new XmlOperation<TPHeader>();


            jalrevanTemplate.TPHeader.Name = fileName;
            // new Guid(fileName) throws FormatException unless fileName is a Guid string, and this
            // happens before any file is written. For example, "abc" fails, while the tcf save
            // passes a fresh Guid.
            jalrevanTemplate.TPHeader.Guid = new Guid(fileName);

            var tpHeaderFilePath = Path.Combine(rootDirectory, TPHeaderFileName);
            // The header's Name, Guid and CreatedTime are overwritten on the caller's object in
            // place, not on a copy.
            jalrevanTemplate.TPHeader.CreatedTime = DateTime.Now;
            serializer.InitToDocument(tpHeaderFilePath, jalrevanTemplate.TPHeader);

            var templateFileList = new List<string>();

            //Combine paramStore and psHeader.
            foreach (var param in jalrevanTemplate.ParamStores)
            {
                // Each store's key names its working folder, its data file and its .hps package.
                // As a result, two stores with the same key map to the same paths.
                var psFolderPath = Path.Combine(rootDirectory, param.PSHeader.Key);

                try
                {
                    FileHelper.EnsureDirectory(psFolderPath);
                    var psFilePath = Path.Combine(psFolderPath, PSHeaderFileName);
                    var psSerializer = new XmlOperation<PSHeader>();
                    // Every save gives the store header a new Guid and fresh create and modified
                    // times, replacing whatever was loaded.
                    param.PSHeader.Guid = Guid.NewGuid();
                    param.PSHeader.CreateTime = DateTime.Now;
                    param.PSHeader.ModifiedTime = DateTime.Now;
                    psSerializer.InitToDocument(psFilePath, param.PSHeader);

                    var paramStorePath = Path.Combine(psFolderPath, param.PSHeader.Key);

                    // When DBParams is null or empty, the store is saved from DBList instead. For
                    // example, a store holding 3 DBParams writes those 3 and ignores DBList.
                    if (param.DBParams == null || param.DBParams.Count == 0)
                    {
                        APXmlData.SaveApXmlData(param.DBList, paramStorePath);
                    }
                    else
                    {
                        APXmlData.SaveApXmlData(param.DBParams, paramStorePath);
                    }

                    // The .hps package is written directly in rootDirectory, beside the tpHeader
                    // file, so it survives the deletion of the store's folder in the finally
                    // block.
                    var hpsFilePath = Path.Combine(rootDirectory, param.PSHeader.Key + ParamStore.HPSFileExtension);

                    ZipHelper.CreateZip(hpsFilePath, new string[] { psFilePath, paramStorePath });
                    templateFileList.Add(hpsFilePath);
                }
                catch (Exception ex)
                {
                    // A store that fails is only logged and left out of templateFileList, so the
                    // saved archive can hold fewer stores than the template object.
                    LogHelper.LogError("unzip param files failed. error message=" + ex.ToString());
                }
                finally
                {
                    FileHelper.DeleteFolder(psFolderPath, true);
                }
            }

            //combine hps files, tpHeader.data and apn config into the tpl file;
            templateFileList.Add(tpHeaderFilePath);

            // The apn file is added only when apnPath is non-blank and exists. Its path is passed
            // to CreateZip with an "@apn" suffix.
            if (!string.IsNullOrWhiteSpace(apnPath) && File.Exists(apnPath))
            {
                templateFileList.Add(apnPath + "@apn");
                LogHelper.LogInfo("copy apn files to template " + templatePath);
            }

            ZipHelper.CreateZip(templatePath, templateFileList.ToArray());
            // rootDirectory is removed only after the archive has been built from the files inside
            // it.
            FileHelper.DeleteFolder(rootDirectory, true);
            ZipHelper.DeleteFile(apnPath);

            return templatePath;
        }

        /// <summary>
        /// Check whether the path is a tpl template.
        /// </summary>
        /// <param name="templatePath"></param>
        /// <returns></returns>
        private bool IsTplTemplate(string templatePath)
        {
            // The comparison is ordinal and keeps the dot, so only an exact match with the stored
            // extension passes.
            return Path.GetExtension(templatePath).Equals(CommonTemplate.TPLFileExtension);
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
                // Trimming and then appending one separator gives a base such as C:\t\a\, so a
                // sibling folder like C:\t\ab cannot pass the prefix test.
                var basePath = Path.GetFullPath(targetFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (ZipEntry entry in zip)
                {
                    // Resolving to a full path folds ".." segments, so an entry such as "..\x"
                    // maps outside the base and throws before anything is written.
                    var entryPath = Path.GetFullPath(Path.Combine(targetFolder, entry.FileName));
                    if (!entryPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                        throw new JALREVANConfigException(string.Format("Entry {0} is outside the target folder.", entry.FileName));
                }

                // Runs only once every entry has passed the check. Files that already exist are
                // overwritten rather than causing an error.
                zip.ExtractAll(targetFolder, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        /// <summary>
        /// Parse paramStore.
        /// </summary>
        /// <param name="paramStorePath"></param>
        /// <param name="jalreVanTemplatePath"></param>
        /// <returns></returns>
        ParamStore ParseParamStore(string paramStorePath, string jalreVanTemplatePath)
        {
            // The hps folder sits inside the template's temp folder, so even when the early return
            // below leaves it behind, the caller's finally block deletes it along with its parent.
            var psFolderName = Path.Combine(jalreVanTemplatePath, Guid.NewGuid().ToString());
            FileHelper.EnsureDirectory(psFolderName);

            if (!File.Exists(paramStorePath))
                return null;

            try
            {
                //unzip hps file.
                try
                {
                    // Unlike the outer loader, this failure path does not delete the folder
                    // itself; the finally block below does.
                    ExtractZip(paramStorePath, psFolderName);
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("[ParseParamStore] Unzip {1} failed, Delete temp folder:{0}", psFolderName, paramStorePath));
                    throw new JALREVANConfigException(string.Format("UnZipFile {1} failed:{0}", ex.Message, paramStorePath));
                }

                // Only the top-level files of the unpacked .hps are considered.
                var fileList = Directory.GetFiles(psFolderName).ToList();// load complete filePath.

                var paramStore = new ParamStore();

                //Get psHeader.data file path.
                var psFilePath = fileList.FirstOrDefault(c => c.ToLower().Contains("psheader"));

                // The store header is matched by a case-insensitive substring, and the first match
                // is used.
                if (string.IsNullOrEmpty(psFilePath))
                    throw new JALREVANConfigException(string.Format("Template:{0} not exist psHeader file:{1}", psFolderName, PSHeaderFileName));

                var serializer = new XmlOperation<PSHeader>();
                paramStore.PSHeader = serializer.LoadDocumentToObject(psFilePath);

                fileList.Remove(psFilePath);

                //Get parmastore.data file path.
                var psFile = fileList.FirstOrDefault();

                // Once the header is removed, the first remaining file is taken as the data file,
                // and any further files are ignored.
                if (string.IsNullOrEmpty(psFile))
                    throw new JALREVANConfigException(string.Format("Template:{0} not exist ps file", psFolderName));

                // Both lists are read from the same data file. On save, DBParams is written when
                // it is non-empty and DBList otherwise.
                paramStore.DBList = APXmlData.GetDBList(psFile);
                paramStore.DBParams = APXmlData.GetDBParams(psFile);

                return paramStore;
            }
            finally
            {
                FileHelper.DeleteFolder(psFolderName, true);
            }
        }
    }
}
