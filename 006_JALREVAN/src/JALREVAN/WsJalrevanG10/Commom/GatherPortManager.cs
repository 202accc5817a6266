/*
 * Process-wide singleton that keeps gather ports by name and decides which of them may gather at a
 * time. Ports are registered with AddPort, given a task by InitialGatherTask, and ranked by the
 * list passed to SetPortPriorityLevel. mapLock guards the port map and priorityLock guards the
 * list of priority names. StartMonitor launches a background thread that waits on _event, which
 * UpdateTaskStatus sets. That thread then pauses normal-priority ports while any high-priority
 * port is active, and otherwise starts or resumes the normal ones.
 */
using Logging;
using JALREVAN.StructInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace JALREVAN.WsJalrevanG10.Commom
{
    // Aliased here: GALTANEX.DeviceService holds a namespace of the same name.
    using AppLogger = Logging.AppLogger;

    public class GatherPortManager
    {
        /// <summary>
        /// Guards mPorts; readers copy ports out under it so iteration happens on a snapshot.
        /// </summary>
        private static readonly object mapLock = new object();

        /// <summary>
        /// Guards mPriorityPorts, the port names most recently passed to SetPortPriorityLevel.
        /// </summary>
        private static readonly object priorityLock = new object();

        /// <summary>
        /// 采集口队列
        /// </summary>
        private Dictionary<string, GatherPort> mPorts;

        /// <summary>
        /// 优先级端口队列列表
        /// </summary>
        private List<string> mPriorityPorts;

        /// <summary>
        /// 端口状态触发事件
        /// </summary>
        public ManualResetEvent _event;
        private static GatherPortManager _gatherPortManager = null;

        private static readonly object LockHelper = new object();

        /// <summary>
        /// Lazily created on first access. The second null check inside the lock stops two threads
        /// that both saw null from building two managers.
        /// </summary>
        public static GatherPortManager Instance
        {
            get
            {
                if (_gatherPortManager == null)
                {
                    lock (LockHelper)
                    {
                        if (_gatherPortManager == null)
                        {
                            _gatherPortManager = new GatherPortManager();
                        }
                    }
                }
                return _gatherPortManager;
            }
        }

        private GatherPortManager()
        {
            mPorts = new Dictionary<string, GatherPort>();
            mPriorityPorts = new List<string>();
            // The event starts unsignalled, so the monitor thread blocks until the first
            // UpdateTaskStatus.
            _event = new ManualResetEvent(false);
            _event.Reset();
        }

        /// <summary>
        /// Builds a GatherTask for a port already added with AddPort, wires the callbacks, and
        /// passes the port's own UpdatePortStatus as the status callback. It then marks the port
        /// Ready and starts it. An unregistered port is ignored, and a null or empty name throws
        /// ArgumentException.
        /// </summary>
        public void InitialGatherTask(string port, string deviceIdentifier, TaskGaInfo gaInfo, string diskDrive,
            Func<TaskGaInfo, int, int, string, int> fwCallBack, Func<string, bool> startGatherFlashCommand,
            Func<string, bool> stopGatherFlashCommand, Func<string, int, int, bool> sendGatherProgress, Func<string, bool> sendGatherException, bool keepEmptyFiles)
        {
            CheckPort(port);
            var gatherPort = GetGatherPort(port);
            if (gatherPort == null)
            {
                return;
            }
            GatherTask task = new GatherTask(keepEmptyFiles);
            task.DeviceIdentifier = deviceIdentifier;
            task.GaInfo = gaInfo;
            task.DiskDrive = diskDrive;
            task.FWCallBack = fwCallBack;
            task.SendStartGatherFlashCommand = startGatherFlashCommand;
            task.SendStopGatherFlashCommand = stopGatherFlashCommand;
            task.SendGatherProgress = sendGatherProgress;
            task.SendGatherException = sendGatherException;
            task.PortStatusCallBack = gatherPort.UpdatePortStatus;

            gatherPort.GatherTask = task;
            gatherPort.Status = PortStatus.Ready;
            // Priority is re-read from the current priority list, so the port carries the latest
            // ranking even if the list changed after AddPort.
            gatherPort.Priority = IsPriorityPort(port) ? PriorityLevel.High : PriorityLevel.Normal;
            AppLogger.LogInfo(string.Format("[InitialGatherTask] Initial gather Task,port:{0},deviceIdentifier:{1},DiskDrive:{2}", port, deviceIdentifier, diskDrive));
            // A high-priority port starts gathering at once and wakes the monitor so it can pause
            // normal ports. Only an AggregateException from this path is caught and logged.
            if (gatherPort.Priority == PriorityLevel.High)
            {
                try
                {
                    AppLogger.LogInfo(string.Format("[InitialGatherTask] High priorityLevel start task,port:{0},deviceIdentifier:{1},DiskDrive:{2}", port, deviceIdentifier, diskDrive));
                    gatherPort.Start();
                    UpdateTaskStatus();
                }
                catch (AggregateException ex)
                {
                    AppLogger.LogWarning(string.Format("[InitialGatherTask] gather task run failed.{0}", ex.ToString()));
                }

            }
            else
            {
                // A normal port starts paused. It is resumed right away only when no listed
                // priority port is registered in Ready, Gathering or Pause; otherwise the monitor
                // decides later.
                gatherPort.Start();
                if (!HasHighPriorityPort())
                {
                    gatherPort.Set();
                }
            }
        }

        /// <summary>
        /// 添加采集端口
        /// </summary>
        /// <param name="port"></param>
        public void AddPort(string port)
        {
            Thread.Sleep(100);
            CheckPort(port);
            bool hasPort;

            lock (mapLock)
            {
                hasPort = mPorts.ContainsKey(port);
            }
            // A port already in the map is reset instead of added: any task is cancelled and the
            // port goes Idle.
            if (hasPort)
            {
                ResetPort(port);
                return;
            }
            var priority = IsPriorityPort(port) ? PriorityLevel.High : PriorityLevel.Normal;
            var gatherPort = new GatherPort();

            gatherPort.Port = port;
            // New ports start NotReady with no task; InitialGatherTask later gives them a task and
            // moves them to Ready.
            gatherPort.Status = PortStatus.NotReady;
            gatherPort.Priority = priority;
            gatherPort.GatherTask = null;

            lock (mapLock)
            {
                mPorts.Add(port, gatherPort);
            }
            AppLogger.LogInfo(string.Format("[AddPort] Add Port{0},PriorityLevel:{1}", port, priority.ToString()));
        }

        /// <summary>
        /// 重置端口
        /// </summary>
        /// <param name="port"></param>
        public void ResetPort(string port)
        {
            CheckPort(port);
            var gatherPort = GetGatherPort(port);

            if (gatherPort == null)
            {
                return;
            }
            // Cancel also clears the task and sets Idle. The lines after repeat that so a port
            // with no task still ends Idle without Cancel throwing.
            if (gatherPort.GatherTask != null)
            {
                gatherPort.Cancel();
                gatherPort.GatherTask = null;
            }
            gatherPort.Status = PortStatus.Idle;
            AppLogger.LogInfo("[ResetPort] Reset Port:" + port);
        }


        public void UpdateTaskStatus()
        {
            // Manual-reset event: several calls before the monitor wakes collapse into a single
            // pass.
            _event.Set();
        }

        /// <summary>
        /// Replaces the priority list and reconciles each registered port's Priority with it.
        /// Listed ports become High, High ports left off the list drop to Normal, and a null or
        /// empty list drops them all to Normal. Errors are logged rather than thrown, and the
        /// monitor is signalled in finally in every case. Example: High ports {A,B} with new list
        /// {B,C} leave A Normal and B High. C becomes High if registered; otherwise
        /// InitialGatherTask ranks it High later from mPriorityPorts.
        /// </summary>
        public void SetPortPriorityLevel(List<string> ports)
        {
            try
            {
                SetPortPriorityLevelEx(ports);
                AppLogger.LogInfo(string.Format("[SetPortPriorityLevel] Set Port PriorityLevel --------------------------begin----------------------------"));
                if (ports == null || ports.Count <= 0)
                {
                    AppLogger.LogInfo(string.Format("[SetPortPriorityLevel] clear priority ports"));
                }
                else
                {
                    AppLogger.LogInfo(string.Format("[SetPortPriorityLevel] set priority ports: {0}", string.Join(",", ports.ToArray())));
                }
                var ls = GetGatherPortList();

                // With no registered ports, each per-port call below finds nothing and returns.
                // Ranking then comes only from mPriorityPorts when ports are added or initialised.
                if (ls == null || ls.Count <= 0)
                {

                    if (ports != null && ports.Count > 0)
                    {
                        ports.ForEach(p => SetPortPriorityLevel(p, PriorityLevel.High));
                    }
                    return;
                }

                if (ports == null || ports.Count == 0)
                {
                    var lp = ls.Where(e => e.Priority == PriorityLevel.High);

                    if (lp != null && lp.Count() > 0)
                    {
                        lp.ToList().ForEach(l => SetPortPriorityLevel(l.Port, PriorityLevel.Normal));
                    }
                }
                else
                {
                    var lh = ls.Where(e => e.Priority == PriorityLevel.High);
                    if (lh != null && lh.Count() > 0)
                    {
                        var lhs = lh.Select(e => e.Port).ToList();
                        // Names that are High now but absent from the new list, e.g. {A,B} minus
                        // {B,C} gives {A}.
                        var ds = lhs.Except(ports);
                        if (ds != null && ds.Count() > 0)
                        {
                            ds.ToList().ForEach(d => SetPortPriorityLevel(d, PriorityLevel.Normal));
                        }
                    }
                    ports.ForEach(p => SetPortPriorityLevel(p, PriorityLevel.High));
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogError(string.Format("[SetPortPriorityLevel] error occur: {0}", ex.ToString()));
            }
            finally
            {
                UpdateTaskStatus();
                AppLogger.LogInfo(string.Format("[SetPortPriorityLevel] Set Port PriorityLevel --------------------------end----------------------------"));
            }
        }

        /// <summary>
        /// Clears and refills the name list under priorityLock, skipping blank entries. Duplicate
        /// names are kept, which does not change Contains or Intersect results.
        /// </summary>
        private void SetPortPriorityLevelEx(List<string> ports)
        {
            lock (priorityLock)
            {
                this.mPriorityPorts.Clear();
            }
            if (ports==null||ports.Count<=0)
            {
                AppLogger.LogInfo(string.Format("[SetPortPriorityLevelEx] clear priority ports"));
                return;
            }
            else
            {
                AppLogger.LogInfo(string.Format("[SetPortPriorityLevelEx] set priority ports: {0}", string.Join(",", ports.ToArray())));
            }
            foreach (var item in ports)
            {
                if (string.IsNullOrWhiteSpace(item))
                {
                    AppLogger.LogWarning("[SetPortPriorityLevelEx] port is null");
                    continue;
                }
                lock (priorityLock)
                {
                    this.mPriorityPorts.Add(item);
                }
            }

        }

        /// <summary>
        /// Sets one registered port's Priority; blank names are logged and unknown names ignored.
        /// Nothing is started or paused here; the monitor acts after the caller signals _event.
        /// </summary>
        private void SetPortPriorityLevel(string portId, PriorityLevel priorityLevel)
        {
            if (string.IsNullOrWhiteSpace(portId))
            {
                AppLogger.LogWarning("[SetPortPriorityLevel] Port is null");
                return;
            }
            var gatherPort = GetGatherPort(portId);

            if (gatherPort == null)
            {
                return;
            }
            gatherPort.Priority = priorityLevel;
            AppLogger.LogInfo(string.Format("[SetPortPriorityLevel] Set Port:{0} PriorityLevel:{1}", portId, priorityLevel.ToString()));
        }

        public void StartMonitor()
        {
            // Each call starts another background monitor thread that loops for the life of the
            // process without keeping it alive.
            MonitorPriorityPort();
        }

        private void MonitorPriorityPort()
        {
            Thread t = new Thread(MonitorPriorityPortHandler) { IsBackground = true };
            t.Start();
        }
        

        private void CheckPort(string port)
        {
            // Null or empty names throw; whitespace-only names pass this check.
            if (string.IsNullOrEmpty(port))
            {
                throw new ArgumentException("port");
            }
        }

        private GatherPort GetGatherPort(string port)
        {
            // Returns null for a name not in the map.
            GatherPort gatherPort = null;
            lock (mapLock)
            {
                if (mPorts.ContainsKey(port))
                {
                    gatherPort = mPorts[port];
                }
            }
            return gatherPort;
        }

        private List<GatherPort> GetGatherPortList()
        {
            // Returns a copy of the ports, empty rather than null when none exist, so callers
            // iterate without holding mapLock.
            List<GatherPort> list = new List<GatherPort>();
            lock (mapLock)
            {
                if (mPorts != null && mPorts.Count > 0)
                {
                    list = mPorts.Values.ToList();
                }
            }
            return list;
        }

        private bool IsPriorityPort(string port)
        {
            bool isPriority = false;
            // Blank names are never priority ports.
            if (string.IsNullOrWhiteSpace(port))
            {
                return isPriority;
            }

            lock (priorityLock)
            {
                isPriority=this.mPriorityPorts.Contains(port);
            }
            return isPriority;
        }

        /// <summary>
        /// True only when some name in the priority list belongs to a registered port in Ready,
        /// Gathering or Pause. mapLock is taken inside priorityLock here through GetGatherPortList.
        /// Example: list {A} with A registered but Idle gives false, so a newly initialised normal
        /// port is resumed at once.
        /// </summary>
        private bool HasHighPriorityPort()
        {
            bool hasPriority = false;
            List<string> ps;
            lock (priorityLock)
            {
                hasPriority = this.mPriorityPorts.Count() > 0;
                if (hasPriority)
                {
                    var ls = GetGatherPortList();
                    ps = ls.Where(e => e.Status == PortStatus.Gathering ||
                        e.Status == PortStatus.Ready ||
                        e.Status == PortStatus.Pause).Select(e => e.Port)
                        .ToList();
                    var common = this.mPriorityPorts.Intersect(ps);
                    hasPriority = common != null && common.Count() > 0;
                }
            }
            return hasPriority;
        }

        /// <summary>
        /// Body of the monitor thread. Each pass applies the priority rule to a snapshot of the
        /// ports in Ready, Gathering or Pause.
        /// </summary>
        private void MonitorPriorityPortHandler()
        {
            while (true)
            {
                // The sleep limits passes to roughly one per second, however often the event is
                // set.
                Thread.Sleep(TimeSpan.FromSeconds(1));
                _event.WaitOne();
                // Resetting right after waking means a signal raised during this pass is kept for
                // the next one rather than lost.
                _event.Reset();
                var ls = GetGatherPortList();

                if (ls == null)
                {
                    continue;
                }

                if (ls.Count > 0)
                {
                    var hPorts = ls.Where(e => e.Priority == PriorityLevel.High &&
                        (e.Status == PortStatus.Ready ||
                        e.Status == PortStatus.Gathering ||
                        e.Status == PortStatus.Pause)).ToList();

                    var nPorts = ls.Where(e => e.Priority == PriorityLevel.Normal &&
                                       (e.Status == PortStatus.Ready ||
                                       e.Status == PortStatus.Gathering ||
                                       e.Status == PortStatus.Pause)).ToList();


                    // A pass with no active normal-priority port ends here, so high-priority ports
                    // are started or resumed in this loop only while some normal port is also
                    // active.
                    if (nPorts != null)
                    {
                        if (nPorts.Count() == 0)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                    if (hPorts == null || hPorts.Count() == 0) //普通优先级
                    {
                        // No active high port: Ready normal ports are started, which leaves them
                        // paused because Start pauses normal ports, and paused ones are resumed. A
                        // port started here gathers only after a later pass resumes it.
                        nPorts.ToList().ForEach(n =>
                        {
                            switch (n.Status)
                            {
                                case PortStatus.Ready:
                                    n.Start();
                                    break;
                                case PortStatus.Pause:
                                    n.Set();
                                    break;
                                default:
                                    break;
                            }
                        });
                    }
                    else//优先采集
                    {
                        // Some high port is active, so every gathering normal port is paused
                        // before high ports in Ready are started and paused ones resumed. Example:
                        // with A high and paused and B normal and gathering, B is paused and then
                        // A resumes.
                        nPorts.ToList().ForEach(n =>
                        {
                            switch (n.Status)
                            {
                                case PortStatus.Gathering:
                                    n.Pause();
                                    break;
                                default:
                                    break;
                            }
                        });

                        hPorts.ToList().ForEach(h =>
                        {
                            switch (h.Status)
                            {
                                case PortStatus.Ready:
                                    h.Start();
                                    break;
                                case PortStatus.Pause:
                                    h.Set();
                                    break;

                                default:
                                    break;
                            }
                        });
                    }
                }
            }
        }
    }
}
