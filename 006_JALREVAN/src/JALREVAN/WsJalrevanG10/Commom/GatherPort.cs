/*
 * Wraps one GatherTask and drives it through a small state machine over PortStatus. Start moves
 * Ready to Gathering or Pause depending on Priority, Set resumes, Pause suspends, and Cancel
 * returns the port to Idle and drops its task. Start, Set, Pause and Cancel throw
 * InvalidOperationException when no task is assigned. UpdatePortStatus is how the task reports
 * back: it records a status and wakes the singleton GatherPortManager's monitor through
 * UpdateTaskStatus.
 */
using System;
using Logging;

namespace JALREVAN.WsJalrevanG10.Commom
{
    // Aliased here: GALTANEX.DeviceService holds a namespace of the same name.
    using AppLogger = Logging.AppLogger;

    public class GatherPort
    {
        /// <summary>
        /// 采集口描述
        /// </summary>
        public string PortDescription { get; set; }

        /// <summary>
        /// 采集口
        /// </summary>
        public string Port { get; set; }

        /// <summary>
        /// 采集口状态
        /// </summary>
        public PortStatus Status { get; set; }

        /// <summary>
        /// 优先级
        /// </summary>
        public PriorityLevel Priority { get; set; }

        /// <summary>
        /// 采集任务
        /// </summary>
        public GatherTask GatherTask { get; set; }

        /// <summary>
        /// 启动采集
        /// </summary>
        public void Start()
        {
            CheckGatherTaskNull();

            // Start acts only from Ready; from any other status it returns without touching the
            // task.
            if (Status != PortStatus.Ready)
            {
                return;
            }

            this.GatherTask.Start();

            // A normal-priority port starts its task but is left paused, and a later Set from the
            // manager lets it gather. High-priority ports are released at once.
            if (Priority == PriorityLevel.High)
            {
                this.GatherTask.Set();
                Status = PortStatus.Gathering;
                AppLogger.LogInfo(string.Format("[Start] Port:{0} start task,device:{1}", Port, this.GatherTask.DeviceIdentifier));
            }
            else
            {
                Status = PortStatus.Pause;
                AppLogger.LogInfo(string.Format("[Start] Port:{0} pause task,device:{1}", Port, this.GatherTask.DeviceIdentifier));
            }
        }

        /// <summary>
        /// 继续采集
        /// </summary>
        public void Set()
        {
            CheckGatherTaskNull();

            // Set from Gathering calls the task's Set again; from any status other than Pause or
            // Gathering it does nothing.
            if (Status == PortStatus.Pause || Status == PortStatus.Gathering)
            {
                this.GatherTask.Set();
                AppLogger.LogInfo(string.Format("[Set] Port:{0} set task,device:{1}", Port, this.GatherTask.DeviceIdentifier));
                Status = PortStatus.Gathering;
            }
        }

        /// <summary>
        /// 暂停采集
        /// </summary>
        public void Pause()
        {
            CheckGatherTaskNull();

            // Only a gathering port can be paused, so a second Pause in a row is a no-op.
            if (Status != PortStatus.Gathering)
            {
                return;
            }

            this.GatherTask.Pause();
            AppLogger.LogInfo(string.Format("[Pause] Port:{0} pause task,device:{1}", Port, this.GatherTask.DeviceIdentifier));
            Status = PortStatus.Pause;
        }

        /// <summary>
        /// 取消采集
        /// </summary>
        public void Cancel()
        {
            CheckGatherTaskNull();

            if (Status == PortStatus.Gathering)
            {
                this.GatherTask.Cancel();
                AppLogger.LogInfo(string.Format("[Cancel] Port:{0} cancel task,device:{1}", Port, this.GatherTask.DeviceIdentifier));
            }
            else if (Status == PortStatus.Pause)
            {
                // A paused task has Set called on it before Cancel; a task in Gathering is
                // cancelled directly.
                this.GatherTask.Set();
                this.GatherTask.Cancel();
                AppLogger.LogInfo(string.Format("[Cancel] Port:{0} cancel task,device:{1}", Port, this.GatherTask.DeviceIdentifier));
            }
            // Status becomes Idle and the task is cleared in every case, including Ready, where
            // the task is not cancelled. Start, Set, Pause and Cancel then throw until a new task
            // is assigned.
            Status = PortStatus.Idle;
            this.GatherTask = null;
        }

        /// <summary>
        /// Guard shared by Start, Set, Pause and Cancel.
        /// </summary>
        private void CheckGatherTaskNull()
        {
            if (this.GatherTask == null)
            {
                throw new InvalidOperationException("Gather Task is null.");
            }
        }

        public void UpdatePortStatus(PortStatus portStatus)
        {
            // The status is taken as given, with no transition check, and the manager's event is
            // signalled so its monitor loop re-evaluates all ports. The log line tolerates a null
            // task.
            Status = portStatus;
            GatherPortManager.Instance.UpdateTaskStatus();
            AppLogger.LogInfo(string.Format("[UpdatePortStatus] Port:{0} task status:{1},device:{2}", this.Port,
                portStatus.ToString(), this.GatherTask == null ? "" : this.GatherTask.DeviceIdentifier));
        }
    }
}
