using System;
using System.IO;

namespace JALREVAN.Common.Helpers
{
    /// <summary>
    /// File operations that report failure by their result and log it, instead of throwing.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Deletes the file if it is there. False when it could not be deleted.
        /// </summary>
        public static bool DeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("DeleteFile {0}: {1}", filePath, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Copies a file into a folder (a recorder's drive, e.g. "E:\"), under its own name,
        /// replacing a file of that name. False when the copy failed.
        /// </summary>
        public static bool CopyFile(string sourceFile, string destFolder)
        {
            try
            {
                File.Copy(sourceFile, Path.Combine(destFolder, Path.GetFileName(sourceFile)), true);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("CopyFile {0} to {1}: {2}", sourceFile, destFolder, ex.Message));
                return false;
            }
        }
    }
}
