/*
 * Runs one disk file-gathering job on its own Task. funcTask first checks its configuration and
 * reports the start through FWCallBack. It then drives UsbFileGathering.FileGatherTask, whose
 * progress comes back through OnGatherProgress. Every outcome or caught exception is turned into a
 * task code, a progress value and an error code, which the finally block reports once. Set, Pause
 * and Cancel act on the event and token handed to the gatherer. All properties and callbacks must
 * be assigned before Start, since they are read only inside the task.
 */
using GALTANEX.DeviceService.Extensions;
using log4net;
using System;
using System.Threading;
using System.Threading.Tasks;
using JALREVAN.StructInfo;
using System.IO;
using System.Dynamic;
using IoErrorMapping;
using Logging;

namespace JALREVAN.WsJalrevanG10.Commom
{
    // Aliased here: GALTANEX.DeviceService holds a namespace of the same name.
    using AppLogger = Logging.AppLogger;

    public class GatherTask : ITaskOperate
    {
        private Task _task;
        private CancellationToken _token;
        private ManualResetEvent _resetEvent;
        private CancellationTokenSource _ctSource;
        private TaskGaInfo _gaInfo;
        private string _deviceIdentifier;
        private string _diskDrive;

        public Task OperateTask
        {
            get { return _task; }
            set { _task = value; }
        }

        public CancellationToken TaskToken
        {
            get { return _token; }
            set { _token = value; }
        }

        public ManualResetEvent ResetEvent
        {
            get { return _resetEvent; }
            set { _resetEvent = value; }
        }

        public CancellationTokenSource TokenSource
        {
            get { return _ctSource; }
            set { _ctSource = value; }
        }

        public TaskGaInfo GaInfo
        {
            get { return _gaInfo; }
            set { _gaInfo = value; }
        }

        public string DeviceIdentifier
        {
            get { return _deviceIdentifier; }
            set { _deviceIdentifier = value; }
        }

        public string DiskDrive
        {
            get { return _diskDrive; }
            set { _diskDrive = value; }
        }

        public bool KeepEmptyFiles { get; private set; } 

        public GatherTask(bool keepEmptyFiles)
        {
            // The task is created unstarted so callers can configure it first. Start may be called
            // only once, because Task.Start throws on a second call.
            OperateTask = new Task(funcTask);
            TokenSource = new CancellationTokenSource();
            TaskToken = TokenSource.Token;
            // The event starts unsignaled. It and the token are passed to the gatherer, so Set,
            // Pause and Cancel reach the running job.
            ResetEvent = new ManualResetEvent(false);
            KeepEmptyFiles = keepEmptyFiles;
        }

        /// <summary>
        /// The arguments are the task info, a task state code, a progress value and an error code.
        /// OnGatherProgress treats a return of 0 as accepted, and anything below -1000 stops its
        /// retries.
        /// </summary>
        public Func<TaskGaInfo, int, int, string, int> FWCallBack;

        /// <summary>
        /// This is invoked in the finally block without a null check, so it must be assigned before
        /// Start.
        /// </summary>
        public Action<PortStatus> PortStatusCallBack;

        /// <summary>
        /// These device notifications are optional; each is null-checked before use.
        /// </summary>
        public Func<string, bool> SendStartGatherFlashCommand;
        public Func<string, int, int, bool> SendGatherProgress;
        public Func<string, bool> SendStopGatherFlashCommand;
        public Func<string, bool> SendGatherException;

        public void Start()
        {
            OperateTask.Start();
        }

        public void Set()
        {
            ResetEvent.Set();
        }

        public void Pause()
        {
            ResetEvent.Reset();
        }

        public void Cancel()
        {
            TokenSource.Cancel();
        }

        private void funcTask()
        {
            // These checks throw inside the task before any callback runs, so they surface only as
            // a faulted OperateTask. A null GaInfo fails here with a NullReferenceException.
            if (string.IsNullOrEmpty(DiskDrive))
                throw new InvalidOperationException("DiskDrive is null or empty.");
            if (string.IsNullOrEmpty(GaInfo.TEI) || string.IsNullOrEmpty(GaInfo.Path))
                throw new InvalidOperationException("TaskGaInfo is null or empty.");
            if (string.IsNullOrEmpty(DeviceIdentifier))
                throw new InvalidOperationException("DeviceIdentifier is null or empty.");
            if (FWCallBack == null)
                throw new InvalidOperationException("FWCallBack is null.");

            // These defaults describe failure. Only a zero return from GatherFiles sets success,
            // and every catch overwrites the codes.
            PortStatus portStatus = PortStatus.Failure;
            int taskcode = TaskStateCodes.TaskExecuting;
            int processs = 0;
            string errorcode = string.Empty;

            // An initial "executing" report with progress 0 goes out before any work.
            FWCallBack(GaInfo, taskcode, processs, "");
            try
            {
                if (SendStartGatherFlashCommand != null)
                {
                    var result = SendStartGatherFlashCommand(GaInfo.TEI);
                    AppLogger.LogInfo(string.Format("[DiskGatherFile] Device:{0} Send start gather flash command {1}.", DeviceIdentifier, result ? "success" : "failed"));
                }

                Func<GatherDataResult, int> reportProgress = CreateProgressHandler();

                UsbFileGathering.FileGatherTask gatherManager = new UsbFileGathering.FileGatherTask(DiskDrive, GaInfo.TEI, GaInfo.Path, reportProgress, ResetEvent, TaskToken, KeepEmptyFiles);
                gatherManager.OnInitialize();
                // A return of 0 means gathering completed. Any other value is classified by
                // whether the disk is still ready.
                int ret = gatherManager.GatherFiles();

                if (ret == 0)
                {
                    if (SendStopGatherFlashCommand != null)
                    {
                        var result = SendStopGatherFlashCommand(GaInfo.TEI);
                        AppLogger.LogInfo(string.Format("[DiskGatherFile] Device:{0} Send stop gather flash command {1}.", DeviceIdentifier, result ? "success" : "failed"));                        
                    }

                    portStatus = PortStatus.Success;
                    taskcode = TaskStateCodes.TaskExecutedSuccess;
                    processs = 100;

                    // Success is split on whether the gatherer left pending files: with some, it
                    // reports data gathered; with none, it reports no data.
                    if (gatherManager.GetPendingFiles().Count > 0)
                        errorcode = TaskExecutedStatusCodes.DataGatheringSuccess.ToString();
                    else
                        errorcode = TaskExecutedStatusCodes.DataGatheringNoData.ToString();

                }
                else if (gatherManager.IsDiskReady())
                {
                    // The disk is ready but the result is nonzero. If the drive letter still
                    // exists, this is a write failure; if the drive is gone, unplugging ended the
                    // job, and that is reported as a successful finish at 100.
                    if (GALTANEX.DeviceService.Extensions.DiskHelper.DiskDriveExists(DiskDrive))
                    {
                        taskcode = TaskStateCodes.TaskExecutedFailure;
                        processs = 0;
                        errorcode = TaskExecutedStatusCodes.DataGatheringFailureForbiddenWriteData.ToString();
                    }
                    else // stop by performing plugout action.
                    {
                        taskcode = TaskStateCodes.TaskExecutedSuccess;
                        processs = 100;
                        errorcode = TaskExecutedStatusCodes.GatherFinishedByDeviceRemoved.ToString();
                        AppLogger.LogWarning(string.Format("[DiskGatherFile] Device:{0} disk driver not exist, device removed by user, report taskCode={1} process={2} errorcode={3}.", DeviceIdentifier, TaskStateCodes.TaskExecutedFailure, processs, errorcode));
                    }
                }
                else
                {
                    // A disk that is no longer ready is reported as disconnected.
                    taskcode = TaskStateCodes.TaskExecutedFailure;
                    processs = 0;
                    errorcode = TaskExecutedStatusCodes.GatherDiskDisconnect.ToString();
                }
            }catch (ArgumentException ae)
            {
                // ArgumentExceptions are told apart only by exact, case-sensitive message text, so
                // these strings must match what the gatherer throws.
                if (ae.Message.Equals("destPath is not be available"))
                {
                    AppLogger.LogError(string.Format("[DiskGatherFile] Device:{0} gathered  data failure:{1}", DeviceIdentifier, ae.ToString()));
                    taskcode = TaskStateCodes.TaskExecutedFailure;
                    processs = 0;
                    errorcode = TaskExecutedStatusCodes.GatherPathNotFound.ToString();
                }
                else if (ae.Message.Equals("destPath has no authority"))
                {
                    AppLogger.LogError(string.Format("[DiskGatherFile]  Device:{0} gathered  data failure:{1}", DeviceIdentifier, ae.ToString()));
                    taskcode = TaskStateCodes.TaskExecutedFailure;
                    processs = 0;
                    errorcode = TaskExecutedStatusCodes.GatherPathNoAuthority.ToString();
                }
                else if (ae.Message.Equals("GatherDiskDisconnect"))
                {
                    AppLogger.LogError("[DiskGatherFile]  Device:" + DeviceIdentifier + " gathered  data failure:" + ae.ToString());
                    taskcode = TaskStateCodes.TaskExecutedFailure;
                    processs = 0;
                    errorcode = TaskExecutedStatusCodes.GatherDiskDisconnect.ToString();
                }
                else if (ae.Message.Equals("destFilePath must be a full path"))
                {
                    AppLogger.LogError("[DiskGatherFile] Device:" + DeviceIdentifier + " gathered  data failure:" + ae.ToString());
                    taskcode = TaskStateCodes.TaskExecutedFailure;
                    processs = 0;
                    errorcode = TaskExecutedStatusCodes.GatherDestPathNotFullPath.ToString();
                }
                else
                {
                    AppLogger.LogError("[DiskGatherFile] Argument exception Device:" + DeviceIdentifier + " gathered  data failure:" + ae.ToString());
                    taskcode = TaskStateCodes.TaskExecutedFailure;
                    processs = 0;

                    // An ArgumentException with none of the known messages is classified by the
                    // method that threw it. Invalid path characters get their own code; everything
                    // else counts as a write failure.
                    if (ae.TargetSite != null && ae.TargetSite.Name == "CheckInvalidPathChars")
                    {
                        errorcode = TaskExecutedStatusCodes.GatherPathInvalidPathChars.ToString();
                    }
                    else
                    {
                        errorcode = TaskExecutedStatusCodes.DataGatheringFailureForbiddenWriteData.ToString();
 
                    }
                }
            }
            catch (FileNotFoundException fe)
            {
                AppLogger.LogError("[DiskGatherFile] File Not Found exception Device:" + DeviceIdentifier + " gathered  data failure:" + fe.ToString());
                taskcode = TaskStateCodes.TaskExecutedFailure;
                processs = 0;
                // This clause must stay above the IOException one, because FileNotFoundException
                // derives from IOException.
                errorcode = TaskExecutedStatusCodes.DataGatheringCheckDeviceConnection.ToString();
            }
            catch (InvalidOperationException ioe)
            {
                // Only the exact message "disk full" maps to low disk space; any other
                // InvalidOperationException counts as a write failure.
                if (!string.IsNullOrEmpty(ioe.Message) && ioe.Message.Equals("disk full"))
                {
                    AppLogger.LogError("[DiskGatherFile]  disk full exception Device:" + DeviceIdentifier + " gathered  data failure:" + ioe.ToString());
                    taskcode = TaskStateCodes.TaskExecutedFailure;
                    processs = 0;
                    errorcode = TaskExecutedStatusCodes.DataGatheringDiskSpaceLack.ToString();
                }
                else
                {
                    AppLogger.LogError("[DiskGatherFile]  Invalid Operation Device:" + DeviceIdentifier + " gathered  data failure:" + ioe.ToString());
                    taskcode = TaskStateCodes.TaskExecutedFailure;
                    processs = 0;
                    errorcode = TaskExecutedStatusCodes.DataGatheringFailureForbiddenWriteData.ToString();
                }
            }
            catch (FileOperations.FileOperationException e)
            {
                AppLogger.LogError("[DiskGatherFile]   Device:" + DeviceIdentifier + " gathered  data failure:" + e.BuildErrorMessage(false) + "IOErrorCode:" + e.GetStatusCode());
                taskcode = TaskStateCodes.TaskExecutedFailure;
                processs = 0;
                // Here the error code is the exception's built message rather than a
                // TaskExecutedStatusCodes value.
                errorcode = e.BuildErrorMessage(false);
            }
            catch (IOException ioe)
            {
                AppLogger.LogError("[DiskGatherFile]  io exception Device:" + DeviceIdentifier + " gathered  data failure:" + ioe.ToString());
                taskcode = TaskStateCodes.TaskExecutedFailure;
                processs = 0;
                errorcode = TaskExecutedStatusCodes.DataGatheringIOError.ToString();
            }
            catch (UnauthorizedAccessException ue)
            {
                AppLogger.LogError("[DiskGatherFile]  Unauthorized Access exception Device:" + DeviceIdentifier + " gathered  data failure:" + ue.ToString());
                taskcode = TaskStateCodes.TaskExecutedFailure;
                processs = 0;
                errorcode = TaskExecutedStatusCodes.DataGatheringFailureForbiddenWriteData.ToString();
            }
            catch (Exception ex)
            {
                AppLogger.LogError("[DiskGatherFile]  unknown exception Device:" + DeviceIdentifier + " gathered  data failure:" + ex.ToString());
                taskcode = TaskStateCodes.TaskExecutedFailure;
                processs = 0;
                errorcode = TaskExecutedStatusCodes.DataGatheringFailureForbiddenWriteData.ToString();
            }
            finally
            {
                // The order is: port status, stop the heartbeat for this TEI, then the final
                // report. The exception command follows only when the outcome is a failure.
                PortStatusCallBack(portStatus);
                HeartbeatManager.Instance.StopSendHeartbeatTo(GaInfo.TEI);
                FWCallBack(GaInfo, taskcode, processs, errorcode);
                if (taskcode == TaskStateCodes.TaskExecutedFailure && SendGatherException != null)
                {
                    var result = SendGatherException(GaInfo.TEI);
                    AppLogger.LogInfo(string.Format("[GatherFile] Device:{0} Send gather excetion flash command {1}.", DeviceIdentifier, result ? "success" : "failed"));                    
                }
            }
        }

        /// <summary>
        /// This wraps OnGatherProgress as the delegate the gatherer calls with each
        /// GatherDataResult.
        /// </summary>
        private Func<GatherDataResult, int> CreateProgressHandler()
        {
            Func<GatherDataResult, int> handler = OnGatherProgress;

            return handler;
        }

        /// <summary>
        /// The return value goes back to the gatherer: 0 when the report was accepted or on an
        /// error notice, otherwise the last nonzero FWCallBack result.
        /// </summary>
        private int OnGatherProgress(GatherDataResult e)
        {
            var backtcode = 0;
            var gainfo = GaInfo;
            // The reported path is replaced by the actual destination the gatherer wrote to.
            gainfo.Path = e.RealDestPath;

            // A progress of -1 marks an error notice. It is forwarded as "executing" with progress
            // -1 and the result's error code, without retries.
            if(e.Progress == -1)// error message.
            {
                FWCallBack(gainfo, TaskStateCodes.TaskExecuting, -1, e.GetErrorCode());
                AppLogger.LogInfo(string.Format("[DiskGatherFile] Device:{0} Gather failed {1}.", DeviceIdentifier, e.GetErrorCode()));
            }
            else
            {
                // The fraction becomes a percentage clamped to at least 1. For example, 0.004
                // gives 0, which becomes 1, and 0.5 gives 50.
                int progress = (int)(e.Progress * 100);
                progress = progress < 1 ? 1 : progress;
                if (SendGatherProgress != null)
                {
                    // This runs on a pool thread and is not awaited, so device progress messages
                    // may arrive out of order.
                    Task.Factory.StartNew(() => SendGatherProgress(GaInfo.TEI, 2, progress));
                }
                // FWCallBack is called up to three times. It stops early on 0 or on a code below
                // -1000. For example, -5 three times makes three calls and ends in failure, while
                // -2000 makes one call.
                int cntReport = 0;
                do
                {
                    backtcode = FWCallBack(gainfo, TaskStateCodes.TaskExecuting, progress, string.Empty);
                    if (backtcode == 0 || backtcode < -1000)
                        break;
                    cntReport++;
                } while (cntReport < 3);
                // A report that still fails marks the task failed and sends the exception command.
                // The nonzero code is then returned to the gatherer.
                if (backtcode != 0)
                {
                    AppLogger.LogError(string.Format("[DiskGatherFile] Device:{0} report to ids failure, code:{1}", DeviceIdentifier, backtcode.ToString()));
                    FWCallBack(GaInfo, TaskStateCodes.TaskExecutedFailure, 0, TaskExecutedStatusCodes.DataGatheringReportFailed.ToString());

                    if (SendGatherException != null)
                    {
                        var result = SendGatherException(GaInfo.TEI);
                        AppLogger.LogInfo(string.Format("[DiskGatherFile] Device:{0} report to ids failure. Send gather excetion flash command {1}.", DeviceIdentifier, result ? "success" : "failed"));
                    }
                }
            }
            return backtcode;
        }
    }
}
