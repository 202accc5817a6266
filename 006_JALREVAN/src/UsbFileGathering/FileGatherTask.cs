/*
 * Scans a USB device's MISC, GPS, DCIM and GPX folders under destinationPath and builds the list
 * of files to gather. OnInitialize gives each file a DestinationOptions category, which
 * FileHandlerFactory turns into a handler. It also links each media or log file to its .meta.xml
 * and .gpx companions through Dependencies. PrepareGather backs up the host's metas.data and then
 * runs a disk check. FinishGather deletes metas.data from the device only when nothing failed and
 * no sharing violation was counted. The pendingFiles, failedFiles, sharingViolationCount,
 * destinationPath and destDirPaths fields are used here but not declared in this class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace UsbFileGathering {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using BwcGathering;
    using FileGathering.Models;
    using IoErrorMapping;
    using FileGathering;
    using FileOperations;
    
    
    /// <summary>
    /// 数据文件采集类
    /// </summary>
    internal class FileGatherTask : GatherTaskBase {
        
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="alarmFirDle"></param>
        /// <param name="friendlyAddr"></param> 
        /// <param name="addrType"></param> 
        /// <param name="writeResultCallBack"></param>
        /// <param name="childTaskReset"></param>
        /// <param name="cts"></param>
        /// <param name="isL10"></param>
        internal FileGatherTask(string alarmFirDle, string friendlyAddr, string addrType, Func<JALREVAN.WsJalrevanG10.Commom.GatherDataResult, int> writeResultCallBack, ManualResetEvent childTaskReset, CancellationToken cts, bool isL10)
            : base(alarmFirDle, friendlyAddr, addrType, writeResultCallBack, childTaskReset, cts, isL10) {
        }
        
        /// <summary>
        /// pendingFiles is cleared first, and the new list is built locally and assigned only at
        /// the end.
        /// </summary>
        public override void OnInitialize() {
            pendingFiles.Clear();
            List<GatherItem> gatherTasks = new List<GatherItem>();
            // 读取MISC文件夹中的metas.data文件
            List<JALREVAN.WsJalrevanG10.Commom.FileDetail> tempMiscFiles = JALREVAN.WsJalrevanG10.Commom.FileOperateEx.GetFilesEx(destinationPath, "MISC");
            // Any MISC file whose name contains metas.data, in any case, becomes a Metas item.
            // These items are added first.
            gatherTasks.AddRange(BuildFileItems(tempMiscFiles, DestinationOptions.Metas, o => Path.GetFileName(o).ToLower().Contains("metas.data")));

            // apTask refers to the same list as gatherTasks, not a copy, so everything added
            // through either name ends up in one list.
            List<GatherItem> apTask = gatherTasks;
            List<JALREVAN.WsJalrevanG10.Commom.FileDetail> tempGpsFiles = JALREVAN.WsJalrevanG10.Commom.FileOperateEx.GetFilesEx(destinationPath, "GPS");
            apTask.AddRange(BuildFileItems(tempGpsFiles, DestinationOptions.Gps, o => Path.GetExtension(o).ToLower() == ".gps"));

            // 读取DCIM文件夹中文件：photo，video，audio
            var temp = JALREVAN.WsJalrevanG10.Commom.FileOperateEx.GetFilesEx(destinationPath, "DCIM");
            // DCIM companion files. They reach the gather list only through the Dependencies of a
            // media item.
            IList<GatherItem> caTasks = BuildFileItems(temp, DestinationOptions.MetaXml, o => o.ToLower().EndsWith(".meta.xml")); // 元数据文件
            IList<GatherItem> saTasks = BuildFileItems(temp, DestinationOptions.Gpx, o => o.ToLower().EndsWith(".gpx")); // GPX文件
            // Matches DCIM files outside any \audio\, \photo\ or \video\ folder. Thumbnails, paths
            // containing "keys", .der files, info.dat files and companion files are left out.
            IList<GatherItem> mbTasks = BuildFileItems(temp, DestinationOptions.Media, o => {
                bool inMediaDir = o.ToLower().Contains("\\audio\\") || o.ToLower().Contains("\\photo\\") || o.ToLower().Contains("\\video\\");
                bool excluded = o.ToLower().Contains("thumbnail") || o.ToLower().Contains("keys") || o.ToLower().EndsWith(".der") || o.ToLower().EndsWith("info.dat");
                bool isAttached = o.ToLower().EndsWith(".gpx") || o.ToLower().EndsWith(".meta.xml");
                return !inMediaDir && !excluded && !isAttached;
            }); // 媒体目录以外的文件
            foreach (GatherItem tempTask in mbTasks) {
                tempTask.Dependencies = new List<GatherItem>(); // 初始化依赖项的List

                // 获取文件名外部（无后缀名）
                string fileName = tempTask.Detail.SourceFile.Contains(".")
                    ? tempTask.Detail.SourceFile.Substring(0, tempTask.Detail.SourceFile.IndexOf('.'))
                    : tempTask.Detail.SourceFile;

                // A name that starts with a dot gives an empty base name, and that file is not
                // added to apTask at all.
                if (string.IsNullOrWhiteSpace(fileName) == false) {
                    // Matching is by substring and takes the first hit in caTasks order, so VID001
                    // would also match VID0010.meta.xml if that file came first.
                    GatherItem metaFiles = caTasks.FirstOrDefault(o => o.Detail.SourceFile.Contains(fileName));
                    if (metaFiles != null) {
                        // The flag is set on the shared companion object, so one companion can be
                        // linked to several media files.
                        metaFiles.IsDependency = true;
                        tempTask.Dependencies.Add(metaFiles);
                    }

                    GatherItem gpxFiles = saTasks.FirstOrDefault(o => o.Detail.SourceFile.Contains(fileName));
                    if (gpxFiles != null) {
                        gpxFiles.IsDependency = true;
                        tempTask.Dependencies.Add(gpxFiles);
                    }

                    apTask.Add(tempTask);
                }

            }

            // Uses the same filter as above but requires a media folder. The two sets do not
            // overlap, and together they cover every DCIM file that is neither excluded nor a
            // companion.
            IList<GatherItem> mbTasksAll = BuildFileItems(temp, DestinationOptions.Media, o => {
                bool inMediaDir = o.ToLower().Contains("\\audio\\") || o.ToLower().Contains("\\photo\\") || o.ToLower().Contains("\\video\\");
                bool excluded = o.ToLower().Contains("thumbnail") || o.ToLower().Contains("keys") || o.ToLower().EndsWith(".der") || o.ToLower().EndsWith("info.dat");
                bool isAttached = o.ToLower().EndsWith(".gpx") || o.ToLower().EndsWith(".meta.xml");
                return inMediaDir && !excluded && !isAttached;
            }); // 录像、照片及音频文件
            foreach (GatherItem tempTask in mbTasksAll) {
                tempTask.Dependencies = new List<GatherItem>(); // 初始化依赖项的List

                // 获取文件名外部（无后缀名）
                string fileName = tempTask.Detail.SourceFile.Contains(".")
                    ? tempTask.Detail.SourceFile.Substring(0, tempTask.Detail.SourceFile.IndexOf('.'))
                    : tempTask.Detail.SourceFile;

                if (string.IsNullOrWhiteSpace(fileName) == false) {
                    GatherItem metaFiles = caTasks.FirstOrDefault(o => o.Detail.SourceFile.Contains(fileName));
                    if (metaFiles != null) {
                        metaFiles.IsDependency = true;
                        tempTask.Dependencies.Add(metaFiles);
                    }

                    GatherItem gpxFiles = saTasks.FirstOrDefault(o => o.Detail.SourceFile.Contains(fileName));
                    if (gpxFiles != null) {
                        gpxFiles.IsDependency = true;
                        tempTask.Dependencies.Add(gpxFiles);
                    }

                    apTask.Add(tempTask);
                }
            }

            // 获取GPX文件
            apTask.AddRange(BuildFileItems(JALREVAN.WsJalrevanG10.Commom.FileOperateEx.GetFilesEx(destinationPath, "GPX"), DestinationOptions.Gpx, o => Path.GetExtension(o).ToLower() == ".gpx"));

            // 获取Log文件
            IList<GatherItem> logMetaTasks = BuildFileItems(tempMiscFiles, DestinationOptions.MetaXml, o => o.ToLower().EndsWith(".meta.xml")); // Log文件的元数据文件
            // Matches log files in MISC: names that start with "log" and do not end in .meta.xml.
            IList<GatherItem> logTasks = BuildFileItems(tempMiscFiles, DestinationOptions.Log, o => {
                string name = Path.GetFileName(o).ToLower();
                return name.StartsWith("log") && !name.EndsWith(".meta.xml");
            }); // Log文件
            foreach (GatherItem tempTask in logTasks)
            {
                tempTask.Dependencies = new List<GatherItem>(); // 初始化依赖项的List

                // 获取文件名外部（无后缀名）
                string fileName = tempTask.Detail.SourceFile.Contains(".")
                    ? tempTask.Detail.SourceFile.Substring(0, tempTask.Detail.SourceFile.IndexOf('.'))
                    : tempTask.Detail.SourceFile;

                if (string.IsNullOrWhiteSpace(fileName) == false)
                {
                    // Log files look for their companion only among the .meta.xml files in MISC,
                    // not in DCIM.
                    GatherItem logMetaFiles = logMetaTasks.FirstOrDefault(o => o.Detail.SourceFile.Contains(fileName));
                    if (logMetaFiles != null)
                    {
                        logMetaFiles.IsDependency = true;
                        tempTask.Dependencies.Add(logMetaFiles);
                    }

                    apTask.Add(tempTask);
                }
            }

            // 读取MISC文件夹中文件：timespan
            apTask.AddRange(BuildFileItems(tempMiscFiles, DestinationOptions.Log, o => {
                // Matches timespan*.txt files, which are gathered as Log items with no
                // dependencies.
                string name = Path.GetFileName(o).ToLower();
                return name.StartsWith("timespan") && name.EndsWith(".txt");
            })); // timespan file

            pendingFiles = apTask;
        }

        /// <summary>
        /// The backup runs before the disk check.
        /// </summary>
        protected override void PrepareGather() {
            // 1，备份metas文件
            BackupMetasData();

            // 2，必要时检查磁盘
            RunCheckDiskIfNeeded();
        }

        /// <summary>
        /// 备份metas文件
        /// </summary>
        private void BackupMetasData() {
            // If there are no destination directories, there is nothing to back up.
            if (destDirPaths == null || destDirPaths.Count == 0) {
                return;
            }

            List<string> disks = destDirPaths.ToList();

            disks.ForEach(BackupMetasDataIn);
        }

        /// <summary>
        /// 将目录中的MISC\metas.data按时间戳备份到MetasBack目录
        /// </summary>
        /// <param name="dirPath"></param>
        private static void BackupMetasDataIn(string dirPath) {
            // If dirPath is missing, it is created, and no backup is made because metas.data
            // cannot exist there yet.
            if (!Directory.Exists(dirPath)) {
                Directory.CreateDirectory(dirPath);
            }

            string metasFile = Path.Combine(dirPath, "MISC", "metas.data");
            string backupDir = Path.Combine(dirPath, "MetasBack");
            if (File.Exists(metasFile)) {
                if (!Directory.Exists(backupDir)) {
                    Directory.CreateDirectory(backupDir);
                }

                // The backup name starts with a yyyyMMddHHmmss timestamp. Two backups made in the
                // same second get the same name, and File.Copy without the overwrite argument then
                // throws IOException.
                string backupFile = Path.Combine(backupDir, string.Format("{0}_metas.data", DateTime.Now.ToString("yyyyMMddHHmmss")));
                File.Copy(metasFile, backupFile);
            }
        }

        protected override void FinishGather() {
            // The device's metas.data is kept if any file failed.
            if (failedFiles == null || failedFiles.Count == 0) {
                // It is also kept when nothing was pending or when a sharing violation occurred.
                if (pendingFiles == null || pendingFiles.Count == 0 || sharingViolationCount > 0) {
                    return;
                }

                IList<GatherItem> tempList = pendingFiles;

                // Only the first pending item whose source name contains metas.data is deleted.
                GatherItem metasTask = tempList.FirstOrDefault<GatherItem>(o => o.Detail.SourceFile.ToLower().Contains("metas.data"));
                if (metasTask == null || string.IsNullOrEmpty(metasTask.Detail.SourceFile)) {
                    return;
                }
                // 删除文件
                try {
                    // The file is deleted under the same root that OnInitialize scanned, which is
                    // the device.
                    JALREVAN.WsJalrevanG10.Commom.FileOperateEx.DeleteFileEx_Test(destinationPath, metasTask.Detail.RelativePath);
                }
                catch (IOException ex) {
                    // IOException is converted with the Delete context, as in
                    // UsbFileHandler.ValidateFile.
                    throw IoErrorConverter.ConvertIoException(DeviceContext.Delete, ex);
                }
            }
        }
    }

} // end of namespace UsbFileGathering
