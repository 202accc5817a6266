/*
 * Drives the JalrevanDeviceManager held by the shared fixture against simulated recorder folders,
 * the way its outside caller would. Each test plugs a recorder with its own serial and port, then
 * either calls a manager query or submits a task and waits in the fixture's callback queues for
 * the task's final report, where state 2 is failure and 3 is success. It then checks the
 * recorder's folder, state.txt and vendor.log. The fixture and its queues are shared by every test
 * in the class, so each test filters reports by serial, and a test that changes shared static
 * state puts it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BWC.Tests.Support;
using GALTANEX.DeviceService.Model;
using Ionic.Zip;
using JALREVAN.StructInfo;
using JALREVAN.WsJalrevanG10.Commom;
using Xunit;
using static BWC.Tests.DeviceService.DeviceServiceFixture;
using static BWC.Tests.WsJalrevan.WsJalrevanFixture;
using Service = GALTANEX.DeviceService.DeviceService;

namespace BWC.Tests.WsJalrevan
{
    /// <summary>
    /// The service entry's jobs through JalrevanDeviceManager, as its outside caller runs them, on
    /// simulated recorders; each test plugs its own recorders at its own port.
    /// </summary>
    [Collection(SimulatedRecorders.Collection)]
    public class WsJalrevanTests : IClassFixture<WsJalrevanFixture>
    {
        /// <summary>Model numbers of families the device service sends reboot, power off and charged time to.</summary>
        private const string Gc550 = "500000000H0000000000000000000000000000000000100000", Sc580D = "500000000F00000000000000000000000000000000A0000000";

        /// <summary>
        /// One fixture instance serves the whole class through IClassFixture, and its report queues
        /// keep reports from earlier tests, which is why every lookup filters by TEI.
        /// </summary>
        private readonly WsJalrevanFixture _fixture;
        private readonly JALREVAN.WsJalrevanService.JalrevanDeviceManager _manager;

        public WsJalrevanTests(WsJalrevanFixture fixture)
        {
            _fixture = fixture;
            _manager = fixture.Manager;
        }

        /// <summary>
        /// Returns a new folder named name under the device service's Files folder. The GUID-named
        /// parent keeps tests that both ask for "evidence" from sharing a destination.
        /// </summary>
        private string Folder(string name)
        {
            string folder = Path.Combine(_fixture.Devices.Files, Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Submits a gathering task for sn into dest and blocks until its final report. The
        /// OnlineGuid has to match the link the recorder reported; the refusal test shows that a
        /// different GUID makes SetTaskGaInfo return false.
        /// </summary>
        private ExecGaStatusInfo Gather(string sn, string dest, string onlineGuid)
        {
            Assert.True(_manager.SetTaskGaInfo(new TaskGaInfo { Path = dest, TEI = sn, TaskID = "1", UPwd = AdminPassword, OnlineGuid = onlineGuid }));
            // Final returns the first final report it finds for sn. Because the Ga queue is never
            // cleared, a second Gather on the same serial would get the earlier report.
            return Final(_fixture.Ga, g => g.TEI, g => g.State, sn);
        }

        /// <summary>
        /// Asks the recorder to switch to disk mode. The switch happens asynchronously, so this
        /// waits for both GetDeviceMode to return 1 and the device service to know the recorder's
        /// disk volume path, so that later disk-file steps see the disk.
        /// </summary>
        private void ToDiskMode(string sn)
        {
            Assert.True(_manager.SetPreGatherTask(new TaskGaInfo { TEI = sn, UPwd = AdminPassword }));
            Assert.True(WaitFor(() => _manager.GetDeviceMode(sn) == 1 && !string.IsNullOrEmpty(Service.Instance.FindDeviceBySN(sn)?.DiskVolumePhysicalPath)),
                sn + " not in disk mode");
        }

        [Fact]
        public void RecorderLinkingAndUnlinkingIsReportedAndItsPortListed()
        {
            // Port 1 on hub 2, the hub that Plug always writes, gives the port name "2-1".
            TerminalStatusInfo linked = _fixture.Plug("W100001", 1);
            Assert.Equal(ModelNumber, linked.Model);
            Assert.Equal("2-1", linked.PortName);
            Assert.False(string.IsNullOrEmpty(linked.OnlineGuid));

            // GetPortInfo fills the caller's array. count goes in as its capacity and comes out as
            // the number filled, so it is reset to the array length before the second call.
            var ports = new QueryPortInfo[16];
            int count = ports.Length;
            Assert.True(_manager.GetPortInfo(ref ports, ref count));
            Assert.Contains(ports.Take(count), p => p.TEI == "W100001" && p.PortName == "2-1" && p.Model == ModelNumber);
            // Setting a priority list and then clearing it with null is only checked for not
            // throwing.
            _manager.SetPriorityPorts(new List<string> { "2-1" });
            _manager.SetPriorityPorts(null);

            // Deleting the recorder's folder is the simulated unplug. The watcher should then
            // report state 0, and the port should drop out of the port list.
            Directory.Delete(Path.Combine(_fixture.Devices.Recorders.Root, "W100001"), true);
            Assert.True(WaitFor(() => _fixture.Terminal.Any(t => t.TEI == "W100001" && t.State == "0")));
            count = ports.Length;
            _manager.GetPortInfo(ref ports, ref count);
            Assert.DoesNotContain(ports.Take(count), p => p.TEI == "W100001");
        }

        [Fact]
        public void DeviceQueriesAnswerInSettingAndDiskMode()
        {
            // The extra state lines give the values the queries below read back: battery 60, 95
            // charged minutes and a 2048 capacity. The Sc580D family is one the service sends
            // charged time to.
            _fixture.Plug("W100002", 2, Sc580D, "battery=60", "charged_mins=95", "tf_capacity=2048");

            Assert.Equal(0, _manager.GetDeviceMode("W100002"));
            Assert.Equal(0, _manager.GetDeviceUsingMode("W100002"));
            // GetDeviceInfo reports the capacity as the string "2048M", while GetDiskTotalSpace
            // and GetDiskFreeSpace return the bare number.
            Assert.Equal(TaskExecutedStatusCodes.ReadDeviceInfoSuccess, _manager.GetDeviceInfo("W100002", "admin", AdminPassword, out DeviceInfo info));
            Assert.Equal("V1.0.00.000.0001", info.SWVersion);
            Assert.Equal("60", info.BatteryEnergy);
            Assert.Equal("2048M", info.DiskTotalSpace);
            Assert.Equal(2048, _manager.GetDiskTotalSpace("W100002"));
            Assert.Equal(2048, _manager.GetDiskFreeSpace("W100002"));
            // An unknown serial gives -1, while a linked recorder in setting mode gives 0.
            Assert.Equal(-1, _manager.GetDeviceMode("W199999"));

            // Battery and charged minutes are asserted only after the switch to disk mode.
            ToDiskMode("W100002");
            Assert.Equal(60, _manager.GetBatteryEnergy("W100002"));
            Assert.Equal(95, _manager.GetChangedTimeMins("W100002"));
        }

        [Fact]
        public void GatheringCopiesTheRecorderFilesWithTheirCompanionsAndDeletesThem()
        {
            string guid = _fixture.Plug("W100003", 3).OnlineGuid;
            // Each file's content is its own relative path, so the text comparison below proves
            // that every file landed at the matching path under dest/serial.
            string[] files = { "MISC/metas.data", "MISC/log_1.txt", "GPS/a.gps", "DCIM/video/V1.mp4", "DCIM/video/V1.meta.xml", "DCIM/photo/P1.jpg", "GPX/t.gpx" };
            foreach (string file in files)
            {
                _fixture.DiskFile("W100003", file, file);
            }
            string dest = Folder("evidence");

            ExecGaStatusInfo final = Gather("W100003", dest, guid);

            Assert.Equal("3", final.State);
            Assert.Equal(TaskExecutedStatusCodes.DataGatheringSuccess.ToString(), final.ErrMsg);
            // GPS files are left out of the text check because they arrive renamed. Only a name
            // ending in _a.gps is checked, and it must appear exactly once.
            foreach (string file in files.Where(f => !f.StartsWith("GPS")))
            {
                Assert.Equal(file, File.ReadAllText(Path.Combine(dest, "W100003", file)));
            }
            Assert.Single(Directory.GetFiles(Path.Combine(dest, "W100003", "GPS"), "*_a.gps"));
            // Per-file progress reports have state 1 and a Path other than dest. Separators are
            // normalised to '/' so the paths compare with dest-based strings. There is one report
            // per copied file, seven in all.
            List<string> reported = _fixture.Ga.Where(g => g.TEI == "W100003" && g.State == "1" && g.Path != dest)
                .Select(g => g.Path.Replace('\\', '/')).ToList();
            Assert.Equal(files.Length, reported.Count);
            // The video's .meta.xml companion has to be reported before the video itself.
            Assert.True(reported.IndexOf(dest + "/W100003/DCIM/video/V1.meta.xml") < reported.IndexOf(dest + "/W100003/DCIM/video/V1.mp4"));
            // After a successful gather the recorder's disk tree holds no files, so every source
            // file was deleted.
            Assert.Empty(Directory.GetFiles(Path.Combine(_fixture.Devices.Recorders.Root, "W100003", "disk"), "*", SearchOption.AllDirectories));
            Assert.Contains("gather_finished", _fixture.VendorLog("W100003"));
        }

        [Fact]
        public void GatheringFromARecorderUnpluggedMidCopyEndsAsFinishedByRemoval()
        {
            string guid = _fixture.Plug("W100004", 4).OnlineGuid;
            _fixture.DiskFile("W100004", "MISC/metas.data");
            _fixture.DiskFile("W100004", "DCIM/video/V1.mp4");
            string dest = Folder("evidence");
            // The first per-file progress report for this recorder deletes its folder, unplugging
            // it in the middle of the copy. The callback returns 0 as its own result.
            _fixture.OnGather = g =>
            {
                if (g.TEI == "W100004" && g.State == "1" && g.Path != dest)
                {
                    Directory.Delete(Path.Combine(_fixture.Devices.Recorders.Root, "W100004"), true);
                }
                return 0;
            };
            try
            {
                ExecGaStatusInfo final = Gather("W100004", dest, guid);

                Assert.Equal(TaskExecutedStatusCodes.GatherFinishedByDeviceRemoved.ToString(), final.ErrMsg);
                // The assertions expect metas.data to be copied before the unplug, and V1.mp4 not
                // to be copied at all.
                Assert.True(File.Exists(Path.Combine(dest, "W100004", "MISC", "metas.data")));
                Assert.False(File.Exists(Path.Combine(dest, "W100004", "DCIM", "video", "V1.mp4")));
            }
            finally
            {
                // OnGather belongs to the shared fixture, so it is cleared even when an assertion
                // fails, to keep later gathers unaffected.
                _fixture.OnGather = null;
            }
        }

        [Fact]
        public void GatheringIsRefusedForAnotherConnectionOrEndsInLackOfSpace()
        {
            _fixture.Plug("W100005", 5);
            string file = _fixture.DiskFile("W100005", "DCIM/video/V1.mp4");
            string dest = Folder("evidence");

            // A GUID that differs from the recorder's current link is refused outright, so no task
            // runs.
            Assert.False(_manager.SetTaskGaInfo(new TaskGaInfo { Path = dest, TEI = "W100005", UPwd = AdminPassword, OnlineGuid = Guid.NewGuid().ToString() }));

            // A destination without room: more free space asked for than any disk has.
            FieldInfo threshold = typeof(FileOperateEx).GetField("_diskSpaceThresholdValue", BindingFlags.NonPublic | BindingFlags.Static);
            // The private static threshold on FileOperateEx is read by reflection, saved, and
            // raised to 1e9 so that no destination has enough free space. Because it is static for
            // the whole process, it is restored in finally.
            object configured = threshold.GetValue(null);
            threshold.SetValue(null, 1e9);
            try
            {
                ExecGaStatusInfo final = Gather("W100005", dest, "");

                Assert.Equal("2", final.State);
                Assert.Equal(TaskExecutedStatusCodes.DataGatheringDiskSpaceLack.ToString(), final.ErrMsg);
                // A gather that fails on space leaves the source file on the recorder and sends
                // exactly one failure report.
                Assert.True(File.Exists(file));
                Assert.Equal(1, _fixture.Ga.Count(g => g.TEI == "W100005" && g.State == "2"));
            }
            finally
            {
                threshold.SetValue(null, configured);
            }
        }

        [Fact]
        public void FirmwareIsCopiedToTheRecorderWhichThenReboots()
        {
            // Gc550 is a family the service sends reboot to, which the end of this test relies on.
            _fixture.Plug("W100006", 6, Gc550);
            string package = Path.Combine(Folder("firmware"), "W1_V1.0.01.bin");
            File.WriteAllText(package, "firmware");
            // A second file beside the package checks that only the named package reaches the
            // recorder's disk.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(package), "other.txt"), "not sent");

            Assert.True(_manager.SetTaskFwInfo(new TaskFwInfo { Path = package, TEI = "W100006", TaskID = "1", UPwd = AdminPassword }));
            ExecFwStatusInfo final = Final(_fixture.Fw, f => f.TEI, f => f.State, "W100006");

            Assert.Equal("3", final.State);
            Assert.Equal(TaskExecutedStatusCodes.UpgradedSuccess.ToString(), final.ErrMsg);
            Assert.Equal("firmware", File.ReadAllText(_fixture.Devices.Recorders.DiskFile("W100006", "W1_V1.0.01.bin")));
            Assert.False(File.Exists(_fixture.Devices.Recorders.DiskFile("W100006", "other.txt")));
            // The reboot is asynchronous, so both the log entry and the return to setting mode are
            // waited for.
            Assert.True(WaitFor(() => _fixture.VendorLog("W100006").Contains("reboot")));
            // the recorder logs the reboot before it rewrites its state
            Assert.True(WaitFor(() => _fixture.State("W100006").Contains("mode=setting")));
        }

        [Fact]
        public void WriteFrequencyFromATemplateFolderAndReadFrequencyToATcfFile()
        {
            _fixture.Plug("W100007", 7);
            string folder = Folder("templates");
            // The base template sets item 4021 to 7. The .dtpl archive's AP entry sets item 4022.
            // The readme.xml lists both files with their sort order and type, and the .dtpl entry
            // names this recorder's serial.
            Template template = Service.Instance.GetDefaultTemplate(ModelNumber, ConfigVersion);
            Item(template, 4021).SetValue("7");
            Service.Instance.SaveTemplate(template, Path.Combine(folder, "base.tpl"), "");
            using (var zip = new ZipFile())
            {
                zip.AddEntry("AP", "<APXmlData><dbparam id=\"4022\" name_cn=\"\" name_en=\"\" value=\"Officer 12\" /></APXmlData>");
                zip.Save(Path.Combine(folder, "officer.dtpl"));
            }
            new XElement("readme", new XElement("templates",
                new XElement("template", new XElement("name", "base.tpl"), new XElement("sortNum", 1), new XElement("type", 0), new XElement("sn", "")),
                new XElement("template", new XElement("name", "officer.dtpl"), new XElement("sortNum", 2), new XElement("type", 1), new XElement("sn", "W100007"))))
                .Save(Path.Combine(folder, "readme.xml"));

            Assert.True(_manager.SetTaskWpInfo(new TaskWpInfo { Path = folder, TEI = "W100007", TaskID = "1", WPwd = AdminPassword }));
            Assert.Equal("3", Final(_fixture.Wp, w => w.TEI, w => w.State, "W100007").State);
            // The read task's final report carries the path of a .tcf file. Loading that file
            // shows both values, proving that the write applied both templates.
            Assert.True(_manager.SetTaskRpInfo(new TaskReadInfo { TEI = "W100007", TaskID = "2", Pwd = AdminPassword }));
            ExecReadStatusInfo read = Final(_fixture.Read, r => r.TEI, r => r.State, "W100007");

            Assert.Equal("3", read.State);
            Assert.Equal(".tcf", Path.GetExtension(read.Path));
            Template written = Service.Instance.LoadTemplate(read.Path, "");
            Assert.Equal("7", Item(written, 4021).RAMValue);
            Assert.Equal("Officer 12", Item(written, 4022).RAMValue);
        }

        [Fact]
        public void BatchWriteFrequencyFilesArePushedInSettingAndDiskMode()
        {
            _fixture.Plug("W100008", 8);
            string folder = Folder("push");
            // Writes a default template whose item 4022 holds alias and returns its path, so each
            // push carries a value that can be told apart from the others.
            string Save(string name, string alias)
            {
                Template template = Service.Instance.GetDefaultTemplate(ModelNumber, ConfigVersion);
                Item(template, 4022).SetValue(alias);
                string path = Path.Combine(folder, name);
                Service.Instance.SaveTemplate(template, path, "");
                return path;
            }
            string Push(string path)
            {
                // The push queue is emptied before each push. Final returns the first final report
                // it finds, and all four pushes use the same serial, so a stale report would
                // otherwise be picked up.
                while (_fixture.Push.TryDequeue(out _))
                {
                }
                Assert.True(_manager.PushBatchWriteFrequencyFile(new TaskPfInfo { Path = path, TEI = "W100008", TaskID = "1", Pwd = AdminPassword }));
                return Final(_fixture.Push, p => p.TEI, p => p.State, "W100008").ErrMsg;
            }
            string cps = _fixture.Devices.Recorders.DiskFile("W100008", "cpstemplate.xml");
            // In disk mode the pushed value is checked in cpstemplate.xml on the recorder's disk.
            // In setting mode it is checked through ReadFrequency.
            string Alias() => XDocument.Load(cps).Descendants("parameter").First(p => (string)p.Attribute("id") == "4022").Attribute("value").Value;

            Assert.Equal(TaskExecutedStatusCodes.PushFileSuccess.ToString(), Push(Save("a.tpl", "Pushed tpl")));
            Assert.Equal("Pushed tpl", Item(Service.Instance.ReadFrequency("W100008", AdminPassword), 4022).RAMValue);
            Assert.Equal(TaskExecutedStatusCodes.PushFileSuccess.ToString(), Push(Save("b.xtpl", "Pushed xtpl")));
            Assert.Equal("Pushed xtpl", Item(Service.Instance.ReadFrequency("W100008", AdminPassword), 4022).RAMValue);

            ToDiskMode("W100008");
            Assert.Equal(TaskExecutedStatusCodes.PushFileSuccess.ToString(), Push(Save("c.tpl", "Disk tpl")));
            Assert.Equal("Disk tpl", Alias());
            Assert.Equal(TaskExecutedStatusCodes.PushFileSuccess.ToString(), Push(Save("d.xtpl", "Disk xtpl")));
            Assert.Equal("Disk xtpl", Alias());
        }

        [Fact]
        public void OfficerInfoIsSetReadAndSentAsFileAndTheSignatureKeyPushed()
        {
            _fixture.Plug("W100009", 9);
            var officer = new ZFYInfo { UserNo = "1234567", UserName = "Li Lei", UnitNo = "7654321", UnitName = "Unit One" };
            string key = Path.Combine(Folder("key"), "sign.key");
            File.WriteAllText(key, "key");
            string ids = Path.Combine(Path.GetDirectoryName(key), "ids.xml");
            File.WriteAllText(ids, "<ids />");

            // The officer record is set and then read back. error stays 0 on success.
            Assert.Equal(TaskExecutedStatusCodes.SetZFYSuccess, _manager.SetZFYInfo("W100009", officer, AdminPassword));
            int error = 0;
            ZFYInfo read = _manager.GetZFYInfo("W100009", AdminPassword, ref error);
            Assert.Equal(0, error);
            Assert.Equal("Li Lei", read.UserName);
            Assert.Equal("7654321", read.UnitNo);
            Assert.Equal(TaskExecutedStatusCodes.SendKeySuccess, _manager.SendVideoDigitalSignatureKey("W100009", key));
            // The signature key must land exactly once, somewhere under the recorder's files
            // folder.
            Assert.Single(Directory.GetFiles(Path.Combine(_fixture.Devices.Recorders.Root, "W100009", "files"), "sign.key", SearchOption.AllDirectories));
            // Sending officer info as a file is refused in setting mode and accepted only after
            // the switch to disk mode.
            Assert.Equal(TaskExecutedStatusCodes.CopyZFYInfoToDeviceNotSupportOnSettingMode, _manager.SetZFYInfoOnFile("W100009", ids));

            ToDiskMode("W100009");
            Assert.Equal(0, _manager.SetZFYInfoOnFile("W100009", ids));
            Assert.Equal("<ids />", File.ReadAllText(_fixture.Devices.Recorders.DiskFile("W100009", "ids.xml")));
            // The copy to disk also leaves an ids.xml.bak beside ids.xml.
            Assert.True(File.Exists(_fixture.Devices.Recorders.DiskFile("W100009", "ids.xml.bak")));
            officer.UserName = "Han Mei";
            // Setting officer info again while in disk mode is expected to log "translate" and
            // remove ids.xml from the disk.
            Assert.Equal(TaskExecutedStatusCodes.SetZFYSuccess, _manager.SetZFYInfo("W100009", officer, AdminPassword));
            Assert.Contains("translate", _fixture.VendorLog("W100009"));
            Assert.False(File.Exists(_fixture.Devices.Recorders.DiskFile("W100009", "ids.xml")));
        }

        [Fact]
        public void DeviceControlReachesTheRecorder()
        {
            _fixture.Plug("W100010", 10, Gc550);

            Assert.True(_manager.SetDeviceTime("W100010", new DateTime(2024, 5, 6, 7, 8, 9)));
            Assert.True(_manager.DisableBussinessInMixedMode("W100010"));
            Assert.True(_manager.SetSDKPassword(AdminPassword));
            // ClearLogsBefore is only checked for not throwing.
            _manager.ClearLogsBefore();
            ToDiskMode("W100010");
            // Switching back to setting mode rewrites state.txt, so the recorder is put into disk
            // mode again before the reboot.
            Assert.True(_manager.SwitchDiskModeToSettingMode("W100010"));
            Assert.Contains("mode=setting", _fixture.State("W100010"));
            ToDiskMode("W100010");
            Assert.Equal(0, _manager.RebootDevice("W100010"));
            Assert.Contains("reboot", _fixture.VendorLog("W100010"));
            // After the reboot the recorder returns to setting mode asynchronously, so the mode is
            // waited for before power off.
            Assert.True(WaitFor(() => _manager.GetDeviceMode("W100010") == 0));
            Assert.Equal(0, _manager.PowerOff("W100010"));
            Assert.Contains("power=off", _fixture.State("W100010"));
            // The fixture's Dispose calls ReleaseResourceBeforeTerminated again at the end of the
            // class.
            Assert.Equal(0, _manager.ReleaseResourceBeforeTerminated());
        }
    }
}
