// Stand-in for the body-worn recorders on the USB bus: a recorder is a folder <root>/<SN>/ that
// holds a state.txt; plugging it in is the folder appearing, unplugging is the folder going.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace RecorderSimulator
{
    /// <summary>
    /// The recorders plugged in now, found under the root folder at every call.
    /// </summary>
    public static class Recorders
    {
        /// <summary>
        /// Environment variable naming the root folder; without it the root is
        /// &lt;app base&gt;/devices.
        /// </summary>
        public const string RootVariable = "RECORDER_SIM_ROOT";

        public static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable(RootVariable);
                return string.IsNullOrEmpty(root) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices") : root;
            }
        }

        /// <summary>
        /// Every recorder plugged in and powered on, ordered by serial number.
        /// </summary>
        public static List<Recorder> Present()
        {
            var recorders = new List<Recorder>();
            if (!Directory.Exists(Root))
            {
                return recorders;
            }
            foreach (string folder in Directory.GetDirectories(Root).OrderBy(f => f, StringComparer.Ordinal))
            {
                var recorder = new Recorder(folder);
                if (recorder.IsPresent)
                {
                    recorders.Add(recorder);
                }
            }
            return recorders;
        }

        /// <summary>
        /// The recorders that show as protocol devices (SDK type 0, setting mode, not switching):
        /// the ones the protocol framework lists and links.
        /// </summary>
        public static List<Recorder> ProtocolDevices()
        {
            return Present().Where(r => r.SdkType == 0 && !r.IsDiskMode && !r.IsSwitching).ToList();
        }

        /// <summary>
        /// The recorders that show as a mass-storage volume (disk mode, any SDK type, not
        /// switching).
        /// </summary>
        public static List<Recorder> Volumes()
        {
            return Present().Where(r => r.IsDiskMode && !r.IsSwitching).ToList();
        }

        /// <summary>
        /// The protocol device with this serial number, or null.
        /// </summary>
        public static Recorder FindDevice(string sn)
        {
            return ProtocolDevices().FirstOrDefault(r => r.SN == sn);
        }

        /// <summary>
        /// The disk-mode recorder whose volume label or volume path is given, or null.
        /// </summary>
        public static Recorder FindVolume(string volume)
        {
            if (string.IsNullOrEmpty(volume))
            {
                return null;
            }
            string path = volume.Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
            return Volumes().FirstOrDefault(r => string.Equals(r.VolumeLabel, volume, StringComparison.OrdinalIgnoreCase)
                || string.Equals(r.DiskPath, path, StringComparison.Ordinal));
        }
    }

    /// <summary>
    /// Polls the USB devices the recorders show as, protocol devices and (in disk mode) volumes,
    /// and reports each one that appears or goes, with its device path and true for a link, false
    /// for a removal. Devices present when it starts are not reported.
    /// </summary>
    public sealed class RecorderWatcher : IDisposable
    {
        private readonly Action<Recorder, string, bool> _changed;
        private readonly ManualResetEvent _stopped = new ManualResetEvent(false);
        private Dictionary<Tuple<string, string>, Recorder> _known;

        /// <summary>
        /// Polls on a thread of its own, so a busy thread pool does not delay a removal past the
        /// arrival that follows it.
        /// </summary>
        public RecorderWatcher(Action<Recorder, string, bool> changed, int intervalMs = 200)
        {
            _changed = changed;
            _known = Snapshot();
            new Thread(() =>
            {
                while (!_stopped.WaitOne(intervalMs))
                {
                    Poll();
                }
            }) { IsBackground = true, Name = "RecorderWatcher" }.Start();
        }

        /// <summary>
        /// The devices by recorder folder and device path.
        /// </summary>
        private static Dictionary<Tuple<string, string>, Recorder> Snapshot()
        {
            return Recorders.ProtocolDevices().Select(r => Tuple.Create(r, r.DevicePath))
                .Concat(Recorders.Volumes().Select(r => Tuple.Create(r, r.VolumeDevicePath)))
                .ToDictionary(d => Tuple.Create(d.Item1.Folder, d.Item2), d => d.Item1);
        }

        private void Poll()
        {
            try
            {
                Dictionary<Tuple<string, string>, Recorder> before = _known, now = Snapshot();
                _known = now;
                foreach (var gone in before.Keys.Except(now.Keys))
                {
                    _changed(before[gone], gone.Item2, false);
                }
                foreach (var added in now.Keys.Except(before.Keys))
                {
                    _changed(now[added], added.Item2, true);
                }
            }
            catch (Exception)
            {
                // A folder going while it is read is seen again at the next poll; a failing
                // listener must not end the polling thread.
            }
        }

        public void Dispose()
        {
            _stopped.Set();
        }
    }
}
