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
        /// The recorders that show as protocol devices (SDK type 0, setting mode): the ones the
        /// protocol framework lists and links.
        /// </summary>
        public static List<Recorder> ProtocolDevices()
        {
            return Present().Where(r => r.SdkType == 0 && !r.IsDiskMode).ToList();
        }

        /// <summary>
        /// The recorders that show as a mass-storage volume (disk mode, any SDK type).
        /// </summary>
        public static List<Recorder> Volumes()
        {
            return Present().Where(r => r.IsDiskMode).ToList();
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
    /// Polls the protocol devices and reports each one that appears or goes, with true for a link
    /// and false for a removal. Recorders present when it starts are not reported.
    /// </summary>
    public sealed class RecorderWatcher : IDisposable
    {
        private readonly Action<Recorder, bool> _changed;
        private readonly Timer _timer;
        private readonly object _sync = new object();
        private Dictionary<string, Recorder> _known;

        public RecorderWatcher(Action<Recorder, bool> changed, int intervalMs = 200)
        {
            _changed = changed;
            _known = Snapshot();
            _timer = new Timer(_ => Poll(), null, intervalMs, intervalMs);
        }

        private static Dictionary<string, Recorder> Snapshot()
        {
            return Recorders.ProtocolDevices().ToDictionary(r => r.Folder);
        }

        private void Poll()
        {
            if (!Monitor.TryEnter(_sync))
            {
                return;
            }
            try
            {
                Dictionary<string, Recorder> before = _known, now = Snapshot();
                _known = now;
                foreach (var gone in before.Keys.Except(now.Keys))
                {
                    _changed(before[gone], false);
                }
                foreach (var added in now.Keys.Except(before.Keys))
                {
                    _changed(now[added], true);
                }
            }
            catch (Exception)
            {
                // A folder going while it is read is seen again at the next poll; a failing
                // listener must not end the polling thread.
            }
            finally
            {
                Monitor.Exit(_sync);
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
