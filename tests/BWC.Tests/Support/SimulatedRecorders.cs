using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace BWC.Tests.Support
{
    /// <summary>
    /// Makes simulated recorder folders, as one makes them by hand (see the README, "Simulated
    /// recorders"), under a fresh temporary root that it sets as RECORDER_SIM_ROOT; Dispose removes
    /// the root. The root is process-wide, so a test class that uses this joins the
    /// <see cref="Collection"/> collection, which runs alone.
    /// </summary>
    public sealed class SimulatedRecorders : IDisposable
    {
        public const string Collection = "Simulated recorders";

        public SimulatedRecorders()
        {
            Root = Path.Combine(Path.GetTempPath(), "bwc-recorders-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("RECORDER_SIM_ROOT", Root);
        }

        public string Root { get; }

        /// <summary>
        /// Plugs in a recorder: &lt;root&gt;/&lt;sn&gt;/ with its disk/ folders and a state.txt of
        /// mode (setting or disk), then the given key=value lines. Returns the folder.
        /// </summary>
        public string Add(string sn, string mode, params string[] state)
        {
            string folder = Path.Combine(Root, sn);
            foreach (string sub in new[] { "MISC", "GPS", "GPX", "DCIM/video", "DCIM/photo", "DCIM/audio" })
            {
                Directory.CreateDirectory(Path.Combine(folder, "disk", sub));
            }
            var lines = new List<string> { "mode=" + mode };
            lines.AddRange(state);
            File.WriteAllLines(Path.Combine(folder, "state.tmp"), lines);
            File.Move(Path.Combine(folder, "state.tmp"), Path.Combine(folder, "state.txt"));
            return folder;
        }

        /// <summary>
        /// A file on the recorder's disk/, at a path with '/'.
        /// </summary>
        public string DiskFile(string sn, string path)
        {
            return Path.Combine(Root, sn, "disk", path);
        }

        /// <summary>
        /// Waits up to five seconds for the condition, for what the simulator's watcher reports.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RECORDER_SIM_ROOT", null);
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }

    [CollectionDefinition(SimulatedRecorders.Collection, DisableParallelization = true)]
    public class SimulatedRecordersCollection
    {
    }
}
