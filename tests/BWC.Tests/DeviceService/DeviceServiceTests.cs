/*
 * Exercises the device service end to end over the fixture's simulated recorders. It covers link
 * events and listing, reading and writing recorder settings through templates, several template
 * file formats, model-number helpers and per-parameter command codes. The class fixture registers
 * the service once and plugs in T100001 to T100006 and X100001. Each test that writes settings
 * uses its own serial so tests never read one another's writes. Settings are seeded with the
 * fixture's Setting helper, which stores them as a SET command would. They are checked by reading
 * a template back and picking parameters by id with Item or Cell.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BWC.Tests.Support;
using GALTANEX.DeviceService;
using GALTANEX.DeviceService.Exceptions;
using GALTANEX.DeviceService.Extensions;
using GALTANEX.DeviceService.Extensions.DeviceDriver;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.Model.Authority;
using Ionic.Zip;
using Xunit;
using static BWC.Tests.DeviceService.DeviceServiceFixture;

namespace BWC.Tests.DeviceService
{
    /// <summary>
    /// The fixture's recorder root is process-wide, so this class must run inside the non-parallel
    /// collection.
    /// </summary>
    [Collection(SimulatedRecorders.Collection)]
    public class DeviceServiceTests : IClassFixture<DeviceServiceFixture>
    {
        private readonly DeviceServiceFixture _fixture;
        private readonly GALTANEX.DeviceService.DeviceService _service;

        /// <summary>
        /// xUnit creates one fixture for the whole class, so every test shares one registered
        /// service and one set of plugged-in recorders.
        /// </summary>
        public DeviceServiceTests(DeviceServiceFixture fixture)
        {
            _fixture = fixture;
            _service = fixture.Service;
        }

        /// <summary>
        /// The GUID prefix keeps files from different tests and repeated runs apart, while the
        /// given name, and so its extension, stays at the end.
        /// </summary>
        private string FilePath(string name)
        {
            return Path.Combine(_fixture.Files, Guid.NewGuid().ToString("N") + "-" + name);
        }

        /// <summary>
        /// This is the default template for the fixture's model and configuration version, the
        /// starting point for templates that tests save to files.
        /// </summary>
        private Template DefaultTemplate()
        {
            return _service.GetDefaultTemplate(ModelNumber, ConfigVersion);
        }

        [Fact]
        public void RecorderLinkingAndGoingIsReportedAndListed()
        {
            // The handler may run on the service's thread while the test polls, so events go into
            // a concurrent queue.
            var heard = new ConcurrentQueue<Tuple<string, DeviceLinkStatus>>();
            EventHandler<UsbLinkChangedEventArgs> handler = (sender, e) => heard.Enqueue(Tuple.Create(e.Device.SN, e.Device.LinkedStatus));
            _service.UsbLinkChanged += handler;

            // T100009 is not among the fixture's serials, so plugging it in must raise a fresh
            // Linked event.
            string folder = _fixture.Plug("T100009");

            Assert.True(WaitFor(() => heard.Contains(Tuple.Create("T100009", DeviceLinkStatus.Linked))));
            Assert.Contains(_service.GetCurrentDevices(), d => d.SN == "T100009");
            Assert.Equal(ModelNumber, _service.FindDeviceBySN("T100009").ModelNumber);
            Device device = _service.GetDeviceInfo("T100009", AdminPassword);
            Assert.Equal("DSJ-T1", device.ModelName);
            Assert.Equal(ConfigVersion, device.ConfigurationVersion);

            // Deleting the recorder's folder is how the simulation unplugs it, which should raise
            // UnLinked and drop it from the device list.
            Directory.Delete(folder, true);
            Assert.True(WaitFor(() => heard.Contains(Tuple.Create("T100009", DeviceLinkStatus.UnLinked))));
            Assert.Null(_service.FindDeviceBySN("T100009"));
            // Detaching the handler keeps later tests' link events out of this queue.
            _service.UsbLinkChanged -= handler;
        }

        [Fact]
        public void ReadFrequencyGivesTheRecorderSettingsTheUserMaySee()
        {
            // Settings are seeded by write code. 0x13 is the write code of parameter 4022. Under
            // 0x301 the key decides the target: key "0000" lands in item 4037, and key "0101"
            // lands in row 2 of block 806 at parameter 4035.
            _fixture.Setting("T100001", 0x13, "", "Unit 7");
            _fixture.Setting("T100001", 0x4a, "", "1");
            _fixture.Setting("T100001", 0x301, "0000", "office");
            _fixture.Setting("T100001", 0x301, "0101", "hotspot B");
            _fixture.Setting("T100001", 0x305, "00", "10.0.0.5");

            Template template = _service.ReadFrequency("T100001", AdminPassword);

            Assert.Equal("Unit 7", Item(template, 4022).RAMValue);
            // The stored raw value "1" is shown to the user as "1280x720", so UIValue is mapped
            // from the raw value rather than copied.
            Assert.Equal("1280x720", Item(template, 4020).UIValue);
            Assert.Equal("office", Item(template, 4037).RAMValue);
            Assert.Equal("hotspot B", Cell(template, 806, 2, 4035).RAMValue);
            Assert.Equal("10.0.0.5", Item(template, 4055).RAMValue);
            Assert.Equal("Unit 7", Item(_service.ReadFrequencyEx("T100001", AdminPassword), 4022).RAMValue);
            try
            {
                // A user login sees the alias but not parameters 4050 and 4055, even though 4055
                // was seeded. The finally block logs back in as admin so the shared service is
                // left in admin state.
                _service.Login("T100001", UserPassword, UserType.User);
                Template user = _service.ReadFrequency("T100001", UserPassword);
                Assert.Equal("Unit 7", Item(user, 4022).RAMValue);
                Assert.DoesNotContain(user.Params, p => p.ParamId == 4050 || p.ParamId == 4055);
            }
            finally
            {
                _service.Login("T100001", AdminPassword, UserType.Admin);
            }
        }

        [Fact]
        public void WriteFrequencyChangesTheRecorderSettings()
        {
            // Starting from a template read off the recorder means every parameter the test does
            // not set keeps its current value when written.
            Template template = _service.ReadFrequency("T100002", AdminPassword);
            Item(template, 4021).SetValue("10");
            Item(template, 4023).SetValue("巡逻");
            Item(template, 4038).SetValue("secret");
            Item(template, 4056).SetValue("9000");
            Cell(template, 806, 1, 4036).SetValue("pw A");
            Cell(template, 815, 1, 4183).SetValue("收到");
            Cell(template, 818, 1, 4222).SetValue("1hrPatrol");

            // The write covers plain items, Chinese text and table cells in three different
            // blocks, and all of them are verified on the read-back.
            Assert.True(_service.WriteFrequency("T100002", AdminPassword, template, "project"));

            Template read = _service.ReadFrequency("T100002", AdminPassword);
            Assert.Equal("10", Item(read, 4021).RAMValue);
            Assert.Equal("巡逻", Item(read, 4023).RAMValue);
            Assert.Equal("secret", Item(read, 4038).RAMValue);
            Assert.Equal("9000", Item(read, 4056).RAMValue);
            Assert.Equal("pw A", Cell(read, 806, 1, 4036).RAMValue);
            Assert.Equal("收到", Cell(read, 815, 1, 4183).RAMValue);
            Assert.Equal("1hrPatrol", Cell(read, 818, 1, 4222).RAMValue);

            // A second round through WriteFrequencyEx reuses the read-back template and changes
            // only 4021.
            Item(read, 4021).SetValue("20");
            Assert.True(_service.WriteFrequencyEx("T100002", AdminPassword, read, "project"));
            Assert.Equal("20", Item(_service.ReadFrequency("T100002", AdminPassword), 4021).RAMValue);
        }

        [Fact]
        public void WriteFrequencyFromATemplateFile()
        {
            // This route passes only a file path: the template is saved as .tpl and the service
            // reads it from disk to write it.
            Template template = DefaultTemplate();
            Item(template, 4022).SetValue("From file");
            Cell(template, 806, 1, 4035).SetValue("depot");
            string path = FilePath("write.tpl");
            _service.SaveTemplate(template, path, "");

            Assert.True(_service.WriteFrequency("T100003", AdminPassword, path));

            Template read = _service.ReadFrequency("T100003", AdminPassword);
            Assert.Equal("From file", Item(read, 4022).RAMValue);
            Assert.Equal("depot", Cell(read, 806, 1, 4035).RAMValue);
        }

        [Fact]
        public void WriteMixedFrequencyAppliesTheDifferenceTemplateOverTheMainOne()
        {
            // The folder holds base.tpl, officer.dtpl (a zip whose AP entry overrides parameter
            // 4022) and a readme.xml. The readme lists both templates by sortNum with type 0 and
            // type 1, and ties officer.dtpl to T100004. The expected result keeps 4021 at 7 from
            // the base and gives 4022 the value "Officer 12" from the dtpl.
            string folder = FilePath("mixed");
            Directory.CreateDirectory(folder);
            Template template = DefaultTemplate();
            Item(template, 4021).SetValue("7");
            Item(template, 4022).SetValue("Base");
            _service.SaveTemplate(template, Path.Combine(folder, "base.tpl"), "");
            File.WriteAllText(Path.Combine(folder, "AP"), "<APXmlData><dbparam id=\"4022\" name_cn=\"\" name_en=\"\" value=\"Officer 12\" /></APXmlData>");
            using (var zip = new ZipFile())
            {
                // The empty directory argument puts the entry at the zip root under the name "AP".
                zip.AddFile(Path.Combine(folder, "AP"), "");
                zip.Save(Path.Combine(folder, "officer.dtpl"));
            }
            new XElement("readme", new XElement("templates",
                new XElement("template", new XElement("name", "base.tpl"), new XElement("sortNum", 1), new XElement("type", 0), new XElement("sn", "")),
                new XElement("template", new XElement("name", "officer.dtpl"), new XElement("sortNum", 2), new XElement("type", 1), new XElement("sn", "T100004"))))
                .Save(Path.Combine(folder, "readme.xml"));

            Assert.True(_service.WriteMixedFrequency("T100004", AdminPassword, folder));

            Template read = _service.ReadFrequency("T100004", AdminPassword);
            Assert.Equal("7", Item(read, 4021).RAMValue);
            Assert.Equal("Officer 12", Item(read, 4022).RAMValue);
        }

        [Fact]
        public void WriteFrequencyExSendsAnXtplTemplate()
        {
            Template template = DefaultTemplate();
            Item(template, 4022).SetValue("From xtpl");
            Item(template, 4037).SetValue("station");
            string path = FilePath("batch.xtpl");
            _service.SaveTemplate(template, path, "");

            // LoadXTemplate turns the saved .xtpl file back into the XTPLTemplate that
            // WriteFrequencyEx accepts.
            Assert.True(_service.WriteFrequencyEx("T100005", AdminPassword, _service.LoadXTemplate(path)));

            Template read = _service.ReadFrequency("T100005", AdminPassword);
            Assert.Equal("From xtpl", Item(read, 4022).RAMValue);
            Assert.Equal("station", Item(read, 4037).RAMValue);
        }

        [Fact]
        public void ReadFrequencySavesTheRecorderSettingsAsTcfOrTpl()
        {
            _fixture.Setting("T100006", 0x13, "", "Saved");
            string tpl = FilePath("read.tpl");

            // With format 1 and an empty path the service picks the path itself, which ends in
            // .tcf. With format 0 and a given path it writes the .tpl there and returns that same
            // path.
            string tcf = _service.ReadFrequency("T100006", AdminPassword, 1, "");
            Assert.Equal(tpl, _service.ReadFrequency("T100006", AdminPassword, 0, tpl));

            Assert.Equal(".tcf", Path.GetExtension(tcf));
            Assert.Equal("Saved", Item(_service.LoadTemplate(tcf, ""), 4022).RAMValue);
            Assert.Equal("Saved", Item(_service.LoadTemplate(tpl, ""), 4022).RAMValue);
        }

        [Theory]
        [InlineData(".tpl")]
        [InlineData(".tcf")]
        public void TemplateSavedIsLoadedBackWithItsValues(string extension)
        {
            Template template = DefaultTemplate();
            // The raw value "2" loads back with UIValue "848x480", just as "1" read as "1280x720"
            // earlier.
            Item(template, 4020).SetValue("2");
            Item(template, 4023).SetValue("水印");
            Cell(template, 806, 1, 4035).SetValue("north");
            Cell(template, 818, 2, 4222).SetValue("2kmRoad");
            string path = FilePath("saved" + extension);

            Assert.True(_service.SaveTemplate(template, path, ""));
            Template loaded = _service.LoadTemplate(path, "");

            Assert.Equal(ModelNumber, loaded.ModelNumber);
            Assert.Equal("848x480", Item(loaded, 4020).UIValue);
            Assert.Equal("水印", Item(loaded, 4023).RAMValue);
            Assert.Equal("north", Cell(loaded, 806, 1, 4035).RAMValue);
            Assert.Equal("2kmRoad", Cell(loaded, 818, 2, 4222).RAMValue);
            // 4056 is never set here, so 8080 is the default template's value, showing that unset
            // values survive the save and load too.
            Assert.Equal("8080", Item(loaded, 4056).RAMValue);
        }

        [Fact]
        public void XtplTemplateStoresItsOpcodesEncodedAndLoadsThemBack()
        {
            Template template = DefaultTemplate();
            Item(template, 4022).SetValue("Alias");
            string path = FilePath("saved.xtpl");

            _service.SaveTemplate(template, path, "");
            XElement stored = XDocument.Load(path).Descendants("parameter").First(p => (string)p.Attribute("id") == "4022");
            XTPLTemplate loaded = _service.LoadXTemplate(path);

            // The data attribute stores the write opcode XORed with 40347: 0x13 ^ 40347 is 40328.
            // Loading reverses this and gives opcode 0x13 back.
            Assert.Equal(0x13 ^ 40347, (int)stored.Attribute("data"));
            parameter alias = loaded.XTemplate.param_infos.First(p => p.id == 4022);
            Assert.Equal(0x13, alias.opcode);
            Assert.Equal("Alias", alias.value);
            Assert.Equal(ModelNumber, loaded.XTemplate.model_number);
        }

        [Fact]
        public void ModelNumberHelperDecodesTheModelNumber()
        {
            // The result is a 50-character model number with '5' first, 'S' at index 9 and "A0"
            // after the 32 zeros.
            string vm780 = "5" + new string('0', 8) + "S" + new string('0', 32) + "A0" + new string('0', 6);

            Assert.True(ModelNumberHelper.IsVM780Device(vm780));
            Assert.False(ModelNumberHelper.IsVM780Device(ModelNumber));
            // The converted name depends on both the model number and the firmware version. The
            // VM780 number with a "_T" version gives "VM780 B11(Y)", while the T1 number returns
            // the given name unchanged.
            Assert.Equal("VM780 B11(Y)", ModelNumberHelper.GetConvertedModelName("DSJ-A", vm780, "V1.1.07.000.0201_T"));
            Assert.Equal("DSJ-T1", ModelNumberHelper.GetConvertedModelName("DSJ-T1", ModelNumber, "V1.1.07.000.0201"));
            Assert.Equal(ModelNumber, ModelNumberHelper.GetModelNumberByModelName("DSJ-T1"));
        }

        [Fact]
        public void CommandCodesGiveEachParameterItsReadAndWriteCode()
        {
            Template template = DefaultTemplate();

            // A parameter has separate read and write codes. Alias 4022 reads with 0x12 and writes
            // with 0x13, the code the ReadFrequency test seeds it with.
            Assert.Equal(0x12, Item(template, 4022).GetCommandCode(OperationType.ReadData));
            Assert.Equal(0x13, Item(template, 4022).GetCommandCode(OperationType.WriteData));
            Assert.Equal(0x302, Cell(template, 806, 1, 4035).GetCommandCode(OperationType.ReadData));
            // 4050 has no read code (0) but does have a write code.
            Assert.Equal(0, Item(template, 4050).GetCommandCode(OperationType.ReadData));
            Assert.Equal(0x06, Item(template, 4050).GetCommandCode(OperationType.WriteData));
        }

        [Fact]
        public void ModelTheConfigurationDoesNotKnowCannotBeRead()
        {
            // X100001 got the fixture's model number with 'T' replaced by 'X', which the shipped
            // data do not describe, so reading it throws NotSupportParameterOperate.
            var error = Assert.Throws<DeviceServiceException>(() => _service.ReadFrequency("X100001", AdminPassword));

            Assert.Equal(MessageCodes.NotSupportParameterOperate, error.ErrorCode);
        }
    }
}
