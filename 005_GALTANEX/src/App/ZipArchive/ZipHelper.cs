/*
 * Builds a zip archive at zipPath from a list of files using DotNetZip, then deletes the source
 * files once the archive is saved. An entry written as "source@folder" puts that file under folder
 * inside the archive. A plain path puts the file at the root. Failures while zipping come back as
 * a JALREVANConfigException, and on failure the sources are left in place.
 */
using GALTANEX.DeviceService.Exceptions;
using GALTANEX.DeviceService.Extensions;
using Ionic.Zip;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace App.ZipArchive
{
    class ZipHelper
    {
        internal static string CreateZip(string zipPath, params string[] files)
        {           
            // With nothing to add, no archive is created or removed, and an empty string is
            // returned.
            if (files == null || files.Length == 0)
            {
                return string.Empty;
            }

            bool zipped = false;
            try
            {
                // Any existing archive is removed first. If zipping then fails, the old archive is
                // gone as well.
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }

                // A bare file name has no directory part, so this step is skipped and the archive
                // is written relative to the current directory.
                if (!string.IsNullOrEmpty(Path.GetDirectoryName(zipPath)) && !Directory.Exists(Path.GetDirectoryName(zipPath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
                }

                try
                {
                    // Entry names are encoded with the system's default ANSI code page.
                    using (ZipFile zip = new ZipFile(Encoding.Default))
                    {
                        foreach (string file in files)
                        {
                            if (file.Contains("@"))
                            {
                                // "C:\logs\a.txt@logs" stores a.txt under logs/. Because empty
                                // parts are dropped, "C:\logs\a.txt@" has a single part, so the
                                // file goes to the root.
                                string[] path = file.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
                                zip.AddFile(path[0], path.Length > 1 ? path[1] : "");
                            }
                            else
                            {
                                zip.AddFile(file, "");
                            }
                        }                    
                        zip.Save(zipPath);
                    }
                    // This flag is set only after Save has finished and the archive has been
                    // disposed. It is what lets the finally block delete the sources.
                    zipped = true;
                    return zipPath;
                }
                catch (Exception e)
                {
                    // Any zip failure is rethrown as an JALREVANConfigException that carries only the
                    // message.
                    throw new JALREVANConfigException(string.Format("[ZipFiles] Create zip file failed:{0}", e.Message));
                }
            }
            finally
            {
                // The source files are deleted only when the zip succeeded, but "@" entries
                // are not split here, so File.Exists sees the whole string and such sources are
                // left in place.
                if (zipped)
                {
                    foreach (var file in files)
                    {
                        DeleteFile(file);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the file if it exists. A missing file, or any exception during the delete, is
        /// silently ignored.
        /// </summary>
        public static void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception)
                {
                  
                }
            }
        }
    }
}
