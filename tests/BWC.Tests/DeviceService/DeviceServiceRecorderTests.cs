/*
 * Drives the device service against simulated recorders, one xUnit test per group of calls, and
 * checks each result twice: through the service's own answers and through the files in the
 * recorder's folder, which are state.txt, vendor.log, settings/<code>.txt and files/<id>/. Every
 * test works on serials no other test uses, either ones the shared fixture plugged in or ones it
 * plugs itself. Helpers read those files back: State takes the last key=value entry, Setting
 * decodes the last hex entry of a SET code, and VendorLog gives empty text for a missing log.
 * Checks that depend on plugging, mode changes or unplugging go through WaitFor, because the
 * service only sees these after a link notification or its periodic scan.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using BWC.Tests.Support;
using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceService.Exceptions;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.Model.Authority;
using Xunit;
using static BWC.Tests.DeviceService.DeviceServiceFixture;
using Service = GALTANEX.DeviceService.DeviceService;

namespace BWC.Tests.DeviceService
{
    /// <summary>
    /// The device service's calls besides parameters, on simulated recorders: modes, passwords,
    /// officer info, status, control, apps, file pushes and disk-mode notifications.
    /// </summary>
    [Collection(SimulatedRecorders.Collection)]
    public class DeviceServiceRecorderTests : IClassFixture<DeviceServiceFixture>
    {
        /// <summary>Model numbers of the families whose disk-mode commands the service gates by model.</summary>
        private static readonly string Gc550 = Model('5', 'H', '0', 'R'), Sc580D = Model('5', 'F', 'A', '0'), Vm750D = Model('7', 'S', 'A', 'H');

        private readonly DeviceServiceFixture _fixture;
        private readonly Service _service;

        /// <summary>
        /// xUnit builds a new instance for each test but passes the same fixture every time, so the
        /// plugged recorders and the registered service carry across tests.
        /// </summary>
        public DeviceServiceRecorderTests(DeviceServiceFixture fixture)
        {
            _fixture = fixture;
            _service = fixture.Service;
        }

        /// <summary>
        /// Builds a 50-character number of zeros with four positions set. For example, Model('5',
        /// 'H', '0', 'R') puts 5 at index 0, H at 9, 0 at 42 and R at 44. The three family fields
        /// differ only in these four characters.
        /// </summary>
        private static string Model(char series, char type, char hardware, char board)
        {
            char[] number = new string('0', 50).ToCharArray();
            number[0] = series;
            number[9] = type;
            number[42] = hardware;
            number[44] = board;
            return new string(number);
        }

        /// <summary>
        /// Plugs in setting-mode recorders (SN, model number, firmware version, then more state
        /// lines) and waits until the service lists them all.
        /// </summary>
        private void Plug(params string[][] recorders)
        {
            foreach (string[] r in recorders)
            {
                // Each recorder starts in setting mode with the fixture's admin and user
                // passwords. Anything after the firmware version, such as battery=64, is appended
                // as further state entries.
                _fixture.Recorders.Add(r[0], "setting", new[] { "model_name=DSJ-T1", "model_number=" + r[1], "fw_version=" + r[2],
                    "admin_password=" + AdminPassword, "user_password=" + UserPassword }.Concat(r.Skip(3)).ToArray());
            }
            // The test fails here if any recorder is still unlisted once WaitFor gives up, so no
            // later call runs against a missing device.
            Assert.True(WaitFor(() => recorders.All(r => _service.FindDeviceBySN(r[0]) != null)), "recorders not listed");
        }

        private bool Listed(string sn, DeviceMode mode)
        {
            // After a mode switch or a reboot the service may still report the old mode or no
            // device for a while, so this retries instead of checking once.
            return WaitFor(() => _service.FindDeviceBySN(sn) != null && _service.FindDeviceBySN(sn).DeviceMode == mode);
        }

        private string OnRecorder(string sn, string path)
        {
            return Path.Combine(_fixture.Recorders.Root, sn, path);
        }

        private string State(string sn, string key)
        {
            // Takes the last entry starting with key=, so a value a test appends overrides an
            // earlier one. Last throws if the key is absent.
            return File.ReadAllLines(OnRecorder(sn, "state.txt")).Last(l => l.StartsWith(key + "=")).Substring(key.Length + 1);
        }

        private string VendorLog(string sn)
        {
            // A recorder with no vendor traffic has no log yet. Returning empty text lets Contains
            // checks and WaitFor polls fail instead of throwing.
            return File.Exists(OnRecorder(sn, "vendor.log")) ? File.ReadAllText(OnRecorder(sn, "vendor.log")) : "";
        }

        /// <summary>
        /// The text the last SET of that code stored on the recorder.
        /// </summary>
        private string Setting(string sn, int setCode, Encoding encoding = null)
        {
            // The file is named after the SET code as four lowercase hex digits, so 0x22 becomes
            // 0022.txt. Only its last entry, the latest SET, is read.
            string hex = File.ReadAllLines(OnRecorder(sn, Path.Combine("settings", setCode.ToString("x4") + ".txt"))).Last();
            // Each pair of hex digits becomes one byte, so "3200" gives 0x32 and 0x00. An odd
            // trailing digit is dropped by the integer division.
            byte[] bytes = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
            // Decodes as UTF-8 unless another encoding is given, then strips trailing NULs, so
            // "3200" reads back as "2".
            return (encoding ?? Encoding.UTF8).GetString(bytes).TrimEnd('\0');
        }

        private string FilePath(string name, byte[] content)
        {
            string path = Path.Combine(_fixture.Files, Guid.NewGuid().ToString("N") + "-" + name);
            File.WriteAllBytes(path, content);
            return path;
        }

        private static byte[] Bytes(int length)
        {
            var bytes = new byte[length];
            // Seeding the generator with the length makes the content identical on every run for a
            // given size.
            new Random(length).NextBytes(bytes);
            return bytes;
        }

        [Fact]
        public async Task SettingModeToDiskModeThroughTheScannerAndBack()
        {
            // The store record for G550001 lives in a Devices folder beside the program's folder,
            // in a subfolder named after that folder. It is deleted first, so its existence
            // afterwards shows that this run wrote it.
            string store = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "Devices",
                new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Name, "G550001_G550001.xml");
            if (File.Exists(store))
            {
                File.Delete(store);
            }
            // a record the older Devices folder beside the program holds under a name the store has too stays there
            string legacy = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices", "Z550001_Z550001.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(legacy));
            Directory.CreateDirectory(Path.GetDirectoryName(store));
            File.WriteAllText(legacy, "legacy");
            // The store folder gets its own Z550001 record with different text, so the same name
            // exists in both places.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(store), "Z550001_Z550001.xml"), "current");
            // Sets the private static storageDirectory of the service's DeviceStore back to null
            // through reflection, so no value left by an earlier test holds here. This happens
            // only after both folders and both records exist.
            typeof(Service).Assembly.GetType("App.DeviceStorage.DeviceStore").GetField("storageDirectory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // a firmware whose seventh field starts with 05 takes the extended MSDC command
            Plug(new[] { "G550001", Gc550, "V1.0.02.079.00.A0.0501", "battery=64" });

            // Both switches run concurrently, G550001 through the Ex call. Task.WhenAll keeps the
            // order of its tasks, so the drive names come back as G550001, then T100001.
            string[] drives = await Task.WhenAll(_service.GetDiskDriveAsyncEx("G550001", AdminPassword), _service.GetDiskDriveAsync("T100001", AdminPassword));

            Assert.Equal(new[] { "G550001", "T100001" }, drives);
            Assert.Equal("disk", State("T100001", "mode"));
            Device device = _service.FindDevice("G550001");
            Assert.Equal(DeviceMode.DiskMode, device.DeviceMode);
            // The volume path is the disk subfolder of the recorder's folder under the simulator
            // root.
            Assert.Equal(OnRecorder("G550001", "disk"), device.DiskVolumePhysicalPath);
            Assert.True(File.Exists(store));
            Assert.Equal("legacy", File.ReadAllText(legacy));
            // Battery and card capacity are still answered in disk mode, and the battery request
            // appears in the recorder's vendor log.
            Assert.Equal(64, _service.GetBatteryEnergy("G550001"));
            Assert.Equal(1024, _service.GetTFCardCapacity("G550001"));
            Assert.Contains("battery", VendorLog("G550001"));
            // A setting-protocol call on T100001, now in disk mode, is refused with
            // DiskModeNotSupportSetting.
            var error = Assert.Throws<DeviceServiceException>(() => _service.GetSecurityCode("T100001"));
            Assert.Equal(MessageCodes.DiskModeNotSupportSetting, error.ErrorCode);

            Assert.True(_service.SwitchDiskModeToSettingMode("G550001"));
            Assert.Equal("setting", State("G550001", "mode"));
            Assert.True(Listed("G550001", DeviceMode.SettingMode));
        }

        [Fact]
        public async Task DiskModeNotificationsReachTheRecorder()
        {
            // Plugs one recorder from each of the three families the class fields build. The
            // SC580D recorder reports 95 charged minutes, and the VM750D recorder carries its own
            // configuration version.
            Plug(new[] { "G550002", Gc550, "V1.0.00.000.0001" }, new[] { "S580001", Sc580D, "V1.0.00.000.0001", "charged_mins=95" },
                new[] { "V750001", Vm750D, "V1.0.17.000.0103", "config_version=V2.5.15.900" });

            Assert.True(_service.SendPreGatherCommandToDevice("G550002", AdminPassword));
            // The progress entry may reach the vendor log after the call returns, so it is polled
            // for. gather_started is then checked once.
            Assert.True(WaitFor(() => VendorLog("G550002").Contains("gather_progress 0 2")));
            Assert.Contains("gather_started", VendorLog("G550002"));
            // S580001 and V750001 are moved to disk mode together, before the heartbeat and
            // charged-time calls are made on them.
            await Task.WhenAll(_service.GetDiskDriveAsync("S580001", AdminPassword), _service.GetDiskDriveAsync("V750001", AdminPassword));

            Assert.True(_service.SendGahterProgress("G550002", 2, 50));
            Assert.True(_service.SendStopGatherFlashCommand("G550002"));
            Assert.True(_service.SendGatherExceptionFlashCommand("G550002"));
            Assert.True(_service.SendUserIdCommand("G550002", "0001234"));
            Assert.True(_service.SendUserNameCommand("G550002", "张三丰"));
            Assert.True(_service.SendUnitIdCommand("G550002", "110000"));
            Assert.True(_service.SendUnitNameCommand("G550002", "一队"));
            Assert.True(_service.SendPocUserNameCommand("G550002", "poc"));
            Assert.True(_service.SendPocPasswordCommand("G550002", "pocpw"));
            Assert.True(_service.SendDemUserNameCommand("G550002", "dem"));
            Assert.True(_service.SendDemPasswordCommand("G550002", "dempw"));
            Assert.True(_service.SendDemDomainCommand("G550002", "dem.cn"));
            Assert.Equal(0, _service.SendHeartbeat("V750001", 7));
            Assert.Equal(0, _service.SendStopHeartbeat("V750001"));
            Assert.Equal(95, _service.GetChargedTimeMins("S580001"));

            string log = VendorLog("G550002");
            // Besides the gather entries, the nine text commands from user ID to DEM domain are
            // expected as translate entries with op codes 193 to 201, each marked 1/1. The
            // trailing space is part of each expected text.
            foreach (string line in new[] { "gather_progress 50 2", "gather_finished", "gather_exception" }.Concat(Enumerable.Range(193, 9).Select(op => "translate " + op + " 1/1 ")))
            {
                Assert.Contains(line, log);
            }
            Assert.Contains("heartbeat 7", VendorLog("V750001"));
            Assert.Contains("stop_heartbeat", VendorLog("V750001"));
            Assert.Contains("charged_time", VendorLog("S580001"));

            Assert.True(_service.SendRebootCommand("G550002"));
            Assert.True(Listed("G550002", DeviceMode.SettingMode));
            // the officer sent in disk mode is the recorder's officer
            Assert.Equal("张三丰", _service.GetZFYInfo("G550002", AdminPassword).UserName);
            // Powering off writes power=off into state.txt, after which the service stops listing
            // G550002.
            Assert.True(_service.PowerOff("G550002"));
            Assert.Equal("off", State("G550002", "power"));
            Assert.True(WaitFor(() => _service.FindDeviceBySN("G550002") == null));
        }

        [Fact]
        public void PasswordsAreCheckedChangedAndFoundByTheSecurityCode()
        {
            File.AppendAllLines(OnRecorder("T100002", "state.txt"), new[] { "security_code=97531" });

            Assert.True(_service.Login("T100002", AdminPassword));
            Assert.True(_service.CheckPassword("T100002", UserPassword, UserType.User));
            // A password the recorder does not hold throws instead of returning false.
            Assert.Throws<DeviceServiceException>(() => _service.CheckPassword("T100002", "111111"));
            Assert.True(_service.ChangePassword("T100002", "135790"));
            Assert.True(_service.ChangePassword("T100002", "2468", UserType.User));

            // The admin change is checked on the recorder itself, and both new passwords are then
            // checked through CheckPassword.
            Assert.Equal("135790", State("T100002", "admin_password"));
            Assert.True(_service.CheckPassword("T100002", "135790"));
            Assert.True(_service.CheckPassword("T100002", "2468", UserType.User));
            Assert.Equal("97531", _service.GetSecurityCode("T100002"));
            // With the right security code, both recovery calls return the changed admin password.
            // A wrong code throws.
            Assert.Equal("135790", _service.FindPassword("T100002", "97531"));
            Assert.Equal("135790", _service.FindAdminPasswordByCheckCode("T100002", "97531"));
            Assert.Throws<DeviceServiceException>(() => _service.FindPassword("T100002", "11111"));
        }

        [Fact]
        public void OfficerInfoIsWrittenReadAndSynchronised()
        {
            // The officer's number, name, unit number and unit name go to the recorder in one call
            // and read back unchanged, Chinese text included.
            _service.SetZFYInfo("T100003", new ZFYUserInfo { UserNo = "0007", UserName = "李四", UnitNo = "110000", UnitName = "一队" }, AdminPassword);

            ZFYUserInfo read = _service.GetZFYInfo("T100003", AdminPassword);
            Assert.Equal(new[] { "0007", "李四", "110000", "一队" }, new[] { read.UserNo, read.UserName, read.UnitNo, read.UnitName });

            // the recorder's officer changes on the recorder itself
            File.AppendAllLines(OnRecorder("T100003", Path.Combine("settings", "000d.txt")), new[] { BitConverter.ToString(Encoding.Unicode.GetBytes("王五")).Replace("-", "") });
            // The name stored in UTF-16 under setting 000d is what the sync copies into the listed
            // device's UserName.
            _service.SyncDeviceUserInfo("T100003");
            Assert.Equal("王五", _service.FindDevice("T100003").UserName);

            // A 65-character user name is refused with UserNameLengthTooLong.
            var error = Assert.Throws<DeviceServiceException>(() => _service.SetZFYInfo("T100003", new ZFYUserInfo { UserNo = "1", UserName = new string('x', 65) }, AdminPassword));
            Assert.Equal(MessageCodes.UserNameLengthTooLong, error.ErrorCode);
        }

        [Fact]
        public void StatusIsReadAndModesAreSet()
        {
            // Appended status values override any earlier ones, and the 3 MiB file written to the
            // recorder's disk takes up card space.
            File.AppendAllLines(OnRecorder("T100004", "state.txt"), new[] { "battery=57", "tf_capacity=2048" });
            File.WriteAllBytes(_fixture.Recorders.DiskFile("T100004", "DCIM/video/a.mp4"), new byte[3 * 1024 * 1024]);
            // Three settings are stored with no key bytes: 2 at 0x161 and 1 at 0x24d, read back
            // below as the control platform type and the using mode, and JSON at 0x233 for the
            // hardware info.
            _fixture.Setting("T100004", 0x161, "", "2");
            _fixture.Setting("T100004", 0x24d, "", "1");
            _fixture.Setting("T100004", 0x233, "", "{\"board\":\"A1\"}");

            Assert.Equal(57, _service.GetBatteryEnergy("T100004"));
            Assert.Equal(2048, _service.GetTFCardCapacity("T100004"));
            // Remaining capacity is expected as 2048 less the 3 MiB file, that is 2045.
            Assert.Equal(2045, _service.GetTFCardRemainedCapacity("T100004"));
            // Without a charged_mins entry, the charged time comes back as -1.
            Assert.Equal(-1, _service.GetChargedTimeMins("T100004"));
            Assert.NotNull(_service.GetHardwareInfo("T100004"));
            Assert.Equal(2, _service.GetControlPlatformType("T100004"));
            Assert.Equal(1, _service.GetDeviceUsingMode("T100004"));
            Assert.True(_service.SetSettingMode("T100004", 1));
            Assert.True(_service.SetLocationMode("T100004", 2));
            Assert.True(_service.SetVolumeAmplifierValue("T100004", 3));
            Assert.Equal(new[] { 1, 2, 3 }, new[] { _service.GetSettingMode("T100004"), _service.GetLocationMode("T100004"), _service.GetVolumeAmplifierValue("T100004") });
        }

        [Fact]
        public void ControlCommandsChangeTheRecorder()
        {
            File.WriteAllText(_fixture.Recorders.DiskFile("T100005", "DCIM/video/old.mp4"), "x");
            string logs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            Directory.CreateDirectory(logs);
            string oldLog = Path.Combine(logs, Guid.NewGuid().ToString("N") + ".log"), newLog = oldLog + ".new";
            File.WriteAllText(oldLog, "");
            // The old log is dated 30 days back while the new one keeps the current time, so
            // ClearLogsBefore is expected to delete only the first.
            File.SetLastWriteTime(oldLog, DateTime.Now.AddDays(-30));
            File.WriteAllText(newLog, "");

            Assert.True(_service.Login("T100005", AdminPassword));
            Assert.True(_service.SetDeviceDateTime("T100005", new DateTime(2024, 5, 6, 7, 8, 9)));
            Assert.True(_service.SetConnectionNumber("T100005", 5));
            Assert.True(_service.DisableBussinessInMixedMode("T100005"));
            Assert.True(_service.DeviceAppExit("T100005"));
            Assert.True(_service.FormatTFCard("T100005"));
            // The date and time are stored as text in yyyy-MM-dd HH:mm:ss form, and the connection
            // number as its decimal text.
            Assert.Equal("2024-05-06 07:08:09", Setting("T100005", 0x22));
            Assert.Equal("5", Setting("T100005", 0x47));
            // Formatting removes the file on the recorder's disk but keeps the DCIM/video folder.
            Assert.False(File.Exists(_fixture.Recorders.DiskFile("T100005", "DCIM/video/old.mp4")));
            Assert.True(Directory.Exists(_fixture.Recorders.DiskFile("T100005", "DCIM/video")));
            Assert.True(_service.RestoreFactorySetting("T100005"));
            // A factory reset removes the recorder's whole settings folder, including what the
            // calls above stored.
            Assert.False(Directory.Exists(OnRecorder("T100005", "settings")));
            Assert.True(_service.UpgradeSDKPassword(AdminPassword));
            _service.ClearLogsBefore();
            Assert.False(File.Exists(oldLog));
            Assert.True(File.Exists(newLog));
            File.Delete(newLog);
        }

        [Fact]
        public void AppsAreInstalledListedAndUninstalledUnlessTheyConflict()
        {
            // The recorder starts with one app, listed in apps.txt as name|package.
            File.WriteAllLines(OnRecorder("T100006", "apps.txt"), new[] { "ocean.apk|com.calviria.ocean" });
            string mpu = _fixture.Apk("mpu.apk", "com.selrarix.mpu"), police = _fixture.Apk("police.apk", "com.sc580.policerecorder");

            // While that app is installed, installing mpu returns 103. After the single listed app
            // is uninstalled, the same APK returns 0.
            Assert.Equal(103, _service.InstallAPK("T100006", mpu));
            Assert.True(_service.UninstallApk("T100006", Assert.Single(_service.GetApkInfo("T100006"))));
            Assert.Equal(0, _service.InstallAPK("T100006", mpu));

            ApkInfo installed = Assert.Single(_service.GetApkInfo("T100006"));
            Assert.Equal(new[] { Path.GetFileName(mpu), "com.selrarix.mpu" }, new[] { installed.ApkName, installed.PackageName });
            // The APK reaches the recorder byte for byte under files/1, keeping its own file name.
            Assert.Equal(File.ReadAllBytes(mpu), File.ReadAllBytes(OnRecorder("T100006", Path.Combine("files", "1", Path.GetFileName(mpu)))));
            // The police APK, package com.sc580.policerecorder, returns 106 while mpu is
            // installed.
            Assert.Equal(106, _service.InstallAPK("T100006", police));
        }

        [Fact]
        public void PushedFilesArriveOnTheRecorder()
        {
            // T100007 is plugged by this test alone, with the fixture's model and passwords, and
            // is waited for separately.
            _fixture.Plug("T100007");
            Assert.True(WaitFor(() => _service.FindDeviceBySN("T100007") != null));
            byte[] content = Bytes(5000);
            string file = FilePath("logo.bin", content), name = Path.GetFileName(file);

            Assert.True(_service.PushFile("T100007", file, "policy.xml", 5));
            Assert.True(_service.PushApnFile("T100007", file));
            Assert.True(_service.InstallBootAnimation("T100007", file));
            Assert.True(_service.InstallShutDownAnimation("T100007", file));
            Assert.True(_service.PushBootLogo("T100007", file));
            Assert.True(_service.PushTamperProofCertificate("T100007", file, "cert.pem", 7));
            Assert.True(_service.PushTamperProofRSAPrivateKey("T100007", file, "key.pem", 8));
            Assert.True(_service.PushCustomWatermarkLogo("T100007", file));
            Assert.True(_service.SetWLanSTAInfo("T100007", "ssid=office;pwd=1"));
            Assert.True(_service.SetVPNInfo("T100007", "vpn=10.0.0.1"));
            Assert.True(_service.SendFirmwareCanInstallNotice("T100007", 1));

            // Each push lands under files/<id>/. Calls that take an ID and name use them; the
            // others use fixed ones, such as 11/APN_config.xml for the APN file and 12 for the
            // watermark logo.
            foreach (string kept in new[] { "5/policy.xml", "11/APN_config.xml", "2/" + name, "3/" + name, "4/" + name, "7/cert.pem", "8/key.pem", "12/" + name })
            {
                Assert.Equal(content, File.ReadAllBytes(OnRecorder("T100007", Path.Combine("files", kept))));
            }
            // The WLAN, VPN and firmware-notice calls are SETs, read back as text from codes
            // 0x1a3, 0x1f3 and 0x1b3.
            Assert.Equal(new[] { "ssid=office;pwd=1", "vpn=10.0.0.1", "1" }, new[] { Setting("T100007", 0x1a3), Setting("T100007", 0x1f3), Setting("T100007", 0x1b3) });
            Assert.True(_service.ClearWatermarkLogo("T100007"));
            Assert.False(Directory.Exists(OnRecorder("T100007", Path.Combine("files", "12"))));
        }

        [Fact]
        public void CallsFailOnAnUnknownRecorderAWrongPasswordOrAServiceNotStarted()
        {
            // An unknown serial makes GetBatteryEnergy throw DeviceNotFoundException, while
            // SendHeartbeat returns -2 instead.
            Assert.Throws<DeviceNotFoundException>(() => _service.GetBatteryEnergy("Z000001"));
            Assert.Equal(-2, _service.SendHeartbeat("Z000001", 1));
            // X100001 is of a model the data do not know, yet a wrong password still fails with
            // PasswordError.
            var wrong = Assert.Throws<DeviceAuthorticationExcption>(() => _service.Login("X100001", "000001"));
            Assert.Equal(MessageCodes.PasswordError, wrong.ErrorCode);
            Assert.False(_service.SendPreGatherCommandToDevice("X100001", ""));

            // A second instance, made through the non-public constructor, was never registered.
            // Its calls throw InvalidOperationException or return false.
            var stopped = (Service)Activator.CreateInstance(typeof(Service), true);
            Assert.Throws<InvalidOperationException>(() => stopped.GetBatteryEnergy("X100001"));
            Assert.False(stopped.SendPreGatherCommandToDevice("X100001", AdminPassword));
        }
    }
}
