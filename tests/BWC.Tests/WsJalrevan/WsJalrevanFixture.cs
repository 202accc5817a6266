using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using BWC.Tests.DeviceService;
using JALREVAN.StructInfo;
using JALREVAN.WsJalrevanService;
using Xunit;

namespace BWC.Tests.WsJalrevan
{
    /// <summary>
    /// The service entry as its outside caller starts it: a JalrevanDeviceManager with the eight
    /// callbacks registered, over the device service the DeviceService tests start (one per
    /// process), keeping every report the callbacks receive.
    /// </summary>
    public sealed class WsJalrevanFixture : IDisposable
    {
        public WsJalrevanFixture()
        {
            Devices = new DeviceServiceFixture();
            // The read task keeps its files under %TEMP%, which a Windows service has.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TEMP")))
            {
                Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
            }
            Manager = new JalrevanDeviceManager();
            Manager.RegisterCallback(p => { }, Terminal.Enqueue, Wp.Enqueue, Fw.Enqueue,
                g =>
                {
                    Ga.Enqueue(g);
                    return OnGather?.Invoke(g) ?? 0;
                },
                (type, name) => true, Read.Enqueue, Push.Enqueue);
        }

        public DeviceServiceFixture Devices { get; }

        public JalrevanDeviceManager Manager { get; }

        public ConcurrentQueue<TerminalStatusInfo> Terminal { get; } = new ConcurrentQueue<TerminalStatusInfo>();
        public ConcurrentQueue<ExecWpStatusInfo> Wp { get; } = new ConcurrentQueue<ExecWpStatusInfo>();
        public ConcurrentQueue<ExecFwStatusInfo> Fw { get; } = new ConcurrentQueue<ExecFwStatusInfo>();
        public ConcurrentQueue<ExecGaStatusInfo> Ga { get; } = new ConcurrentQueue<ExecGaStatusInfo>();
        public ConcurrentQueue<ExecReadStatusInfo> Read { get; } = new ConcurrentQueue<ExecReadStatusInfo>();
        public ConcurrentQueue<ExecPushFileStatusInfo> Push { get; } = new ConcurrentQueue<ExecPushFileStatusInfo>();

        /// <summary>
        /// What the gathering callback does besides keeping the report; its result is the callback's.
        /// </summary>
        public Func<ExecGaStatusInfo, int> OnGather { get; set; }

        /// <summary>
        /// Plugs in a setting-mode recorder at hub 2, the given port (each test its own), and waits
        /// for its link report; returns the report.
        /// </summary>
        public TerminalStatusInfo Plug(string sn, int port, string modelNumber = DeviceServiceFixture.ModelNumber, params string[] state)
        {
            Devices.Recorders.Add(sn, "setting", new[] { "model_name=DSJ-T1", "model_number=" + modelNumber,
                "config_version=" + DeviceServiceFixture.ConfigVersion, "fw_version=V1.0.00.000.0001",
                "admin_password=" + DeviceServiceFixture.AdminPassword, "hub=2", "port=" + port }.Concat(state).ToArray());
            Assert.True(DeviceServiceFixture.WaitFor(() => Terminal.Any(t => t.TEI == sn && t.State == "1")), sn + " not linked");
            return Terminal.Last(t => t.TEI == sn && t.State == "1");
        }

        /// <summary>
        /// A file on the recorder's disk, with its text.
        /// </summary>
        public string DiskFile(string sn, string path, string text = "data")
        {
            string file = Devices.Recorders.DiskFile(sn, path);
            File.WriteAllText(file, text);
            return file;
        }

        public string State(string sn)
        {
            return File.ReadAllText(Path.Combine(Devices.Recorders.Root, sn, "state.txt"));
        }

        public string VendorLog(string sn)
        {
            string log = Path.Combine(Devices.Recorders.Root, sn, "vendor.log");
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        /// <summary>
        /// Waits for a task's final report (failure 2 or success 3) among the given ones.
        /// </summary>
        public static T Final<T>(ConcurrentQueue<T> reports, Func<T, string> tei, Func<T, string> state, string sn)
        {
            Func<T, bool> final = r => tei(r) == sn && (state(r) == "2" || state(r) == "3");
            Assert.True(DeviceServiceFixture.WaitFor(() => reports.Any(final)), "no final report for " + sn);
            return reports.First(final);
        }

        public void Dispose()
        {
            Manager.ReleaseResourceBeforeTerminated();
            Manager.ClosePortService();
            Devices.Dispose();
        }
    }
}
