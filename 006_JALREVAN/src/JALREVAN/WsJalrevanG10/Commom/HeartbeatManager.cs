/*
 * Keeps a periodic heartbeat going to each device through DeviceService. A singleton maps each
 * device id to a generation number. StartSendHeartbeatTo sends one probe heartbeat, and only if
 * that returns 0 does it add or bump the entry and start a long-running loop bound to that
 * generation. A loop ends when running is cleared, its entry is removed or a newer generation
 * replaces it. StopSendHeartbeatTo removes one device, and StopAllHeartbeat clears running and
 * removes every device.
 */
using GALTANEX.DeviceService;
using log4net;
using Logging;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace JALREVAN.WsJalrevanG10.Commom
{
    // Aliased here: GALTANEX.DeviceService holds a namespace of the same name.
    using AppLogger = Logging.AppLogger;

    /// <summary>
    /// the heartbeat manager
    /// </summary>
    public class HeartbeatManager
    {
        /// <summary>
        /// This maps a device id to its current loop generation.
        /// </summary>
        private ConcurrentDictionary<string, int> cochs;
        /// <summary>
        /// Nothing in this class sets this back to true, so after StopAllHeartbeat any newly
        /// started loop exits at its first check.
        /// </summary>
        private bool running = true;
        private ulong _taskBit = 0;

        private ulong GetNewSessionId
        {
            get
            {
                // Zero marks "not yet created". The id is built once per instance and then reused
                // for every device and heartbeat.
                if (_taskBit == 0)
                {
                    // generate a new session id with bit taskbit|UTC timens.
                    var rnu = new Random();

                    // A random value from 0x1111 to 0xfffe fills the top 16 bits. The milliseconds
                    // since 1970 stay far below 2^48, so they sit in the low 48 bits without
                    // overlapping.
                    _taskBit = ((ulong)rnu.Next(0x1111, 0xffff) << 48) + (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds;
                }
                return _taskBit;
            }
        }

        private static HeartbeatManager _instance = null;
        private static readonly object SyncHelper = new object();

        public static HeartbeatManager Instance
        {
            get
            {
                // Double-checked locking creates the single instance at most once across threads.
                if (_instance == null)
                {
                    lock (SyncHelper)
                    {
                        if (_instance == null)
                        {
                            _instance = new HeartbeatManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// construction with the instance creating, 初始化缓存
        /// </summary>
        private HeartbeatManager()
        {
            cochs = new ConcurrentDictionary<string, int>();
            running = true;
            running = true;
        }

        /// <summary>
        /// StopAllHeartbeat
        /// </summary>
        public void StopAllHeartbeat()
        {
            AppLogger.LogInfo("Stop all Heartbeat timer");
            // Running is cleared first so all loops and their sleeps stop. Each device then gets a
            // stop command and its entry removed, working from a snapshot of the keys.
            running = false;
            Thread.Sleep(10);
            int v;
            var lsndn = cochs.Keys.ToList();
            if(lsndn == null)
                return;
            AppLogger.LogInfo("send stop Heartbeat to devices, count:" + lsndn.Count());
            foreach (var n in lsndn)
            {
                SendStopHeartbeatToDevice(n);
                cochs.TryRemove(n, out v);
            }
        }

        /// <summary>
        /// 开始给设备发送心跳
        /// </summary>
        /// <param name="sn">设备DeviceIdentifier</param>
        public void StartSendHeartbeatTo(string sn)
        {
            if(string.IsNullOrWhiteSpace(sn))
                return;
            AppLogger.LogInfo(string.Format("[StartHeartbeat] start to send heartbeat to device:{0} id={1}", sn, GetNewSessionId));

            // A nonzero result, including -1 from an exception, is treated as the device not
            // supporting heartbeats, so no entry or loop is created.
            if(SendHeartbeatToDevice(sn) != 0)
            {
                AppLogger.LogInfo(string.Format("[StartHeartbeat] send heartbeat to device:{0} fail, device not support", sn));
                return;
            }
            try
            {
                // Starting again for a device already tracked moves its entry to a new generation,
                // so the earlier loop ends and only the new one keeps running.
                cochs.AddOrUpdate(sn, 0, (k, old) => old + 1);
                // A first start stores generation 0. A second start stores 1, so the loop holding
                // 0 fails IsCurrentLoop and exits.
                this.StartSendHeartbeatThread(sn);
            }
            catch (Exception ex)
            {
                AppLogger.LogErrorWithException(string.Format("[StartHeartbeat] start to send heartbeat to device:{0} fail", sn), ex);
            }
            return;
        }

        public void StartSendHeartbeatThread(string sn)
        {
            AppLogger.LogInfo(string.Format("[StartSendHeartbeatThread] send heartbeat to device {0}, loop in 10 seconds", sn));
            int gen;
            // If the id has no entry, gen becomes 0 and IsCurrentLoop is false. The loop then
            // exits at once and falls through to sending a stop command.
            cochs.TryGetValue(sn, out gen);
            Task.Factory.StartNew
            (
                () =>
                {
                    // A loop runs until everything is stopped or the device's entry is removed or
                    // replaced, sending about every 5 seconds plus the send time.
                    while (this.running && IsCurrentLoop(sn, gen))
                    {
                        DateTime t = DateTime.Now;
                        AppLogger.LogDebug(string.Format("[StartSendHeartbeatThread] begin send heartbeat to device:{0}", sn));
                        var ti = SendHeartbeatToDevice(sn);
                        var milliseconds = (int)(DateTime.Now-t).TotalMilliseconds;
                        // The one-second threshold only chooses between a debug log and a warning.
                        if (milliseconds < 1000) // heartbeat each second.
                            AppLogger.LogDebug(string.Format("[StartSendHeartbeatThread] end   send heartbeat to device:{0}", sn));
                        else
                            AppLogger.LogWarning(string.Format("[StartSendHeartbeatThread] end send heartbeat to device:{0}, milisecnds {1}", sn, milliseconds));


                        Sleep(sn, 5000);
                    }
                    AppLogger.LogInfo(string.Format("[StartSendHeartbeatThread] quit send heartbeat to device {0}", sn));
                    int now;
                    // When a newer generation took over, the stop command is skipped so the new
                    // loop keeps running. When the entry was removed, the stop is sent here again.
                    if (cochs.TryGetValue(sn, out now) && now != gen)
                        return;
                    SendStopHeartbeatToDevice(sn);
                    AppLogger.LogInfo(string.Format("[StartSendHeartbeatThread] send stop heartbeat to device {0} when quit send heartbeat loop.", sn));
                },
                TaskCreationOptions.LongRunning
            );
        }

        private bool IsCurrentLoop(string sn, int gen)
        {
            int cur;
            return cochs.TryGetValue(sn, out cur) && cur == gen;
        }

        /// <summary>
        /// Sleeps in one-second steps, at most msSec/1000 of them; 5000 gives up to five steps. It
        /// leaves early on the deadline, when running clears or when the entry is removed, and it
        /// checks presence only, not generation. Any msSec below 1000 does not wait at all.
        /// </summary>
        private void Sleep(string sn,int msSec)
        {
            var sndt = DateTime.Now;
            int sec = msSec / 1000;
            while (sec-- > 0 && sndt.AddMilliseconds(msSec) > DateTime.Now && running)
            {
                if(!cochs.ContainsKey(sn))
                    break;
                Thread.Sleep(1000);
            }
            var tt = (DateTime.Now - sndt).TotalMilliseconds;
            if (tt > msSec+100)
                AppLogger.LogWarning(string.Format("[Sleep] send heartbeat to device {0} time interval is {1} ms", sn,  tt));
        }

        /// <summary>
        /// 停止给设备发送心跳
        /// </summary>
        /// <param name="sn">设备DeviceIdentifier</param>
        public void StopSendHeartbeatTo(string sn)
        {
            if(string.IsNullOrWhiteSpace(sn))
                return;
            // The stop command is sent whether or not the device has an entry, and it goes before
            // the removal.
            SendStopHeartbeatToDevice(sn);
            try
            {
                if(cochs.ContainsKey(sn))
                {
                    int v;
                    cochs.TryRemove(sn,out v);
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogErrorWithException(string.Format("[StopHeartbeat] stop send heartbeat to device:{0} fail.", sn), ex);
            }
        }

        private int SendHeartbeatToDevice(string s)
        {
            try 
            {
                // Returns the device service's result, with every device sharing the one session
                // id. Any exception is logged and turned into -1.
                return DeviceService.Instance.SendHeartbeat(s, GetNewSessionId);
            }
            catch (Exception ex)
            {
                AppLogger.LogErrorWithException(string.Format("[SendHeartbeatToDevice] send heartbeat to device:{0} fail", s), ex);   
            }
            return (-1);
        }

        private int SendStopHeartbeatToDevice(string sn)
        {
            AppLogger.LogInfo(string.Format("[SendStopHeartbeatToDevice] send stop heartbeat to device:{0}", sn));
            try
            {
                // Returns the device service's result; any exception is logged and turned into -1.
                return DeviceService.Instance.SendStopHeartbeat(sn);
            }
            catch (Exception ex)
            {

                AppLogger.LogErrorWithException(string.Format("[SendStopHeartbeatToDevice] send stop heartbeat to device:{0} fail", sn), ex);
            }
            return (-1);
        }
    }
}
