/*
 * Moves files between a removable volume reached through USBDiskAPI and local or network
 * directories, and reads two settings from the assembly's .config file. Outbound,
 * CopyDataToUSBDisk walks local source folders recursively, copies each file to the volume,
 * reports progress and can delete each source after it is copied. Inbound, GetFilesEx lists and
 * screens the volume's files, then CopyFileFromUSBDisk picks the first destination directory with
 * enough free space and hands off to CopyFileFromDiskSafely. That method copies into a temporary
 * file first, then decides whether to rename it into place, keep the existing file or back one of
 * them up. The static constructor loads the delete switch and the free-space threshold once, and
 * every copy and delete decision below reads them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using GALTANEX.DeviceSDK.SDKS;
using Logging;

namespace JALREVAN.WsJalrevanG10.Commom
{
    // Aliased here: GALTANEX.DeviceService holds a namespace of the same name.
    using AppLogger = Logging.AppLogger;

    /// <summary>
    /// Stateless apart from the static settings and one list of destination directories held per
    /// instance.
    /// </summary>
    public class FileOperateEx
    {
        #region Data

        /// <summary>
        /// Written only by the instance constructor; the static copy methods take their destination
        /// list as a parameter.
        /// </summary>
        private IList<string> _destDirPaths;

        /// <summary>
        /// Minimum free space, in gigabytes, that must remain on a drive after a file is written.
        /// IsDiskFull compares against it. The static constructor raises any configured or unparsed
        /// value below 1 back to 1.
        /// </summary>
        private static double _diskSpaceThresholdValue = 1;

        /// <summary>
        /// Global switch from the "IsDelete" app setting. When false it overrides the isDelete
        /// argument of CopyDataToUSBDisk and makes DeleteFileEx_Test skip deletion.
        /// </summary>
        private static bool _isDelete = true;

        /// <summary>
        /// Name of the subfolder, next to the destination file, that holds temp copies which were
        /// empty or shorter than the existing file.
        /// </summary>
        private static readonly string TempBackupName = "TempBackup";

        /// <summary>
        /// Name of the subfolder, next to the destination file, that receives timestamped ".bak"
        /// copies of files about to be overwritten.
        /// </summary>
        private static readonly string GaBackup = "GaBackup";

        #endregion Data

        #region Constructor

        public FileOperateEx(IList<string> destDirPaths)
        {
            _destDirPaths = destDirPaths;
        }
        
        /// <summary>
        /// Runs once, before the first static member is used. It reads the delete switch first and
        /// then the disk threshold. Both read the same config file independently, so a failure in
        /// one does not affect the other.
        /// </summary>
        static FileOperateEx()
	    {
            _isDelete = IsDeleteFile();
            InitialDiskSpaceThresholdValue();
	    }
        #endregion Constructor

        #region Interface

        /// <summary>
        /// Does nothing itself, but calling it forces the static constructor to run, so the config
        /// settings load at a time the caller chooses.
        /// </summary>
        public static void Init()
        {

        }
        /// <summary>
        /// 从硬盘拷贝指定目录下的所有文件到USB Disk
        /// </summary>
        public static bool CopyDataToUSBDisk(string volume, string[] sourceDirs, string destDirName, Func<string, bool> filter, Action<string, double> progress, bool isDelete = true)
        {
            // Get all files in source folder
            var allFiles = GetFilesFromDirs(sourceDirs);
            // An empty source set counts as success, so callers cannot tell "nothing to copy"
            // apart from "all copied".
            if (allFiles == null || allFiles.Count == 0)
            {
                return true;
            }

            // Filter files
            var filteredFiles = new List<FileDetail>();
            if (filter != null)
            {
                // The filter sees the full local path (SourceFile), not the relative path that the
                // progress callback receives.
                filteredFiles = allFiles.Where(file => filter(file.SourceFile)).ToList();
                if (filteredFiles == null || filteredFiles.Count() == 0)
                {
                    return true;
                }
            }
            else
            {
                filteredFiles.AddRange(allFiles);
            }

            // Copy file to target
            var totalNum = 0.0;
            // Despite its name, this holds the total number of files to copy and is the
            // denominator of the progress fraction.
            var finished = filteredFiles.Count();

            if (finished == 0)
            {
                return true;
            }

            var finishedNum = 0.0;
            // Files are copied one at a time in the order GetFilesFromDirs produced them. A
            // failure stops the loop, but sources already copied and deleted stay deleted.
            foreach (var fragment in filteredFiles)
            {
                // Full file path
                var destFilePath = destDirName + Path.GetFileName(fragment.SourceFile);

                // Plain concatenation, not Path.Combine, so destDirName must already end with a
                // separator. For example, "logs\\" plus "a.txt" gives "logs\\a.txt", but "logs"
                // gives "logsa.txt".
                AppLogger.LogTrace(string.Format("[CopyDataToUSBDisk]Begin copy file from:{0} to:{1}", fragment.SourceFile, destFilePath));

                // progress is invoked unconditionally, here and below, so it must not be null. The
                // value -1 signals a failed copy for that relative path.
                if (!USBDiskAPI.CopyFileToDisk(volume, fragment.SourceFile, destFilePath))
                {
                    progress(fragment.RelativePath, -1);
                    return false;
                }
                if (File.Exists(fragment.SourceFile))
                {
                    // Both the caller's flag and the config switch must be true before a source is
                    // deleted. The File.Exists check skips files that vanished during the copy.
                    if (isDelete && _isDelete)
                    {
                        AppLogger.LogTrace(string.Format("[CopyDataToUSBDisk]Begin Delete upgrade file:{0}", fragment.SourceFile));

                        File.Delete(fragment.SourceFile);
                        AppLogger.LogTrace(string.Format("[CopyDataToUSBDisk]End Delete  upgrade file:{0}", fragment.SourceFile));
                    }
                }
                finishedNum = finishedNum + 1;
                // This is a fraction from 0 to 1, not a percentage. With 4 files, progress reports
                // 0.25, 0.5, 0.75 and then 1.0.
                totalNum = finishedNum / finished;
                progress(fragment.RelativePath, totalNum);
            }

            return true;
        }

        /// <summary>
        /// Single-file variant that turns any exception from the volume copy into false after
        /// logging it. It never deletes the source.
        /// </summary>
        public static bool CopyDataToUSBDisk(string volume, string srcFilePath, string destFilePath)
        {
            try
            {
                return USBDiskAPI.CopyFileToDisk(volume, srcFilePath, destFilePath);
            }
            catch (Exception ex)
            {
                AppLogger.LogError(string.Format( "[CopyDataToUSBDisk]catch an err:{0}, {1}", srcFilePath, ex.ToString()));
                return false;
            }
        }

        /// <summary>
        /// 从Disk复制单个文件到 destDirPath
        /// </summary>
        /// <param name="destFilePath">动态生成的，保存上传结果文件的实际路径</param>
        public static GatherFileState CopyFileFromUSBDisk(string volume, FileDetail sourceFile, string destRelativePath, IList<string> destDirPaths, ref string destFilePath)
        {
            // Get destination path
            var destDirPath = GetDestDirPath(sourceFile, destDirPaths);
            // GetDestDirPath returns empty when every usable drive is below the threshold. It
            // throws on its own when one of the skipped drives was a disconnected network drive.
            if (String.IsNullOrEmpty(destDirPath))
            {
                throw new InvalidOperationException("disk full");
            }
            try
            {
                // destFilePath is assigned only after the destination directory exists, so the ref
                // argument reflects the chosen directory only once this point is reached.
                if (!Directory.Exists(destDirPath))
                {
                    Directory.CreateDirectory(destDirPath);
                }

                // Full file path
                destFilePath = Path.Combine(destDirPath, destRelativePath);

                // Path.GetFullPath normalises ".." segments and relative roots, so any difference
                // means destRelativePath was not a plain relative path under destDirPath and is
                // rejected. GetFullPath gives the platform's separator, so '\\' is compared as that.
                if (Path.GetFullPath(destFilePath) != destFilePath.Replace('\\', Path.DirectorySeparatorChar))
                {
                    AppLogger.LogError(string.Format("[CopyFileFromUSBDisk]dest path:{0}, is not a full path", destFilePath));
                    throw new ArgumentException("destFilePath must be a full path");
                }
                // The result of the safe copy is returned unchanged. Only IOExceptions fall into
                // the recovery path below.
                return CopyFileFromDiskSafely(volume, sourceFile, destFilePath);


            }
            catch (IOException)
            {
                // On an IOException the drive is re-examined to tell a dropped network share or a
                // full disk apart from other I/O failures.
                var dirverInfo = DiskHelper.GetDiskDriveInfo(destFilePath);
                if (dirverInfo == null)
                {
                    // A path whose drive information cannot be resolved is reported as
                    // ArgumentNullException rather than the original IOException.
                    throw new ArgumentNullException("destFilePath");
                }
                if (dirverInfo.DriveType == DriveType.Network)
                {
                    AppLogger.LogTrace("[CopyFileFromUSBDisk] check driver is ready begin:" + dirverInfo.Name);
                    if (!dirverInfo.IsReady)
                    {
                        AppLogger.LogWarning("[CopyFileFromUSBDisk] check driver is ready end, isReady is false:" + dirverInfo.Name);
                        // A network drive that stopped being ready is reported with the same
                        // "GatherDiskDisconnect" message that GetDestDirPath uses, so callers can
                        // treat both alike.
                        throw new ArgumentException("GatherDiskDisconnect");
                    }
                    AppLogger.LogTrace("[CopyFileFromUSBDisk] check driver is ready end, isReady is true:" + dirverInfo.Name);
                }
                // If the drive filled up during the copy, the whole selection runs again.
                // GetDestDirPath now judges this drive full and moves on to the next directory in
                // destDirPaths. When none remains, the retry ends in "disk full" or
                // "GatherDiskDisconnect".
                if (IsDiskFull(sourceFile, dirverInfo) == true)
                {
                    return CopyFileFromUSBDisk(volume, sourceFile, destRelativePath, destDirPaths, ref destFilePath);
                }
                else
                {
                    // A bare throw keeps the original IOException and its stack trace for every
                    // other cause.
                    throw;
                }
            }

        }

        /// <summary>
        /// The volume is never copied straight onto destFilePath. Data lands in
        /// "&lt;dest&gt;.__temp", and the existing file, if any, is replaced only by a rename after
        /// the copy succeeded. An interrupted copy therefore leaves at most a temp file, which the
        /// next attempt deletes first.
        /// </summary>
        internal static GatherFileState CopyFileFromDiskSafely(string volume, FileDetail srcFile, string destFilePath)
        {
            //确保目标目录存在
            if (!Directory.Exists(Path.GetDirectoryName(destFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(destFilePath));
            }

            // Example: "D:\\out\\a.dat" gives "D:\\out\\a.dat.__temp" in the same directory, so
            // the final File.Move is a rename on one drive.
            string destFilePathTemp = destFilePath + ".__temp";

            //获取符合命名规则的文件产生对应的临时文件名称
            // 删除原来存在的临时文件
            DeleteTempFiles(destFilePathTemp);

            AppLogger.LogTrace(string.Format("[CopyFile_New]Begin copy data:{0} to {1}", srcFile.FileName, destFilePathTemp));

            // The volume side is addressed by the file's relative path on the volume, not by
            // SourceFile.
            int copyResult = USBDiskAPI.CopyFileFromDisk(volume, srcFile.RelativePath, destFilePathTemp);

            if (copyResult != 0)
            {
                AppLogger.LogTrace(string.Format("[CopyFile_New]End copy data:{0} to {1} failed, result={2}", srcFile.FileName, destFilePathTemp, copyResult));

                // Non-zero results map one-to-one onto states: -1 to -4 each have their own state,
                // and every other non-zero code becomes FileCopyFailed. In all of these cases the
                // temp file is left as the API produced it, to be removed by the next
                // DeleteTempFiles call for the same path.
                switch (copyResult)
                {
                    case -1:
                        return GatherFileState.VolumeNotExists;
                    case -2:
                        return GatherFileState.FileCorrupted;
                    case -3:
                        return GatherFileState.FileNotExists;
                    case -4:
                        return GatherFileState.FileVerificationFailed;
                    default:
                        return GatherFileState.FileCopyFailed;
                }

            }
            AppLogger.LogTrace(string.Format("[CopyFile_New]End copy data:{0} to {1}", srcFile.FileName, destFilePathTemp));

            // The existing-file branches below compare this length with the destination's length
            // to choose between keeping, replacing and backing up.
            var tempFileLength = new FileInfo(destFilePathTemp).Length;

            //如果复制的文件为空，拷贝临时文件到临时备份目录
            if (tempFileLength <= 0)
            {
                AppLogger.LogTrace(string.Format("[CopyFile_New] temp file:{0} size={1}. temp files copied is empty, backup in folder:{2}", destFilePathTemp, tempFileLength, TempBackupName));

                // Example: "D:\\out\\a.dat.__temp" moves to "D:\\out\\TempBackup\\a.dat.__temp".
                // An earlier empty copy of the same file there is deleted first, because File.Move
                // does not overwrite.
                string destFileTempPath = Path.Combine(Path.GetDirectoryName(destFilePathTemp), TempBackupName, Path.GetFileName(destFilePathTemp));
                string tempDirPath = Path.GetDirectoryName(destFileTempPath);
                if (!Directory.Exists(tempDirPath))
                {
                    Directory.CreateDirectory(tempDirPath);
                }
                if (  File.Exists(destFileTempPath))
                {
                    File.Delete(destFileTempPath);
                }
                File.Move(destFilePathTemp, destFileTempPath);
                // Keeps only the 200 most recently written files in the TempBackup folder, so
                // repeated empty copies cannot pile up without bound.
                ClearLogsBefore(tempDirPath, 200);
                return GatherFileState.FileCopiedIsEmpty;
            }

            string destBackFile = null;

            // From here the temp file is non-empty. What happens next depends on whether a
            // destination file exists and, if so, its name and length.
            if (File.Exists(destFilePath))
            {
                //如果是Metas.data文件，进行特殊处理
                if (destFilePath.ToLower().EndsWith("metas.data"))
                {
                    // The backup name puts a millisecond-precision timestamp in front of the file
                    // name, for example "<yyyyMMddHHmmssfff>_metas.data.bak" under GaBackup.
                    // Repeated backups of the same file therefore get distinct names.
                    destBackFile = Path.Combine(Path.GetDirectoryName(destFilePath), GaBackup, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Path.GetFileName(destFilePath) + ".bak");
                    if (!Directory.Exists(Path.GetDirectoryName(destBackFile)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(destBackFile));
                    }
                    try
                    {
                        // Moving the old file aside first frees the destination name for the
                        // rename below. If this move fails, nothing has been overwritten yet, so
                        // only the temp file is discarded.
                        File.Move(destFilePath, destBackFile);
                    }
                    catch (Exception ex)
                    {
                        AppLogger.LogErrorWithException(string.Format("[CopyFile_New]  backup metadatas file :{0} to folder:{1} failed, error message= ", destFilePath, destBackFile), ex);

                        DeleteTempFiles(destFilePathTemp);
                        return GatherFileState.FileTryBackupMetasDataFailed;
                    }
                    //拷贝生成的临时文件到目标文件
                    try
                    {
                        File.Move(destFilePathTemp, destFilePath);
                        File.SetAttributes(destFilePath, FileAttributes.Normal);
                        AppLogger.LogTrace(string.Format("[CopyFile_New] copy metadatas file :{0} finished", destFilePath, destFilePathTemp));
                        return GatherFileState.Successed;
                    }
                    catch (Exception ex)
                    {
                        // The rollback runs only when the backup still exists and nothing was
                        // moved into place, so a partially successful move is never undone.
                        if (File.Exists(destBackFile) && !File.Exists(destFilePath))//回滚备份文件到目标文件
                            File.Move(destBackFile, destFilePath);

                        AppLogger.LogErrorWithException(string.Format("[CopyFile_New] dest file :{0} is less than temp file:{1} ,overwrite dest file failed. roll back backup file :{2} to dest file ", destFilePath, destFilePathTemp, destBackFile), ex);
                        return GatherFileState.FileTryCopyMetasDataFailed;
                    }
                    finally
                    {
                        // For metas.data the backup is temporary. The finally block deletes it
                        // after success and after a failed rollback alike, so GaBackup keeps no
                        // copy of this file.
                        if (File.Exists(destBackFile))
                            File.Delete(destBackFile);
                    }
                }
                else
                {
                    var destFileLength = new FileInfo(destFilePath).Length;
                    AppLogger.LogTrace(string.Format("[CopyFile_New] dest file :{0} size={1} is already exists, temp file:{2} size={3}", destFilePath, destFileLength, destFilePathTemp, tempFileLength));

                    //如果长度一致，认为拷贝成功
                    if (destFileLength == tempFileLength)
                    {
                        DeleteTempFiles(destFilePathTemp);
                        return GatherFileState.FileCopiedIsTheSameAsDestFile;
                    }
                    else if (destFileLength < tempFileLength)//如果目标文件长度小于临时文件，复制覆盖，，备份原目标文件
                    {
                        AppLogger.LogTrace(string.Format("[CopyFile_New] dest file :{0} is less than temp file:{1} ,now overwrite dest file", destFilePath, destFilePathTemp));

                        destBackFile = Path.Combine(Path.GetDirectoryName(destFilePath), GaBackup, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Path.GetFileName(destFilePath) + ".bak");
                        if (!Directory.Exists(Path.GetDirectoryName(destBackFile)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(destBackFile));
                        }
                        try
                        {
                            File.Move(destFilePath, destBackFile);
                        }
                        catch (Exception ex)
                        {
                            AppLogger.LogErrorWithException(string.Format("[CopyFile_New]  backup dest file :{0} to folder:{1} failed, error message= ", destFilePath, destBackFile), ex);

                            // The backup move failed, so the destination is still intact. Only the
                            // temp file is removed before reporting FileTryBackupDestFileFailed.
                            DeleteTempFiles(destFilePathTemp);
                            return GatherFileState.FileTryBackupDestFileFailed;
                        }
                        //拷贝生成的临时文件到目标文件
                        try
                        {
                            File.Move(destFilePathTemp, destFilePath);
                            File.SetAttributes(destFilePath, FileAttributes.Normal);
                            AppLogger.LogTrace(string.Format("[CopyFile_New] dest file :{0} is less than temp file:{1} ,overwrite dest file finished", destFilePath, destFilePathTemp));
                            return GatherFileState.FileTryReplaceDestFileSuccess;
                        }
                        catch (Exception ex)
                        {
                            // Puts the original file back only when the backup exists and the
                            // destination slot is still empty, so a destination written by the
                            // failed move is left as it is.
                            if (File.Exists(destBackFile) && !File.Exists(destFilePath))    //回滚备份文件到目标文件
                                File.Move(destBackFile, destFilePath);

                            AppLogger.LogErrorWithException(string.Format("[CopyFile_New] dest file :{0} is less than temp file:{1} ,overwrite dest file failed. roll back backup file :{2} to dest file ", destFilePath, destFilePathTemp, destBackFile), ex);
                            return GatherFileState.FileTryReplaceDestFileFailed;
                        }
                    }
                    else
                    {
                        // A shorter copy never overwrites an existing file. The temp file is moved
                        // into TempBackup and trimmed to 200 files, exactly as in the empty-copy
                        // branch.
                        AppLogger.LogWarning(string.Format("[CopyFile_New] dest file :{0} size={1} is already exists, temp file:{2} size={3}, temp file is less than dest file, Do not overwrite file and backup temp file", destFilePath, destFileLength, destFilePathTemp, tempFileLength));

                        string destFileTempPath = Path.Combine(Path.GetDirectoryName(destFilePathTemp), TempBackupName, Path.GetFileName(destFilePathTemp));
                        string tempDirPath = Path.GetDirectoryName(destFileTempPath);
                        if (!Directory.Exists(tempDirPath))
                        {
                            Directory.CreateDirectory(tempDirPath);
                        }
                        if ( File.Exists(destFileTempPath))
                        {
                            File.Delete(destFileTempPath);
                        }
                        File.Move(destFilePathTemp, destFileTempPath);
                        ClearLogsBefore(tempDirPath, 200);
                        return GatherFileState.FileCopiedIsLessThanDestFile;
                    }
                }
            }
            else
            {
                // With no existing destination, the temp file is renamed into place. Attributes
                // are reset to Normal, as in the other success paths.
                try
                {
                    //重命名
                    File.Move(destFilePathTemp, destFilePath);
                    File.SetAttributes(destFilePath, FileAttributes.Normal);
                    AppLogger.LogTrace(string.Format("[CopyFile_New] rename temp file :{0} to {1}", destFilePathTemp, destFilePath));
                    return GatherFileState.Successed;
                }
                catch (Exception ex)
                {
                    AppLogger.LogErrorWithException(string.Format("[CopyFile_New] rename temp file :{0} to {1} failed. error message=", destFilePathTemp, destFilePath), ex);
                    // If the rename fails, the temp file stays on disk, and the next attempt for
                    // the same destination deletes it before copying.
                    return GatherFileState.FileCopyFailed;
                }
            }
        }

        /// <summary>
        /// Deletes the oldest files in directoryPath by last write time until serveCount remain.
        /// Example: 203 files with serveCount 200 removes the 3 oldest. It lists every file in the
        /// folder, not only log files, and ignores all errors, so a failed cleanup never affects
        /// the copy result.
        /// </summary>
        private static void ClearLogsBefore(string directoryPath, int serveCount)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(directoryPath);
                FileInfo[] fileInfos = dir.GetFiles();

                var files = fileInfos.OrderBy(f => f.LastWriteTime);
                //保留多少个日志
                if (serveCount < 0)
                    serveCount = 0;
                // A negative count is treated as 0, which deletes every file. A count equal to or
                // above the number of files deletes nothing.
                if (files.Count() <= serveCount)
                {
                    return;
                }

                var deleteFiles = files.Count() - serveCount;
                foreach (FileInfo file in files)
                {
                    // The post-decrement lets exactly deleteFiles iterations through the
                    // oldest-first sequence before breaking.
                    if (deleteFiles-- <= 0)
                    {
                        break;
                    }
                    AppLogger.LogTrace(String.Format("[ClearLogsBefore] delete log file {0}", file.FullName));
                    file.Delete();
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Has no effect when the file is absent. Exceptions from File.Delete reach the caller.
        /// </summary>
        private static void DeleteTempFiles(string tempFile)
        {
            if (File.Exists(tempFile))
            {
                File.Delete(tempFile);
            }

        }
        /// <summary>
        /// Deletes on the volume unconditionally. It ignores both the _isDelete switch and the
        /// API's return value, and lets exceptions propagate.
        /// </summary>
        public static void DeleteFileEx(string volume, string file)
        {
               AppLogger.LogDebug(string.Format("[DeleteFileEx]Begin Delete file:{0}", file));
                USBDiskAPI.DeleteFile(volume, file);
               AppLogger.LogTrace(string.Format("[DeleteFileEx]End Delete file:{0}", file));
        }

        /// <summary>
        /// Same as DeleteFileEx, but any exception is logged and swallowed, so the caller cannot
        /// tell whether the file was removed.
        /// </summary>
        public static void DeleteFileExWithoutException(string volume,string file)
        {
            try
            {
                DeleteFileEx(volume, file);
            }
            catch (IOException ioEx)
            {
                AppLogger.LogError(string.Format("[DeleteFileExWithoutException] Delete file:{0} failed, IO Exception message:{1}:",  file, ioEx));
            }
            catch (Exception ex)
            {
                AppLogger.LogError(string.Format("[DeleteFileExWithoutException] Delete file:{0} failed, message:{1}:",  file, ex));
            }
        }

        /// <summary>
        /// Unlike DeleteFileEx, this honours the config switch, reporting success without deleting
        /// when deletion is disabled, and turns a false result from the volume API into
        /// FileDeleteFailed.
        /// </summary>
        public static GatherFileState DeleteFileEx_Test(string volume, string file)
        {
            if (!_isDelete)
            {
                return GatherFileState.Successed;
            }
            AppLogger.LogDebug(string.Format("[DeleteFileEx]Begin Delete file:{0}", file));
            var result = USBDiskAPI.DeleteFile(volume, file);
            AppLogger.LogTrace(string.Format("[DeleteFileEx]End Delete file:{0} , file deleted:{1}", file, result));
            if (!result)
            {
                return GatherFileState.FileDeleteFailed;
            }
            return GatherFileState.Successed;

        }
            #endregion Interface

        #region Internal

        #region Between Host and DUT
        /// <summary>
        /// Returns the first directory, in list order, whose drive can take the file and still keep
        /// the threshold free. An empty string means none qualified. A null or empty list throws
        /// immediately instead of returning empty.
        /// </summary>
        private static string GetDestDirPath(FileDetail file, IList<string> destDirPaths)
        {
            string destDirPath = string.Empty;
            if (destDirPaths == null || destDirPaths.Count == 0)
            {
                throw new InvalidOperationException("Dest disk drives is null or count is 0");
            }
            AppLogger.LogDebug("[GetDestDirPath] Get dest directory----------------begin----------------------");
            //find dest dir
            bool isDiskDisconnect = false;
            foreach (var destDir in destDirPaths)
            {
                var dirverInfo = DiskHelper.GetDiskDriveInfo(destDir);
                // Directories whose drive cannot be resolved are skipped silently and do not count
                // as disconnected.
                if ( dirverInfo == null )
                {
                    AppLogger.LogWarning("[GetDestDirPath] get dirver info of path is null:" + destDir);
                    continue;
                }
                if ( dirverInfo.DriveType == DriveType.Network )
                {
                    AppLogger.LogTrace("[GetDestDirPath] check network driver is ready begin:" + dirverInfo.Name);
                    if (!dirverInfo.IsReady)
                    {
                        AppLogger.LogWarning("[GetDestDirPath] check network driver is ready end, isReady is false:" + dirverInfo.Name);
                        // An unready network drive is only noted here. The exception below is
                        // thrown if no later directory qualifies, so one dropped share does not
                        // block a local fallback.
                        isDiskDisconnect = true;
                        continue;
                    }
                    
                    AppLogger.LogTrace("[GetDestDirPath] check network driver is ready end, isReady is true:" + dirverInfo.Name);
                }

                if (!IsDiskFull(file, dirverInfo))
                {
                    destDirPath = destDir;
                    break;
                }
            }
            // Empty results caused only by full drives are returned as "" and become "disk full"
            // in CopyFileFromUSBDisk. If any network drive was unready, "GatherDiskDisconnect" is
            // reported instead.
            if (isDiskDisconnect && string.IsNullOrWhiteSpace(destDirPath))
            {
                
                throw new ArgumentException("GatherDiskDisconnect");
            }
            AppLogger.LogDebug(string.Format("[GetDestDirPath] Dest direcotry:{0}", destDirPath));
            AppLogger.LogDebug("[GetDestDirPath] Get dest directory----------------end----------------------");

            return destDirPath;
        }
        #endregion

        #region Host
        /// <summary>
        /// Full means that free space after writing the file would be at or below
        /// _diskSpaceThresholdValue gigabytes. A null drive counts as full.
        /// </summary>
        private static bool IsDiskFull(FileDetail file,  DriveInfo diskDriveInfo)
        {
            long freeSpace = 0;
            long totalSpace = 0;
            if (diskDriveInfo == null)
            {
                AppLogger.LogError("[IsDiskFull] disk driver is empty");
                return true;
            }
            
            AppLogger.LogTrace("[IsDiskFull] check disk drive is ready begin. driver:" + diskDriveInfo.Name);
            // A drive that is not ready leaves freeSpace at 0, so the check below reports it as
            // full for any file size, because the threshold is at least 1.
            if ( diskDriveInfo.IsReady)
            {
                AppLogger.LogTrace("[IsDiskFull] disk drive is ready is true. driver:" + diskDriveInfo.Name);

                freeSpace = diskDriveInfo.AvailableFreeSpace;
                totalSpace = diskDriveInfo.TotalSize;
            }
            else
            {
                AppLogger.LogWarning("[IsDiskFull] disk drive is not ready. driver:" + diskDriveInfo.Name);
            }
            // 1024*1024*1024 is 1,073,741,824 bytes, multiplied by the threshold as a double.
            // Example with threshold 1: 3 GB free and a 2.5 GB file leaves 0.5 GB, which is ≤ 1
            // GB, so the drive is full. A 1.5 GB file leaves 1.5 GB, so it is not.
            if (freeSpace - file.FileSize <= 1024 * 1024 * 1024 * _diskSpaceThresholdValue)
            {
                AppLogger.LogWarning(string.Format("[IsDiskFull] Disk:{0},FreeSpace:{1},TotalSpace:{2},IsDiskFull:True", diskDriveInfo, freeSpace, totalSpace));
                return true;
            }

            AppLogger.LogDebug(string.Format("[IsDiskFull] Disk:{0},FreeSpace:{1},TotalSpace:{2},IsDiskFull:False", diskDriveInfo, freeSpace, totalSpace));
            return false;
        }

        /// <summary>
        /// Builds FileDetail entries for every file under each source directory, recursively.
        /// RelativePath is the path with the source directory removed and any single leading
        /// backslash trimmed. Missing directories contribute nothing.
        /// </summary>
        private static List<FileDetail> GetFilesFromDirs(params string[] sourceDirs)
        {
            Action<string> getMeasFile = null;
            var filterFiles = new List<FileDetail>();
            foreach (var sourceDir in sourceDirs)
            {
                var files = GetFiles(sourceDir);
                if (files == null || files.Count == 0)
                {
                    continue;
                }

                getMeasFile = (file) =>
                {
                    var fileDetail = new FileDetail();
                    fileDetail.SourceFile = file;
                    // Replace removes every occurrence of sourceDir, not only the prefix. Example:
                    // "D:\\data" with "D:\\data\\a\\b.txt" gives "\\a\\b.txt", and the lines below
                    // turn that into "a\\b.txt".
                    fileDetail.RelativePath = file.Replace(sourceDir, string.Empty);
                    FileInfo fileInfoN = new FileInfo(file);
                    // Each file is opened with FileInfo to read its size. A file deleted between
                    // listing and this call makes Length throw, and the exception leaves this
                    // method.
                    fileDetail.FileSize = fileInfoN.Length;
                    var index = fileDetail.RelativePath.IndexOf('\\');
                    if (index == 0)
                    {
                        fileDetail.RelativePath = fileDetail.RelativePath.Remove(0, 1);
                    }
                    filterFiles.Add(fileDetail);
                };

                files.ToList().ForEach(getMeasFile);
            }
            return filterFiles;
        }

        /// <summary>
        /// Depth-first walk: a folder's own files come first, then each subfolder's files in the
        /// order Directory.GetDirectories returns them.
        /// </summary>
        private static List<string> GetFiles(string sourceDir)
        {
            var files = new List<string>();
            if (Directory.Exists(sourceDir))
            {
                //获取当前循环文件夹下的所有文件名
                var strFiles = Directory.GetFiles(sourceDir);
                files.AddRange(strFiles);
                //获取当前循环文件夹下的所有文件夹并对该文件夹实施递归
                var directories = Directory.GetDirectories(sourceDir);
                foreach (var directory in directories)
                {
                    files.AddRange(GetFiles(directory));
                }
            }
            return files;
        }

        /// <summary>
        /// Concatenates the recursive listings of several directories in argument order. A file
        /// reachable from two of them appears twice.
        /// </summary>
        private static List<string> GetFiles(string[] sourceDirs)
        {
            var files = new List<string>();
            foreach (var sourceDir in sourceDirs)
            {
                files.AddRange(GetFiles(sourceDir));
            }
            return files;
        }
        #endregion

        #region Disk

        /// <summary>
        /// Lists files on the volume for each directory. Each tuple is (source file, relative path,
        /// size). It drops temp files, config files, names starting with a dot, and paths with
        /// characters outside printable ASCII or containing '?'. Survivors are returned in listing
        /// order.
        /// </summary>
        public static List<FileDetail> GetFilesEx(string volume, params string[] sourceDirs)
        {
            var filterFiles = new List<FileDetail>();
            foreach (var sourceDir in sourceDirs)
            {
                var files = USBDiskAPI.GetFilesEx(volume, sourceDir);
                if (files == null || files.Count == 0)
                {
                    continue;
                }
                Action<Tuple<string, string, long>> getMeasFile = (f) =>
                {
                   
                    // The temp and config checks look at the whole relative path. The dot check
                    // looks only at the last path segment, so "logs\\.cache" is skipped while
                    // ".logs\\a.txt" is kept.
                    if (IsTempFile(f.Item2))
                    {
                        AppLogger.LogWarning(string.Format("[GetFilesEx] Disk:{0},RealPath:{1} ,SourceFile:{2},ignore temp file", volume, f.Item2, f.Item1));
                        return;
                    }
                    else if(IsConfigFile(f.Item2))
                    {
                        AppLogger.LogWarning(string.Format("[GetFilesEx] Disk:{0},RealPath:{1} ,SourceFile:{2},ignore config file", volume, f.Item2, f.Item1));
                        return;
                    }
                    else
                    {
                        var filePath = getFilePureName(f.Item2); 
                        if (filePath.StartsWith("."))
                        {
                            AppLogger.LogWarning(string.Format("[GetFilesEx] Disk:{0},RealPath:{1} ,SourceFile:{2}, ignore file name start with .(dot)", volume, f.Item2, f.Item1));
                            return;
                        }
                    }

                    // The character check covers the whole relative path, folders included, so a
                    // single unsupported character anywhere excludes the file.
                    if (IsAsciiString(f.Item2))
                    {
                        var fileDetail = new FileDetail()
                        {
                            FileSize = f.Item3,
                            RelativePath = f.Item2,
                            SourceFile = f.Item1,
                            FileName = getFilePureName(f.Item2)
                        };
                        AppLogger.LogTrace(string.Format("[GetFilesEx] Disk:{0},RealPath:{1},SourceFile:{2}", volume, fileDetail.RelativePath, fileDetail.SourceFile, fileDetail.FileSize.ToString()));
                        filterFiles.Add(fileDetail);
                    }
                    else
                    {
                        AppLogger.LogWarning(string.Format("[GetFilesEx] Disk:{0},RealPath:{1} ,SourceFile:{2},ignore file path is not ascii string", volume, f.Item2, f.Item1));
                    }

                };

                files.ToList().ForEach(getMeasFile);
            }

            return filterFiles;
        }

        /// <summary>
        /// Accepts characters 32 through 127 except '?'. Control characters and anything above 127,
        /// such as 'é', are rejected. An empty string passes.
        /// </summary>
        private static bool IsAsciiString(string source)
        {

            foreach (char c in source)
            {
                if (c < 32 || c > (char)127)
                {
                    return false;
                }
                else if (c == '?')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Case-insensitive suffix test, so "A.TMP" and "x.Temp" both count as temp files.
        /// </summary>
        private static bool IsTempFile(string file)
        {
            return file.ToLower().EndsWith(".tmp") || file.ToLower().EndsWith(".temp");
        }

        /// <summary>
        /// The "info.dat" test is a suffix match, so "sysinfo.dat" is treated as a config file too.
        /// </summary>
        private static bool IsConfigFile(string file)
        {
            return file.ToLower().EndsWith(".ini") || file.ToLower().EndsWith("info.dat");
        }


        /// <summary>
        ///  Gets a file or folder name.
        ///  文件存在相对路径，所以仅取文件名称
        /// </summary>
        /// <param name="input">The path.</param>
        /// <returns>The target file or folder name.</returns>
        private static string getFilePureName(string input)
        {
            // Only backslashes are separators here. "a\\b\\c.txt" gives "c.txt", "a/b.txt" comes
            // back unchanged, and a trailing backslash yields an empty name.
            if (input.Contains(@"\"))
            {
                int indexOfWhack = input.LastIndexOf(@"\") + 1;
                return input.Substring(indexOfWhack, input.Length - indexOfWhack);
            }
            else
            {
                return input;
            }
        }

        #endregion

        #region ConfigFile

        /// <summary>
        /// 初始化是否删除文件的配置
        /// </summary>
        private static bool IsDeleteFile()
        {
            // OpenExeConfiguration takes the assembly path and reads the matching ".config" file
            // beside it. When the assembly itself is absent, deletion stays enabled.
            var configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JALREVAN.WsJalrevanG10.dll");
            if (!File.Exists(configFile))
            {
                return true;
            }
            try
            {
                var configuration = ConfigurationManager.OpenExeConfiguration(configFile);
                if (!configuration.AppSettings.Settings.AllKeys.Contains("IsDelete"))
                {
                    return true;
                }
                // A missing key, an empty value and a config that fails to load all leave deletion
                // enabled. Only an explicit value that parses as false, or any value that does not
                // parse as a boolean, disables it.
                if (string.IsNullOrEmpty(configuration.AppSettings.Settings["IsDelete"].Value))
                {
                    return true;
                }
                try
                {
                    return Convert.ToBoolean(configuration.AppSettings.Settings["IsDelete"].Value);    
                }
                catch (Exception)
                {
                    
                    // An unparseable value such as "yes" disables deletion, unlike the other
                    // fallbacks, which enable it.
                    return false;
                }
                
            }
            catch (ConfigurationErrorsException)
            {
                AppLogger.LogError("[IsDeleteFile] Load JALREVAN.WsJalrevanG10.dll.config failed.");
                return true;
            }
            catch (Exception ex)
            {
                AppLogger.LogErrorWithException("[IsDeleteFile] Load JALREVAN.WsJalrevanG10.dll.config failed. message=", ex);
                return true;
            }
        }

        /// <summary>
        /// Leaves the default of 1 GB when the assembly, the key or the value is missing, and
        /// returns early in those cases.
        /// </summary>
        private static void InitialDiskSpaceThresholdValue()
        {
            var configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JALREVAN.WsJalrevanG10.dll");
            if (!File.Exists(configFile))
            {
                return;
            }
            try
            {
                var configuration = ConfigurationManager.OpenExeConfiguration(configFile);
                if (!configuration.AppSettings.Settings.AllKeys.Contains("DiskSpaceThresholdValue"))
                {
                    return ;
                }
                if (string.IsNullOrEmpty(configuration.AppSettings.Settings["DiskSpaceThresholdValue"].Value))
                {
                    return ;
                }
                // The parse result is ignored. On failure TryParse sets the field to 0, and the
                // check below then raises it back to 1.
                Double.TryParse(configuration.AppSettings.Settings["DiskSpaceThresholdValue"].Value, out _diskSpaceThresholdValue);

            }
            catch (ConfigurationErrorsException)
            {
                AppLogger.LogError("[InitialDiskSpaceThresholdValue] Load JALREVAN.WsJalrevanG10.dll.config failed.");
            }
            catch (Exception ex)
            {
                AppLogger.LogErrorWithException("[InitialDiskSpaceThresholdValue] Load JALREVAN.WsJalrevanG10.dll.config failed.message=", ex);
            }

            // Enforces a 1 GB floor after a parse or load failure. Example: "0.5" or "abc" both
            // end as 1, while "5" keeps 5 GB.
            if (_diskSpaceThresholdValue < 1)
            {
                _diskSpaceThresholdValue = 1;
            }
            
        }
        #endregion

        #endregion Internel
    }
}
