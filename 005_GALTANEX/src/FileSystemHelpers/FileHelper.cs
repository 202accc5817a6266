using System;
using System.IO;

namespace FileSystemHelpers
{
    class FileHelper
    {
        /// <summary>
        /// Create folder.
        /// </summary>
        /// <param name="folderPath"></param>
        internal static void EnsureDirectory(string folderPath)
        {
            // Creating a folder that already exists is not an error, so callers can call this
            // repeatedly.
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);
        }

        /// <summary>
        /// Delete folder.
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="recursive"></param>
        internal static void DeleteFolder(string folderPath, bool recursive)
        {
            if (Directory.Exists(folderPath))
            {
                try
                {
                    // Any delete failure, such as a file still held open, is swallowed; callers
                    // must not assume the folder is gone.
                    Directory.Delete(folderPath, recursive);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Move files of a folder.
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="desPath"></param>
        internal static void MoveFiles(string sourcePath, string desPath)
        {
            // This is a copy followed by deletion of each copied source file; subfolders are not moved.
            CopyFiles(sourcePath, desPath, true);
        }

        /// <summary>
        /// Copies only the top-level files; an existing destination file is never overwritten, and
        /// with isRemove only a copied source file is deleted.
        /// </summary>
        internal static void CopyFiles(string sourcePath, string desPath,bool isRemove = false)
        {
            if (!Directory.Exists(sourcePath))
            {
                return;
            }            

            // Any failure stops the loop and is swallowed, so the copy can be partial with no sign
            // to the caller.
            try
            {
                //创建目标文件夹
                if (!Directory.Exists(desPath))
                {
                    Directory.CreateDirectory(desPath);
                }

                //先直接拷贝文件
                var sourceFilePathArr = Directory.GetFiles(sourcePath);
                foreach (var sourceFilePath in sourceFilePathArr)
                {
                    var desFilePath = Path.Combine(desPath, new FileInfo(sourceFilePath).Name);

                    if (!File.Exists(desFilePath))
                    {
                        File.Copy(sourceFilePath, Path.Combine(desPath, new FileInfo(sourceFilePath).Name));

                        if (isRemove)
                        {
                            File.Delete(sourceFilePath);
                        }
                    }
                }                
            }
            catch(Exception)
            {

            }
        }
    }
}
