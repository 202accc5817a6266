/*
 * Drives the device service's simulated recorders through RecorderOperation and DeviceModel. The
 * tests cover plugging and unplugging, reading and writing settings, templates, factory reset, app
 * installs, APN files, disk mode, password changes and pushing officer and public data. The shared
 * DeviceServiceFixture supplies the service, the recorder folders and the helpers Plug, Setting
 * and Apk. Most tests get a recorder through Recorder, which returns only once the device is
 * listed and checked. They then compare what DeviceModel reports with what the service reads back
 * from the recorder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using BWC.Tests.DeviceService;
using BWC.Tests.Support;
using GALTANEX.DeviceService.Model;
using JALREVAN.Common;
using JALREVAN.Common.Helpers;
using JALREVAN.Common.Models.Param;
using JALREVAN.Common.Models.RecorderData;
using JALREVAN.Config;
using Xunit;
using static BWC.Tests.DeviceService.DeviceServiceFixture;
using CheckStatus = JALREVAN.Common.Models.RecorderData.CheckStatus;
using DeviceMode = JALREVAN.Common.Models.RecorderData.DeviceMode;
using OperationStatus = JALREVAN.Common.Models.RecorderData.OperationStatus;

namespace BWC.Tests.Common
{
    /// <summary>
    /// The plug-ins' jobs through RecorderOperation and DeviceModel, signed in as Admin, on the
    /// device service's simulated recorders.
    /// </summary>
    [Collection(SimulatedRecorders.Collection)]
    public class RecorderOperationTests : IClassFixture<DeviceServiceFixture>
    {
        /// <summary>
        /// Guards the one-time sign-in, so two constructors running at the same moment do not both
        /// write the config file and sign in.
        /// </summary>
        private static readonly object startLock = new object();
        private readonly DeviceServiceFixture _fixture;

        public RecorderOperationTests(DeviceServiceFixture fixture)
        {
            _fixture = fixture;
            lock (startLock)
            {
                // AuthorityManager.Instance keeps its account between tests. The config file and
                // the sign-in are set up only while the account is not yet Admin, which in
                // practice means once per run.
                if (AuthorityManager.Instance.CurrentSysAccount != "Admin")
                {
                    string config = Path.Combine(fixture.Files, "BWC.exe.config");
                    // An empty appSettings file is written and mapped before signing in, so
                    // AppConfigManager has a file to read and write.
                    File.WriteAllText(config, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings /></configuration>");
                    AppConfigManager.SetConfig(config);
                    AuthorityManager.Instance.CurrentSysAccount = "Admin";
                    AuthorityManager.Instance.SysPassword = AdminPassword;
                }
            }
            // Made where there is no synchronization context, so the device list changes at once.
            Operation = Task.Run(() => RecorderOperation.Instance).Result;
        }

        private RecorderOperation Operation { get; }

        /// <summary>
        /// Each name gets a GUID prefix inside the fixture's folder, so no test reuses another
        /// test's file.
        /// </summary>
        private string NewFile(string name)
        {
            return Path.Combine(_fixture.Files, Guid.NewGuid().ToString("N") + "-" + name);
        }

        /// <summary>
        /// The listed recorder of that SN, waiting for it to be linked and opened.
        /// </summary>
        private DeviceModel Recorder(string sn)
        {
            // WaitFor polls until the device is both present and in the Checked state. If it never
            // gets there, the assertion fails with the SN in the message.
            Assert.True(WaitFor(() => Operation.GetDeviceModels().Any(d => d.SN == sn && d.CheckStatus == CheckStatus.Checked)), sn + " not listed");
            return Operation.GetDeviceModels().First(d => d.SN == sn);
        }

        private static ParamModel Param(DeviceModel device, int paramId)
        {
            // First throws if the device has no parameter with that ID, so a wrong ID fails the
            // test at the lookup.
            return device.DetailParamModels.First(p => p.ParamId == paramId);
        }

        [Fact]
        public void RecorderPluggedInAndPulledOutIsListedAndReported()
        {
            // The handler may run on another thread, so events go into a concurrent queue that the
            // waits below poll.
            var heard = new ConcurrentQueue<Tuple<string, DeviceLinkStatus>>();
            EventHandler<UsbLinkedEventArgs> handler = (sender, e) => heard.Enqueue(Tuple.Create(e.SN, e.DeviceLinkStatus));
            Operation.UsbLinked += handler;
            try
            {
                // Plug returns the recorder's folder; deleting that folder later is how the test
                // unplugs the device.
                string folder = _fixture.Plug("T100021");

                Assert.True(WaitFor(() => heard.Contains(Tuple.Create("T100021", DeviceLinkStatus.LinkUp))));
                DeviceModel device = Operation.DeviceModels.Single(d => d.SN == "T100021");
                Assert.True(device.SeqNum > 0);
                Assert.Equal(CheckStatus.Checked, device.CheckStatus);
                // The batch entry is listed only while the writable recorders are all of one model.
                DeviceModel batch = Operation.DeviceModels.First();
                // The batch entry is first in the list and has SeqNum 0. It stays hidden while
                // X100001, a recorder of another model, is present. Deleting X100001's folder
                // makes it visible, carrying the fixture's model number.
                Assert.Equal(0, batch.SeqNum);
                Assert.False(batch.Visibility);
                Directory.Delete(Path.Combine(_fixture.Recorders.Root, "X100001"), true);
                Assert.True(WaitFor(() => batch.Visibility));
                Assert.Equal(ModelNumber, batch.ModelNumber);

                // Removing the folder unplugs the recorder. A LinkDown event follows, and the
                // device leaves both DeviceModels and GetDeviceModels.
                Directory.Delete(folder, true);
                Assert.True(WaitFor(() => heard.Contains(Tuple.Create("T100021", DeviceLinkStatus.LinkDown))));
                Assert.DoesNotContain(Operation.DeviceModels, d => d.SN == "T100021");
                Assert.Null(Operation.GetDeviceModels().FirstOrDefault(d => d.SN == "T100021"));
            }
            finally
            {
                // Operation is shared, so the handler is removed in finally even when an assertion
                // fails.
                Operation.UsbLinked -= handler;
            }
        }

        [Fact]
        public async Task ReadFillsTheParameterModels()
        {
            // These settings are placed on the recorder before it is opened. The test then expects
            // the value at 0x13 in parameter 4022, the value at 0x4a as the choice of 4020, and
            // the 0x301 entry as the SSID of hotspot index 1 in 806.
            _fixture.Setting("T100001", 0x13, "", "Unit 7");
            _fixture.Setting("T100001", 0x4a, "", "1");
            _fixture.Setting("T100001", 0x301, "0100", "office");
            DeviceModel device = Recorder("T100001");
            // The officer identity is set through the service with the admin password, apart from
            // the parameter settings.
            _fixture.Service.SetZFYInfo("T100001", new ZFYUserInfo { UserName = "Alice", UserNo = "1001" }, AdminPassword);

            await device.ReadDataAsync();

            Assert.Equal(OperationStatus.ReadSucceeded, device.OperationStatus);
            Assert.Equal("Unit 7", Param(device, 4022).ParamValue);
            // Text parameters are built as InputParamModel. Parameter 4020 is an enum whose range
            // gives display text for each value.
            Assert.IsType<InputParamModel>(Param(device, 4022));
            ParamModel resolution = Param(device, 4020);
            Assert.Equal(UIControlType.Enum, resolution.UIControlType);
            Assert.Equal("1", resolution.ParamValue);
            Assert.Equal("1280x720", resolution.RangeValues.Single(r => r.Value == "1").Text);
            ParamModel hotspots = Param(device, 806);
            Assert.Equal(UIControlType.STAList, hotspots.UIControlType);
            // The hotspot list holds WifiPwdModel items; the one with Index 1 carries the SSID set
            // above.
            Assert.Equal("office", hotspots.Items.OfType<WifiPwdModel>().First(w => w.Index == 1).SSId);
            Assert.Equal(UIControlType.WorkType, Param(device, 818).UIControlType);
            ParamModel userName = device.UserParamModels.Single(p => p.ParamId == ParamIDDefinition.USER_NAME);
            Assert.Equal("Alice", userName.ParamValue);
            Assert.True(device.IsSupportedApnSetting());
            // a language switch names the officer's identity in the new language
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The current culture is restored in finally, so the switch to zh-CN does not reach
            // later tests.
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("zh-CN");
                device.Translate();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // Translate renamed the parameter in the culture that was current at the call. The
            // name therefore stays Chinese after the culture is put back.
            Assert.Equal("用户名称", userName.ParamName);
        }

        [Fact]
        public async Task RecordersThatCannotBeUsedSayWhy()
        {
            // Replacing T with X gives a model number whose read ends in NoSupportedConfigVersion.
            _fixture.Plug("X100021", ModelNumber.Replace('T', 'X'));
            // T100023 is added straight to the folders with an admin password different from the
            // one the software signs in with.
            _fixture.Recorders.Add("T100023", "setting", "model_name=DSJ-T1", "model_number=" + ModelNumber, "config_version=" + ConfigVersion,
                "fw_version=V1.0.00.000.0001", "admin_password=135791");
            DeviceModel unknownModel = Recorder("X100021");
            // Only its presence is awaited, because this recorder never reaches Checked.
            Assert.True(WaitFor(() => Operation.GetDeviceModels().Any(d => d.SN == "T100023")));

            await unknownModel.ReadDataAsync();

            Assert.Equal(OperationStatus.NoSupportedConfigVersion, unknownModel.OperationStatus);
            DeviceModel otherPassword = Operation.GetDeviceModels().Single(d => d.SN == "T100023");
            Assert.Equal(CheckStatus.PasswordError, otherPassword.CheckStatus);
            Assert.Equal(OperationStatus.CheckFailed, otherPassword.OperationStatus);
            // A recorder that failed the password check is left out of the writable list.
            Assert.DoesNotContain(otherPassword, Operation.GetCanWriteDeviceModels());
        }

        [Fact]
        public async Task EditedValuesAreCheckedAgainstTheTemplate()
        {
            DeviceModel device = Recorder("T100001");
            await device.ReadDataAsync();
            var sleep = (InputParamModel)Param(device, 4021);
            var alias = (InputParamModel)Param(device, 4022);
            var hotspot = (WifiPwdModel)Param(device, 806).Items[0];

            // Each value breaks a template rule: text in a number field, 33 characters where 32 is
            // the limit, and a five-character hotspot password.
            sleep.ParamValue = "ten";
            alias.ParamValue = new string('a', 33);
            hotspot.Password = "short";

            // Each indexer returns a non-empty message for the invalid property; an empty string
            // means the value is valid.
            Assert.NotEqual("", sleep["ParamValue"]);
            Assert.NotEqual("", alias["ParamValue"]);
            Assert.NotEqual("", hotspot["Password"]);
            sleep.ParamValue = "10";
            alias.ParamValue = new string('a', 32);
            // An empty hotspot password and exactly 32 characters both pass.
            hotspot.Password = "";
            Assert.Equal("", sleep["ParamValue"] + alias["ParamValue"] + hotspot["Password"]);
        }

        [Fact]
        public async Task ChangedValuesAreWrittenToTheRecorder()
        {
            DeviceModel device = Recorder("T100002");
            await device.ReadDataAsync();
            Param(device, 4022).ParamValue = "Written";
            ((WifiPwdModel)Param(device, 806).Items[1]).Password = "secret99";
            device.UserParamModels.Single(p => p.ParamId == ParamIDDefinition.USER_NAME).ParamValue = "Bob";
            device.UserParamModels.Single(p => p.ParamId == ParamIDDefinition.USER_NO).ParamValue = "007";

            Assert.True(await device.WriteDataAsync());

            // The service reads the recorder directly, so the asserts check what reached the
            // device rather than DeviceModel's copy.
            Template read = _fixture.Service.ReadFrequency("T100002", AdminPassword);
            Assert.Equal(WriteState.WriteSucceeded, device.WriteState);
            Assert.Equal("Written", Item(read, 4022).RAMValue);
            // Cell finds item 4036 in row 2 of table 806, which is where Items[1]'s password
            // landed.
            Assert.Equal("secret99", Cell(read, 806, 2, 4036).RAMValue);
            Assert.Equal("Bob", _fixture.Service.GetZFYInfo("T100002", AdminPassword).UserName);
        }

        [Fact]
        public async Task SavedTemplateLoadsBack()
        {
            DeviceModel device = Recorder("T100003");
            await device.ReadDataAsync();
            Param(device, 4022).ParamValue = "Saved";
            string path = NewFile("saved.tpl");

            Assert.True(await device.SaveTemplateAsync(path, ""));
            // The value is changed after saving, so only the load can bring back Saved.
            Param(device, 4022).ParamValue = "Changed";
            Assert.True(await device.LoadTemplateAsync(path, NewFile("apn.xml")));

            Assert.Equal("Saved", Param(device, 4022).ParamValue);
        }

        [Fact]
        public async Task FactoryResetClearsTheRecorderSettings()
        {
            // The recorder starts with a non-empty value at 0x13, so the reset has something to
            // clear.
            _fixture.Setting("T100004", 0x13, "", "Before");
            DeviceModel device = Recorder("T100004");

            Assert.True(await device.SetDeviceDefaultAsync());

            Assert.Equal(OperationStatus.FactoryDefaultsSucceeded, device.OperationStatus);
            // The parameter that showed 0x13's value reads empty after the reset.
            Assert.Equal("", Param(device, 4022).ParamValue);
            // in disk mode the reset is tried and fails: the screen shows the failure
            Assert.NotEqual("", await device.GetDeviceDiskDriverAsync());
            // In disk mode the call still returns true; the failure shows only in OperationStatus.
            Assert.True(await device.SetDeviceDefaultAsync());
            Assert.Equal(OperationStatus.FactoryDefaultsFailed, device.OperationStatus);
        }

        [Fact]
        public async Task ApkIsInstalledListedAndUninstalled()
        {
            DeviceModel device = Recorder("T100005");
            // Apk builds a package file with the given package name in the fixture's folder.
            string apk = _fixture.Apk("patrol.apk", "com.calviria.ocean");
            string notApk = NewFile("notes.apk");
            File.WriteAllText(notApk, "not an app");

            // A return of 0 means the app installed.
            Assert.Equal(0, await device.InstallApkAsync(apk));
            // each failed install leaves its own status, which picks the screen's message
            Assert.Equal(103, await device.InstallApkAsync(_fixture.Apk("mpu.apk", "com.selrarix.mpu")));
            Assert.Equal(OperationStatus.InstallFailedConflictBtwHHSAndPoC, device.OperationStatus);
            // A file that is not a valid package returns -1 and sets the status back to None
            // rather than to a failure status.
            Assert.Equal(-1, await device.InstallApkAsync(notApk));
            Assert.Equal(OperationStatus.None, device.OperationStatus);
            // The list names each app by the file name it was installed from, which is how the
            // installed entry is found.
            APKInfo installed = (await device.GetApkListAsync()).Single(a => a.ApkName == Path.GetFileName(apk));
            Assert.True(await device.UnInstallApkAsync(installed));

            Assert.DoesNotContain(await device.GetApkListAsync(), a => a.ApkName == Path.GetFileName(apk));
        }

        [Fact]
        public async Task ApnFileIsPushedToTheRecorder()
        {
            DeviceModel device = Recorder("T100006");
            await device.ReadDataAsync();
            // Only these four APN parameters are edited by ID; the other APN parameters keep the
            // values read.
            var edits = new Dictionary<int, string> { { 0x1194, "Work" }, { 0x1195, "work.net" }, { 0x119e, "460" }, { 0x119f, "01" } };
            foreach (ParamModel param in device.APNDetailParamModels.Where(p => edits.ContainsKey(p.ParamId)))
            {
                param.ParamValue = edits[param.ParamId];
            }
            // Recorder Setting's APN file, made from the edited APN parameters
            Func<int, string> value = id => device.APNDetailParamModels.Single(p => p.ParamId == id).ParamValue;
            string apn = NewFile("APN_1.xml");
            new XElement("apns", new XElement("apn", new XAttribute("name", value(0x1194)), new XAttribute("apn", value(0x1195)),
                new XAttribute("mcc", value(0x119e)), new XAttribute("mnc", value(0x119f)))).Save(apn);

            // Pushing the file and writing the parameters are separate calls, and the test checks
            // both results.
            Assert.True(await device.PushAPNInfoFileAsync(apn));
            Assert.True(await device.WriteDataAsync());

            // The recorder took it as its APN file (type 11) under the name it applies APN settings from.
            XElement pushed = XElement.Load(Path.Combine(_fixture.Recorders.Root, "T100006", "files", "11", "APN_config.xml")).Element("apn");
            // Each attribute of the pushed file matches its edited value, in the order name, apn,
            // mcc, mnc.
            Assert.Equal(new[] { "Work", "work.net", "460", "01" }, new[] { "name", "apn", "mcc", "mnc" }.Select(a => (string)pushed.Attribute(a)));
            // The written parameters reach the recorder as well: 0x1195 reads back as the edited
            // APN.
            Assert.Equal("work.net", Item(_fixture.Service.ReadFrequency("T100006", AdminPassword), 0x1195).RAMValue);
        }

        [Fact]
        public async Task DiskModeGivesTheRecorderDrive()
        {
            _fixture.Plug("T100022");
            DeviceModel device = Recorder("T100022");

            string firmware = NewFile("update.pkg");
            File.WriteAllText(firmware, "firmware");

            // Asking for the disk driver puts the recorder in disk mode and returns the drive's
            // path.
            string drive = await device.GetDeviceDiskDriverAsync();

            Assert.Equal(DeviceMode.DiskMode, device.DeviceMode);
            // the upgrade copies the firmware onto the drive as Recorder Setting does
            Assert.True(FileHelper.CopyFile(firmware, drive));
            // The recorder's drive is the disk folder under its simulated folder.
            Assert.True(File.Exists(Path.Combine(_fixture.Recorders.Root, "T100022", "disk", Path.GetFileName(firmware))));
        }

        [Fact]
        public void AdministratorChangesTheUserPassword()
        {
            DeviceModel device = Recorder("T100001");

            // The password is changed by SN through RecorderOperation and then checked through
            // DeviceModel, where the old UserPassword no longer matches.
            Assert.True(Operation.ChangeUserPassword("T100001", "246810"));

            Assert.True(device.CheckUserPassword("246810"));
            Assert.False(device.CheckUserPassword(UserPassword));
        }

        [Fact]
        public async Task OfficerAndPublicTemplateArePushedAs010Does()
        {
            // The call only waits for the recorder to be checked; its result is not needed.
            Recorder("T100003");
            // The public template starts from the service's default for this model and config
            // version. Item 4022 is changed so its arrival on the recorder can be seen.
            Template template = _fixture.Service.GetDefaultTemplate(ModelNumber, ConfigVersion);
            Item(template, 4022).SetValue("Public");
            string path = NewFile("public.tpl");
            _fixture.Service.SaveTemplate(template, path, "");
            Assert.True(Operation.LoadImportedPublicTemplate(path));
            var personal = new Dictionary<int, string>
            {
                { ParamIDDefinition.UserTitle, "Sergeant" }, { ParamIDDefinition.UserLevel, "Second" },
                { ParamIDDefinition.POC_USER_NAME, "poc7" }, { ParamIDDefinition.POC_USER_PSW, "pocpw" }, { ParamIDDefinition.POC_DOMAIN, "poc.example" },
                { ParamIDDefinition.DEM_USER_NAME, "dem7" }, { ParamIDDefinition.DEM_USER_PSW, "dempw" }, { ParamIDDefinition.DEM_DOMAIN, "dem.example" },
            };

            // The officer identity is written first, then the personal parameters, then the public
            // template. WritePersonalData returns 1 when it succeeds.
            Assert.True(Operation.SetZFYInfo("T100003", "Carol", "1203", "G7", "Group Seven"));
            Assert.Equal(1, Operation.WritePersonalData("T100003", personal));
            Assert.True(await Operation.WritePublicData("T100003", personal));

            ZFYUserInfo officer = _fixture.Service.GetZFYInfo("T100003", AdminPassword);
            Assert.Equal(new[] { "Carol", "1203", "G7", "Group Seven" }, new[] { officer.UserName, officer.UserNo, officer.UnitNo, officer.UnitName });
            Template read = _fixture.Service.ReadFrequency("T100003", AdminPassword);
            Assert.Equal("Public", Item(read, 4022).RAMValue);
            // Each personal value comes back from the recorder under its parameter ID, in the
            // dictionary's order.
            Assert.Equal(personal.Values, personal.Keys.Select(id => Item(read, id).RAMValue));
        }
    }
}
