/*
 * Copies a list of gather items, each possibly carrying meta items, from a source device to
 * destination folders, and tracks which items fail. GatherFiles drives a run in order: the
 * subclass's PrepareGather, the copy loop in GatherAllFiles, then the subclass's FinishGather. For
 * each item the loop gathers and validates through handlers from FileHandlerFactory, and reports
 * progress through the callback. It blocks on the pause event and stops on cancellation. Outcomes
 * are sorted by the Is* state predicates into four cases: report, validate, stop the loop, or
 * count toward a limit of five file-access failures. Any failed item lands in the shared
 * failedFiles list, whose size becomes the run's result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using JALREVAN.WsJalrevanG10.Commom;
using FileOperations;
using FileGathering.Models;
using FileGathering;
using FileHandlerFactories;
using Logging;

namespace BwcGathering
{
    // Aliased here: GALTANEX.DeviceService holds a namespace of the same name.
    using AppLogger = Logging.AppLogger;

    /// <summary>
    /// Abstract base; subclasses supply PrepareGather and FinishGather. The counters and lists are
    /// instance state. Only sharingViolationCount is reset when a loop starts, and failedCount is
    /// reset only when the loop stops for an inaccessible device or a rejected report.
    /// </summary>
    internal abstract class GatherTaskBase
    {
        #region private field
        //open file error
        private int openFileErrorCount = 0;

        private int sharingErrorCount = 0;

        ////Failed Num
        private int failedCount = 0;

        ////file copied is less than dest file
        private bool isCopiedLessThanDest = false;

        ////disk is ready or not
        private bool diskReady = true;
        /// <summary>
        /// FilePath share file , need move step
        /// </summary>
        protected int sharingViolationCount = 0;

        /// <summary>
        /// diskDrive from scanner Tool
        /// </summary>
        protected string destinationPath = string.Empty;

        /// <summary>
        /// BWC data files
        /// </summary>
        protected IList<GatherItem> pendingFiles;

        /// <summary>
        /// record copied failed list
        /// </summary>
        protected IList<GatherItem> failedFiles;

        /// <summary>
        /// delegate message
        /// </summary>
        private Func<GatherDataResult, int> messageCallback;

        /// <summary>
        /// run the pause controller
        /// </summary>
        private ManualResetEvent pauseEvent;

        /// <summary>
        /// cancel gather process tool
        /// </summary>
        private CancellationToken cancellationToken;

        /// <summary>
        /// Destination File Path list
        /// </summary>
        protected IList<string> destDirPaths;
        
        /// <summary>
        /// device drive
        /// </summary>
        private string deviceDrive;

        /// <summary>
        /// output the detail log file 
        /// if copy file failed
        /// false : not output detail log file
        /// true : output detail log file  
        /// </summary>
        private bool outputFailedDetail;

        /// <summary>
        /// Static, so every instance shares one cached folder path. TempPath fills it lazily on
        /// first read.
        /// </summary>
        private static string tempPath = null;

        #endregion

        #region protected method

        /// <summary>
        ///  analyzer param
        /// </summary>
        protected abstract void PrepareGather();

        /// <summary>
        /// build GatherBWCData
        /// </summary>
        protected abstract void FinishGather();

        #endregion

        #region construction method

        /// <summary>
        /// Stores the arguments and resolves the destination folders. The constructor throws
        /// ArgumentException when a non-empty destPath yields no usable folder. A null or empty
        /// destPath leaves destDirPaths null instead.
        /// </summary>
        internal GatherTaskBase(string diskDrive, string devDrv, string destPath, Func<GatherDataResult,int> msgREDelegate, ManualResetEvent mreControl, CancellationToken cts, bool outputFailedDetail)
        {
            // The diskDrive argument becomes destinationPath. FileHandlerFactory receives it for
            // every handler, and CanDeviceReadAndWrite copies its probe file there.
            destinationPath = diskDrive;
            messageCallback = msgREDelegate;
            // GatherAllFiles waits on this event before each item, so resetting it pauses the run
            // between files, not in the middle of a copy.
            pauseEvent = mreControl;
            cancellationToken = cts;
            deviceDrive = devDrv;

            // Must follow the deviceDrive assignment, because GetDestDirPaths appends deviceDrive
            // to every destination entry.
            destDirPaths = GetDestDirPaths(destPath);
            pendingFiles = new List<GatherItem>();
            // AddFailedFile adds to this list without a null check, so it has to exist before any
            // gather starts.
            failedFiles = new List<GatherItem>();
            isCopiedLessThanDest = false;
            this.outputFailedDetail = outputFailedDetail;
        }

        #endregion

        #region public method

        /// <summary>
        /// Empty by default; a subclass may override it with its own setup.
        /// </summary>
        public virtual void OnInitialize()
        {
        }

        /// <summary>
        ///  get GatherBWCData data
        /// </summary>
        internal IList<GatherItem> GetPendingFiles()
        {
            // Returns the field itself rather than a copy, so a caller sees and can change the
            // same list the loop walks.
            return pendingFiles;
        }

        /// <summary>
        /// gather data 
        /// </summary>
        internal int GatherFiles()
        {
            // The order matters: PrepareGather runs before the loop and FinishGather after it. A
            // "disk full" exception from GatherAllFiles escapes from here, so FinishGather and the
            // failure summary are skipped in that case.
            PrepareGather();

            GatherAllFiles();
            FinishGather();
            if (failedFiles != null && failedFiles.Count > 0)
            {
                foreach (var item in failedFiles)
                {
                    AppLogger.LogWarning(string.Format("[GatherBWCData] failed to gather file:{0} from device:{1}",item.GetFileDetail().SourceFile,deviceDrive));
                }

                // failedCount counts file-access failures across the whole loop, and a successful
                // file does not reset it. For example, if two files are denied and the destination
                // still accepts the probe file, the method returns 0 even though failedFiles holds
                // two items.
                if (failedCount > 0 && failedCount < 5  && CanDeviceReadAndWrite())
                {
                    AppLogger.LogWarning(string.Format("[GatherBWCData] Evidence from device {0} gather successed, but some file have no permission to delete", deviceDrive));
                    return 0;
                }
                // Reached when five or more access failures occurred, or when the loop ended on a
                // report or device failure (both set failedCount to 0), or when the probe fails.
                return failedFiles.Count;
            }

            return 0;
        }
        #endregion

        #region private method

        #region TempPath property
        private static string TempPath
        {
            get
            {
                // On first use the folder is placed under the application's base directory.
                if(string.IsNullOrWhiteSpace(tempPath))
                {
                    tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                }
               
                try
                {
                    // Existence is checked on every read, so a deleted folder is recreated. If
                    // creation fails, only a log entry is written and the path is still returned.
                    // The caller's write then fails, and CanDeviceReadAndWrite turns that into
                    // false.
                    if(!Directory.Exists(tempPath))
                    {
                        Directory.CreateDirectory(tempPath);
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.LogErrorWithException(string.Format(" create TempPath directory: {0} failed",tempPath),ex);
                }

                return tempPath;
            }
        }
        #endregion

        #region  tool method

        /// <summary>
        /// check source device can be accessed 
        /// </summary>
        private bool CanDeviceReadAndWrite()
        {
            // Probes the destination by writing a small text file into TempPath and copying it to
            // destinationPath with CopyDataToUSBDisk. On success the copied file is deleted from
            // destinationPath. The method returns the copy result, and any exception gives false.
            try
            {
                // The name is deviceDrive plus a timestamp with millisecond precision, so only
                // probes made in the same millisecond for the same device would share a name.
                string fileName = this.deviceDrive + DateTime.Now.ToString("_yyyyMMddHHmmssfff") + ".txt";
                string tempFilePath = Path.Combine(TempPath, fileName); 

                File.WriteAllText(tempFilePath, fileName);

                var result =  FileOperateEx.CopyDataToUSBDisk(this.destinationPath, tempFilePath, fileName);
                if(result == true)
                {
                    FileOperateEx.DeleteFileEx(this.destinationPath, fileName);
                }

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.LogErrorWithException(string.Format("[CanDeviceReadAndWrite] Verify that the device:{0} is readable and writable failed",deviceDrive),ex);
                return false;
            }
        }
  
        /// <summary>
        /// whether the disk is still ready
        /// </summary>
        internal bool IsDiskReady()
        {
            // AddFailedFile sets diskReady to false once the source disk is found not ready.
            // Nothing in this class sets it back to true.
            return diskReady;
        }

        private void GatherAllFiles()
        {
            // start to gather fileData
            if (pendingFiles == null || pendingFiles.Count == 0)
            {
                return;
            }

            // TryGatherFile and TryValidateFile increment this protected counter on status codes
            // 32 and 33. It starts from zero on each loop so subclasses read per-run totals.
            sharingViolationCount = 0;

            // 操作次数记录
            int num = 0;
            // count is the progress denominator. With 4 items, the third item (num 2) is gathered
            // with progress 0.5 and, on success, reported at 0.75.
            int count = pendingFiles.Count;

            foreach (GatherItem item in pendingFiles)
            {
                this.pauseEvent.WaitOne();
                try
                {
                    // The OperationCanceledException is caught only to leave the loop quietly. The
                    // remaining items are neither gathered nor added to failedFiles, and
                    // GatherFiles still runs FinishGather.
                    this.cancellationToken.ThrowIfCancellationRequested();
                }
                catch (Exception)
                {
                    AppLogger.LogInfo(string.Format("[GatherALLBWCData]Cancel copy data:{0}", item.GetFileDetail().SourceFile));
                    break;
                }

                GatherFileState result = this.GatherFileWithMetas(item, (double)num / (double)count);

                num++;
                // Only the three completed-gather states get a progress report carrying the item's
                // RealDestPath. A non-zero callback result marks the item failed and stops the
                // run. Because failedCount is set to 0 here, GatherFiles then returns
                // failedFiles.Count instead of 0.
                if (IsSuccessed(result) == true && IsMetasGathered(result) == true)
                {
                    int num2 = this.ReportResult(new GatherDataResult((double)num / (double)count, item.RealDestPath, null));
                    if (num2 != 0)
                    {
                        this.AddFailedFile(item);
                        result = GatherFileState.ReportToIDSFailed;
                        AppLogger.LogInfo(string.Format("[StartGatheringBWCData] report failed:{0}", item.GetFileDetail().SourceFile));
                        this.failedCount = 0;
                        break;
                    }
                }
                // When the gather fully completed, the validation outcome replaces the gather
                // outcome. For FileCopiedIsLessThanDestFile, or FileCopiedIsEmpty when
                // outputFailedDetail is false, validation still runs, but the original state is
                // kept.
                if (IsMayByWarningState(result))
                {
                    if (IsMetasGathered(result) == true)
                    {
                        result = this.ValidateFileWithMetas(item);
                    }
                    else
                    {
                        this.ValidateFileWithMetas(item);
                    }
                }

                // A device-level state ends the whole loop, including a ReportToIDSFailed state
                // produced for a meta item inside GatherFileWithMetas.
                if (IsDeviceCanNotBeAccessed(result))
                {
                    // No destination has room: raised as GatherTask expects it, which reports the
                    // lack of disk space.
                    if (result == GatherFileState.DiskFull)
                    {
                        // Throwing here leaves GatherFiles before FinishGather and before its
                        // failed-file summary.
                        throw new InvalidOperationException("disk full");
                    }

                    this.failedCount = 0;
                    break;
                }

                // Every state accepted by IsFileFailed belongs to exactly one of
                // IsDeviceCanNotBeAccessed or IsFileAccessException. The per-file ones count
                // toward the limit, so the fifth access failure anywhere in the list stops the
                // loop with failedCount at 5.
                if (IsFileAccessException(result))
                {
                    this.failedCount = this.failedCount + 1;
                    if(failedCount >= 5)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the item's meta items in list order before the item itself. The first failed
        /// meta stops the process and its state is returned without gathering the main file. A
        /// successful meta's destination is reported with the same progress value. A rejected
        /// report adds that meta to failedFiles, returns ReportToIDSFailed and skips the main file.
        /// </summary>
        private GatherFileState GatherFileWithMetas(GatherItem gatherItem, double progress)
        {
            GatherFileState result = GatherFileState.FileCopyFailed;
            bool flag = true;
            if (gatherItem.GetMetaItems() != null && gatherItem.GetMetaItems().Count > 0)
            {
                // ToList takes a snapshot, so the loop is not tied to the item's own meta
                // collection.
                var metas = gatherItem.GetMetaItems().ToList<GatherItem>();
                foreach (GatherItem item in metas)
                {
                    result = this.GatherSingleFile(item);

                    if (IsFileFailed(result))
                    {
                        flag = false;
                        break;
                    }

                    // A meta state that is neither failed nor fully gathered, such as
                    // FileCopiedIsLessThanDestFile, leaves flag true without a report, and the
                    // next meta proceeds.
                    if (IsSuccessed(result) == true && IsMetasGathered(result) == true)
                    {
                        flag = this.ReportResult(new GatherDataResult(progress, item.RealDestPath, null)) == 0;
                    }

                    if (!flag)
                    {
                        this.AddFailedFile(item);
                        result = GatherFileState.ReportToIDSFailed;
                        AppLogger.LogInfo(string.Format("[StartGatheringBWCData] report failed:{0}", item.GetFileDetail().SourceFile));
                        break;
                    }
                }
            }
            else
            {
                flag = true;
            }

            // With no metas, or all metas accepted, the main file's state replaces the
            // FileCopyFailed default.
            if (flag)
            {
                result = this.GatherSingleFile(gatherItem);
            }

            return result;
        }

        /// <summary>
        /// Get ArchiveData
        /// </summary>
        /// <param name="udoGatheredArchiveParam"></param>
        private GatherFileState GatherSingleFile(GatherItem udoGatheredArchiveParam)
        {
            // A null item yields GatherFileInfoIsEmpty, which IsFileFailed and
            // IsFileAccessException both count. The item is not added to failedFiles.
            if (udoGatheredArchiveParam == null)
            {
                return JALREVAN.WsJalrevanG10.Commom.GatherFileState.GatherFileInfoIsEmpty;
            }

            var ksGatherFileState = this.TryGatherFile(udoGatheredArchiveParam);

            // The overlap of IsSuccessed and IsFileFailed is ten states: access denied, file or
            // path missing, wrong disk, corrupted, sharing or lock violation, IO exception, and
            // the two metas-data failures. Those states send an error report with progress -1, the
            // source path and any caught exception. The callback's return value is ignored here.
            if (IsSuccessed(ksGatherFileState.Item1) == true && IsFileFailed(ksGatherFileState.Item1))
            {
                this.ReportResult(new GatherDataResult(-1, udoGatheredArchiveParam.SourcePath(), ksGatherFileState.Item2));
            }

            return ksGatherFileState.Item1;
        }

        /// <summary>
        /// invoke provide service message
        /// </summary>
        /// <param name="result"></param>
        private int ReportResult(GatherDataResult result)
        {
            // Without a callback every report counts as accepted.
            if (messageCallback != null)
            {
                return messageCallback(result);
            }
            return 0;
        }

        /// <summary>
        ///  get file data without
        /// </summary>
        /// <param name="udoGatheredArchiveParam"></param>
        private Tuple<GatherFileState, Exception> TryGatherFile(GatherItem udoGatheredArchiveParam)
        {
            // The loop body runs at most once: a normal return breaks out, and each catch raises
            // num to 1, so continue ends it. Exceptions of other types propagate to the caller.
            int num = 0;
            Exception exHidden = null;
            GatherFileState state = GatherFileState.FileCopyFailed;
            while (num < 1)
            {
                try
                {
                    state = FileHandlerFactory.CreateHandler(udoGatheredArchiveParam.Kind(), this.destinationPath).GatherFile(udoGatheredArchiveParam);
                }
                catch (InvalidOperationException op)
                {
                    ++num;
                    // The message is compared in lower case, so any casing of "disk full" maps to
                    // DiskFull. Any other InvalidOperationException leaves the FileCopyFailed
                    // default and no exception is returned.
                    if (op.Message.ToLower().Equals("disk full"))
                    {
                        state = GatherFileState.DiskFull;
                    }
                    continue;
                }
                catch (FileOperationException umErrorInfoException)
                {
                    AppLogger.LogError(string.Format("[GatherBWCData] file {0}  Error Code:{1}", udoGatheredArchiveParam.GetFileDetail().FileName, umErrorInfoException.GetStatusCode().ToString()));
                    exHidden = umErrorInfoException;
                    ++num;
                    switch (umErrorInfoException.GetStatusCode())
                    {
                        case 2:
                            state = GatherFileState.FileNotExists;
                            break;
                        case 3:
                            state = GatherFileState.PathNotExists;
                            break;
                        case 5:
                            state = GatherFileState.FileAccessDenied;
                            break;
                        case 1392:
                            this.openFileErrorCount++;
                            state = GatherFileState.FileCorrupted;
                            break;
                        case 32:
                            this.sharingViolationCount++;
                            state = GatherFileState.FileSharingViolation;
                            break;
                        case 33:
                            this.sharingViolationCount++;
                            state = GatherFileState.FileLockViolation;
                            break;
                        case 34:
                            state = GatherFileState.ErrorWrongDisk;
                            break;
                        default:
                            // Unlisted status codes become FileCopyFailedIOException, which is
                            // still in the reported overlap described above.
                            state = JALREVAN.WsJalrevanG10.Commom.GatherFileState.FileCopyFailedIOException;
                            break;
                    }

                    continue;
                }
                break;
            }

            // A caught exception or a failed state puts the item in failedFiles. Only a
            // FileOperationException is handed back in Item2; otherwise Item2 is null.
            if (num >= 1 || IsFileFailed(state))
            {
                AddFailedFile(udoGatheredArchiveParam);
                return Tuple.Create<JALREVAN.WsJalrevanG10.Commom.GatherFileState, Exception>(state, exHidden);
            }

            return Tuple.Create<JALREVAN.WsJalrevanG10.Commom.GatherFileState, Exception>(state, null);
        }

        /// <summary>
        /// The final state for copy eventArchive data
        /// </summary>
        /// <param name="gatherItem"></param>
        private JALREVAN.WsJalrevanG10.Commom.GatherFileState ValidateFileWithMetas(GatherItem gatherItem)
        {
            // Validates the main file first, then its meta items in reverse order. For metas A and
            // B the order is main, B, A. The first failed state is returned. If nothing fails, the
            // state of the last file validated is returned: the first meta, or the main file when
            // there are no metas.
            GatherFileState result = this.ValidateSingleFile(gatherItem);
            if (IsMayByWarningState(result) == false && IsFileFailed(result))
            {
                return result;
            }

            if (gatherItem.GetMetaItems() != null && gatherItem.GetMetaItems().Count > 0)
            {
                // Reverse works on the ToList copy, so the item's own meta order is left
                // unchanged.
                var events = gatherItem.GetMetaItems().ToList<GatherItem>();
                events.Reverse();
                foreach (GatherItem item in events)
                {
                    result = this.ValidateSingleFile(item);
                    if (IsMayByWarningState(result) == false && IsFileFailed(result))
                    {
                        break;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Follows the same reporting rule as GatherSingleFile, but for the validation outcome.
        /// </summary>
        private GatherFileState ValidateSingleFile(GatherItem udoGatheredArchiveParam)
        {
            var ksGatherFileState = this.TryValidateFile(udoGatheredArchiveParam);

            if (IsSuccessed(ksGatherFileState.Item1) == true && IsFileFailed(ksGatherFileState.Item1))
            {
                this.ReportResult(new GatherDataResult(-1, udoGatheredArchiveParam.SourcePath(), ksGatherFileState.Item2));
            }

            return ksGatherFileState.Item1;
        }

        /// <summary>
        /// Creates the handler outside the try, so a failure inside CreateHandler propagates. A
        /// non-"disk full" InvalidOperationException leaves the FileDeleteFailed default. Status
        /// codes map exactly as in TryGatherFile, but are logged at info level.
        /// </summary>
        private Tuple<GatherFileState, Exception> TryValidateFile(GatherItem udoGatheredArchiveParam)
        {
            IFileGatherer ckgGatherExecutor = FileHandlerFactory.CreateHandler(udoGatheredArchiveParam.Kind(), this.destinationPath);
            int num = 0;
            Exception exHidden= null;
            GatherFileState state = GatherFileState.FileDeleteFailed;
            while (num < 1)
            {
                try
                {
                    state = ckgGatherExecutor.ValidateFile(udoGatheredArchiveParam);
                }
                catch (InvalidOperationException op)
                {
                    ++num;
                    if (op.Message.ToLower().Equals("disk full"))
                    {
                        state = GatherFileState.DiskFull;
                    }
                    continue;
                }
                catch (FileOperationException umErrorInfoException)
                {
                    AppLogger.LogInfo(string.Format("[GatherBWCData] file {0}  Error Code:{1}", udoGatheredArchiveParam.GetFileDetail().FileName, umErrorInfoException.GetStatusCode().ToString()));
                    exHidden = umErrorInfoException;
                    ++num;
                    switch (umErrorInfoException.GetStatusCode())
                    {
                        case 2:
                            state = GatherFileState.FileNotExists;
                            break;
                        case 3:
                            state = GatherFileState.PathNotExists;
                            break;
                        case 5:
                            state = GatherFileState.FileAccessDenied;
                            break;
                        case 1392:
                            this.openFileErrorCount++;
                            state = GatherFileState.FileCorrupted;
                            break;
                        case 32:
                            this.sharingViolationCount++;
                            state = GatherFileState.FileSharingViolation;
                            break;
                        case 33:
                            this.sharingViolationCount++;
                            state = GatherFileState.FileLockViolation;
                            break;
                        case 34:
                            state = GatherFileState.ErrorWrongDisk;
                            break;
                        default:
                            state = JALREVAN.WsJalrevanG10.Commom.GatherFileState.FileCopyFailedIOException;
                            break;
                    }

                    continue;
                }
                break;
            }
            // The failure rule is the same as in TryGatherFile: an exception or failed state adds
            // the item, and only FileOperationException is returned.
            if (num >= 1 || IsFileFailed(state))
            {
                AddFailedFile(udoGatheredArchiveParam);
                return Tuple.Create<GatherFileState, Exception>(state, exHidden);
            }

            return Tuple.Create<GatherFileState, Exception>(state, null);
        }

        /// <summary>
        /// The source disk is queried only while diskReady is still true, so after the first
        /// not-ready result no further checks are made. The item is added in every case.
        /// </summary>
        private void AddFailedFile(GatherItem udoGatheredArchiveParam)
        {
            if (this.diskReady)
            {
                this.diskReady = DiskHelper.IsDiskReady(udoGatheredArchiveParam.SourcePath());
            }
            this.failedFiles.Add(udoGatheredArchiveParam);
        }



        /// <summary>
        /// GetGatherParams 
        /// </summary>
        /// <param name="fileDetails"></param>
        /// <param name="destinationOptions"></param>
        /// <param name="fileFilter"></param>
        internal IList<GatherItem> BuildFileItems(IList<FileDetail> fileDetails, DestinationOptions destinationOptions, Func<string, bool> fileFilter)
        {
            IList<GatherItem> result = new List<GatherItem>();
            GatherItem gatherItem;
            foreach (FileDetail item in fileDetails)
            {
                if (fileFilter(item.SourceFile))
                {
                    gatherItem = new GatherItem();
                    gatherItem.SetDestinationOptions(destinationOptions);
                    gatherItem.SetFileDetail(item);
                    gatherItem.SetDestDirPaths(destDirPaths);
                    result.Add(gatherItem);
                }
            }
            return result;
        }

        /// <summary>
        /// run check disk command
        /// </summary>
        internal void RunCheckDiskIfNeeded()
        {
            // chkdsk runs only when some pending file reports a size of exactly -1.
            if (pendingFiles == null || pendingFiles.Count == 0)
            {
                return;
            }

            if (HasInvalidFileSize() == true)
            {
                RunCheckDisk();
            }
        }

        /// <summary>
        ///  check data validity
        /// </summary>
        private bool HasInvalidFileSize()
        {
            if (pendingFiles == null || pendingFiles.Count == 0)
            {
                return false;
            }

            foreach (GatherItem item in pendingFiles)
            {
                // The first matching item is enough to return true.
                if (item.GetFileDetail().FileSize == -1d)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// run check disk command
        /// </summary>
        private void RunCheckDisk()
        {
            // Picks a drive from the pending files and does nothing when none is found. Otherwise
            // it runs chkdsk with /f in a hidden window and blocks the caller until the process
            // exits. Any exception, including a failed start, is logged and not rethrown.
            try
            {
                var drvier = GetPhysicalDriveInfoForPhysicalDrive();
                if(string.IsNullOrWhiteSpace(drvier))
                {
                    return;
                }
                var startInfo = new ProcessStartInfo();
                startInfo.FileName = "chkdsk.exe";
                startInfo.Arguments = string.Format(" {0} /f ",drvier);
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                Process process = Process.Start(startInfo);
              
                process.WaitForExit();
                AppLogger.LogInfo(string.Format("[RunCheckDisk] check disk commond run successed for volume {0} disk driver{1}",drvier,this.destinationPath)); 
            }
            catch (Exception ex)
            {
                AppLogger.LogErrorWithException("[RunCheckDisk] check disk commond run failed ", ex);
            }
        }

        /// <summary>
        /// GetPhysicalDriveInfoForPhysicalDrive
        /// </summary>
        private string GetPhysicalDriveInfoForPhysicalDrive()
        {
            // Derives the drive by removing RelativePath from SourceFile. For example, SourceFile
            // E:\DCIM\a.mp4 with RelativePath DCIM\a.mp4 gives E:\. The first item whose result is
            // non-empty and differs from SourceFile wins. If none qualifies, the last computed
            // value is returned, which may be empty or a full source path.
            if (pendingFiles == null || pendingFiles.Count == 0)
            {
                return string.Empty;
            }

            string logicalDrive = string.Empty;

            foreach (GatherItem item in pendingFiles)
            {
                // Replace removes every occurrence of RelativePath. An empty RelativePath makes
                // string.Replace throw ArgumentException, which RunCheckDisk's catch logs.
                logicalDrive = item.GetFileDetail().SourceFile.Replace(item.GetFileDetail().RelativePath, "").Trim();
                if (!string.IsNullOrWhiteSpace(logicalDrive) && !string.Equals(logicalDrive, item.GetFileDetail().SourceFile))
                {
                    return logicalDrive;
                }
            }
            return logicalDrive;
        }

        /// <summary>
        /// check dest path 
        /// </summary>
        /// <param name="destpath"></param>
        private IList<string> GetDestDirPaths(string destpath)
        {
            // Splits destpath on ';' and drops empty entries. Each entry that passes
            // CheckDiskPermission gets deviceDrive appended. For example, "D:\Ev;;F:\Ev" with
            // deviceDrive Cam1 gives D:\Ev\Cam1 and F:\Ev\Cam1 when both volumes accept writes. An
            // entry that returns false is dropped silently.
            AppLogger.LogInfo("[GetDestDirPaths] destPath:" + destpath);
            if (string.IsNullOrEmpty(destpath))
            {
                return null;
            }

            var paths = destpath.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            if(paths == null || paths.Length == 0)
            {
                return null;
            }

            string result = string.Empty;

            var list = new List<string>();

            bool b = true;

            for (int i = 0; i < paths.Length; i++)
            {
                try
                {
                    if (CheckDiskPermission(paths[i]))
                    {
                        paths[i] = Path.Combine(paths[i], this.deviceDrive);
                        list.Add(paths[i]);
                        result += paths[i] + ";";
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // paths[i] still holds the raw entry here, because the exception comes from
                    // CheckDiskPermission before the append. The 3-second wait comes before
                    // testing whether that disk is still ready. A disk that is not ready aborts
                    // with "GatherDiskDisconnect".
                    Thread.Sleep(3000);
                    if (DiskHelper.IsDiskReady(paths[i]) == false)
                    {
                        throw new ArgumentException("GatherDiskDisconnect");
                    }
                    AppLogger.LogWarning(string.Format("[GetDestDirPaths] dest path:{0} has no authority.", paths[i]));
                    b = false;
                    continue;
                }
            }

            AppLogger.LogInfo("[GetDestDirPaths] filter destPath:" + result);

            // Chooses the error message by whether any entry was rejected for missing authority.
            // Otherwise it reports that no path was available.
            if (list == null || list.Count == 0)
            {
                if(b == true)
                {
                    throw new ArgumentException("destPath is not be available");
                }
                else
                {
                    throw new ArgumentException("destPath has no authority");
                }
                
            }
            return list;
        }

        /// <summary>
        /// check disk Permissions
        /// </summary>
        /// <param name="path"></param>
        private bool CheckDiskPermission(string path)
        {
            // Checks the volume that DiskHelper resolves for the path, not the folder itself.
            // Write access is proven by creating and deleting a GUID-named directory at that
            // volume root. It returns false for an empty path or an unresolved volume.
            // UnauthorizedAccessException and other IO exceptions propagate to GetDestDirPaths.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            string volume = DiskHelper.GetFixedAndNetworkDrive(path);

            if (string.IsNullOrEmpty(volume))
            {
                return false;
            }

            string checkDir = Path.Combine(volume, Guid.NewGuid().ToString());

            if (Directory.Exists(checkDir))
            {
                Directory.Delete(checkDir);
            }
            else
            {
                Directory.CreateDirectory(checkDir);
                Directory.Delete(checkDir);
            }

            return true;
        }
        #endregion
        #region switch control 

        /// <summary>
        /// Also accepts many failure states, so it does not mean the copy worked on its own. It is
        /// combined with IsFileFailed to pick error reports and with IsMetasGathered to pick
        /// progress reports.
        /// </summary>
        private bool IsSuccessed(GatherFileState state)
        {
            switch (state)
            {
                case GatherFileState.Successed:
                case GatherFileState.FileAccessDenied:
                case GatherFileState.FileNotExists:
                case GatherFileState.PathNotExists:
                case GatherFileState.ErrorWrongDisk:
                case GatherFileState.FileCorrupted:
                case GatherFileState.FileSharingViolation:
                case GatherFileState.FileLockViolation:
                case GatherFileState.FileCopiedIsTheSameAsDestFile:
                case GatherFileState.FileTryReplaceDestFileSuccess:
                case GatherFileState.FileCopyFailedIOException:
                case GatherFileState.FileTryBackupMetasDataFailed:
                case GatherFileState.FileTryCopyMetasDataFailed:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// check dest file is hashed
        /// </summary>
        /// <param name="state"></param>
        private bool IsMetasGathered(GatherFileState state)
        {
            switch(state)
            {
                case GatherFileState.Successed:
                case GatherFileState.FileCopiedIsTheSameAsDestFile:
                case GatherFileState.FileTryReplaceDestFileSuccess:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// file gather failed
        /// </summary>
        /// <param name="state"></param>
        private bool IsFileFailed(GatherFileState state)
        {
            switch (state)
            {
                case GatherFileState.VolumeNotExists:
                case GatherFileState.DiskFull:
                case GatherFileState.FileAccessDenied:
                case GatherFileState.FileNotExists:
                case GatherFileState.GatherFileInfoIsEmpty:
                case GatherFileState.PathNotExists:
                case GatherFileState.ErrorWrongDisk:
                case GatherFileState.ErrorIODevice:
                case GatherFileState.ErrorFileInvalid:
                case GatherFileState.FileCorrupted:
                case GatherFileState.FileSharingViolation:
                case GatherFileState.FileLockViolation:
                case GatherFileState.FileVerificationFailed:
                case GatherFileState.FileCopyFailed:
                case GatherFileState.FileCopyFailedIOException:
                case GatherFileState.FileDeleteFailed:
                case GatherFileState.FileTryReplaceDestFileFailed:
                case GatherFileState.FileTryBackupDestFileFailed:
                case GatherFileState.ReportToIDSFailed:
                case GatherFileState.FileTryBackupMetasDataFailed:
                case GatherFileState.FileTryCopyMetasDataFailed:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Selects the states that go on to validation. FileCopiedIsEmpty qualifies only when
        /// outputFailedDetail is false. When it is true, an empty copy skips validation and is
        /// neither failed nor counted.
        /// </summary>
        private bool IsMayByWarningState(GatherFileState state)
        {
            if (state == GatherFileState.Successed
                || (!this.outputFailedDetail && state == GatherFileState.FileCopiedIsEmpty)
                || state == GatherFileState.FileCopiedIsTheSameAsDestFile
                || state == GatherFileState.FileCopiedIsLessThanDestFile
                || state == GatherFileState.FileTryReplaceDestFileSuccess)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// device can not be accessed
        /// </summary>
        /// <param name="state"></param>
        private bool IsDeviceCanNotBeAccessed(GatherFileState state)
        {
            switch (state)
            {
                case GatherFileState.VolumeNotExists:
                case GatherFileState.DiskFull:
                case GatherFileState.ErrorIODevice:
                case GatherFileState.ReportToIDSFailed:
                case GatherFileState.FileTryBackupMetasDataFailed:
                case GatherFileState.FileTryCopyMetasDataFailed:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// copy or delete file exception
        /// </summary>
        /// <param name="state"></param>
        private bool IsFileAccessException(GatherFileState state)
        {
            if (state == GatherFileState.FileAccessDenied || state == GatherFileState.FileNotExists || state == GatherFileState.GatherFileInfoIsEmpty || state == GatherFileState.PathNotExists || state == GatherFileState.ErrorWrongDisk || state == GatherFileState.ErrorFileInvalid || state == GatherFileState.FileCorrupted || state == GatherFileState.FileSharingViolation || state == GatherFileState.FileLockViolation || state == GatherFileState.FileVerificationFailed || state == GatherFileState.FileCopyFailed || state == GatherFileState.FileCopyFailedIOException || state == GatherFileState.FileDeleteFailed || state == GatherFileState.FileTryReplaceDestFileFailed || state == GatherFileState.FileTryBackupDestFileFailed)
            {
                return true;
            }

            return false;
        }


        private bool ToBeZipped(GatherFileState state)
        {
            return true;
        }
        #endregion
        #endregion
    }
}
