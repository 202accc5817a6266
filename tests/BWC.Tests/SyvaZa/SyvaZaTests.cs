/*
 * Exercises the lower-level CLR wrappers directly over simulated recorders. It covers the protocol
 * framework's link callback and device list, commands sent to a recorder by serial and opcode, and
 * the USB helper's disk-mode volume operations and vendor commands. Each test gets its own root
 * through a fresh SimulatedRecorders and uses its own serial. The wrappers exchange sbyte arrays,
 * so Bytes and Text convert UTF-8 text to and from that form.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using BWC.Tests.Support;
using SyvaZa;
using USBHelperClr;
using Xunit;

namespace BWC.Tests.SyvaZa
{
    [Collection(SimulatedRecorders.Collection)]
    public class SyvaZaTests : IDisposable
    {
        private readonly SimulatedRecorders _recorders = new SimulatedRecorders();

        public void Dispose()
        {
            _recorders.Dispose();
        }

        private static sbyte[] Bytes(string text)
        {
            // Casting through Array lets the CLR view the byte[] as an sbyte[] of the same length,
            // a cast C# would not accept directly.
            return (sbyte[])(Array)Encoding.UTF8.GetBytes(text);
        }

        private static string Text(sbyte[] bytes, int length = -1)
        {
            // A negative length means the whole buffer. Otherwise only the first length bytes are
            // decoded, as reported by the call that filled the buffer.
            return Encoding.UTF8.GetString((byte[])(Array)bytes, 0, length < 0 ? bytes.Length : length);
        }

        private static int Send(string sn, int opcode, string payload, sbyte[] reply, ref int replyLength)
        {
            // The payload length passed is the string's char count, which equals its UTF-8 byte
            // count only for ASCII text; every payload in these tests is ASCII.
            return new CReadWriteCommandClr().WriteAndRead(Bytes(sn), opcode, Bytes(payload), reply, payload.Length, ref replyLength);
        }

        [Fact]
        public void RecorderAppearingAndGoingReachesTheLinkHandlerAndTheList()
        {
            var heard = new ConcurrentQueue<DeviceDetailClr>();
            var framework = new ProtocolFrameWorkClr();
            framework.RegisterServe(device => heard.Enqueue(device));
            // The hub and port lines in the recorder's state come back on the listed device as
            // HubIndex and PortIndex.
            string folder = _recorders.Add("A000001", "setting", "hub=2", "port=3");
            const string path = @"\\?\USB#VID_4255&PID_0001#A000001#{a5dcbf10-6530-11d2-901f-00c04fb951ed}";
            // heardOf matches both the link status and this exact detail path, so events for any
            // other device do not count.
            Func<DeviceLinkStatusClr, bool> heardOf = status => heard.Any(d => d.linkedStatus == status && Text(d.detailPath) == path);

            Assert.True(SimulatedRecorders.WaitFor(() => heardOf(DeviceLinkStatusClr.deviceLinked)));
            DeviceDetailClr listed = Assert.Single(framework.GetCurDeviceList(true));
            Assert.Equal("A000001", Text(listed.sn));
            Assert.Equal(2, listed.HubIndex);
            Assert.Equal(3, listed.PortIndex);
            Assert.True(framework.OpenDevice(listed));
            // A fresh listing is taken to show that opening the device is reflected in IsOpen.
            DeviceDetailClr again = Assert.Single(framework.GetCurDeviceList(true));
            Assert.True(again.IsOpen);

            Directory.Delete(folder, true);
            Assert.True(SimulatedRecorders.WaitFor(() => heardOf(DeviceLinkStatusClr.deviceRemoved)));
            Assert.Empty(framework.GetCurDeviceList(true));
            // After removal, the detail object obtained earlier can no longer be opened.
            Assert.False(framework.OpenDevice(listed));
        }

        [Fact]
        public void GetReturnsWhatItsSetStoredAndQueriesAnswer()
        {
            _recorders.Add("A000002", "setting", "model_name=DSJ-X");
            var reply = new sbyte[64];
            int length = 0;

            // Opcode 0x0d stores the payload and 0x0c reads it back, setting length to 7 for
            // "Officer". A serial with no recorder makes the call return -1.
            Assert.Equal(0, Send("A000002", 0x0d, "Officer", reply, ref length));
            Assert.Equal(0, Send("A000002", 0x0c, "", reply, ref length));
            Assert.Equal("Officer", Text(reply, length));
            Assert.Equal(-1, Send("B000002", 0x0c, "", reply, ref length));

            var buffer = new sbyte[32];
            // Query 0x5b answers with the model_name from the recorder's state, and its return
            // value is the number of bytes written into the buffer.
            int queried = new CQueryCommandClr(0x5b).GetQuerryResult(buffer);
            Assert.Equal("DSJ-X", Text(buffer, queried));
        }

        [Fact]
        public void DiskModeVolumeListsCopiesAndDeletesFiles()
        {
            _recorders.Add("A000003", "setting", "volume_label=VOL3", "tf_capacity=100");
            var reply = new sbyte[8];
            int length = 0;
            // Sending 0x03 to a recorder in setting mode starts the switch to disk mode; its
            // volume appears only later, hence the WaitFor that follows.
            Assert.Equal(0, Send("A000003", 0x03, "", reply, ref length));
            File.WriteAllText(_recorders.DiskFile("A000003", "DCIM/video/a.mp4"), "video");
            var helper = new USBHelperClass();

            // the volume shows once the switch is over
            Assert.True(SimulatedRecorders.WaitFor(() => helper.FindAllDeviceEx().Length == 1));
            DISK_DRIVER_INFO volume = Assert.Single(helper.FindAllDeviceEx());
            Assert.Equal("VOL3", volume.VolumeName);
            FILE_INFO file = Assert.Single(helper.SearchFileFromUSBDeviceEx("VOL3", "DCIM"));
            Assert.Equal(@"DCIM\video\a.mp4", file.FilePathNoVolume);
            Assert.Equal(5, file.FileSize);

            string host = Path.Combine(_recorders.Root, "a.mp4");
            Assert.Equal(0, helper.CopyFileFromUSBDevice(volume.VolumePath, file.FilePathNoVolume, host));
            Assert.Equal("video", File.ReadAllText(host));
            // A missing file on a known volume returns -3, and an unknown volume returns -1.
            Assert.Equal(-3, helper.CopyFileFromUSBDevice("VOL3", @"DCIM\video\b.mp4", host));
            Assert.Equal(-1, helper.CopyFileFromUSBDevice("VOL9", file.FilePathNoVolume, host));

            Assert.True(helper.CopyFileToUSBDevice("VOL3", host, @"MISC\fw.bin"));
            Assert.True(File.Exists(_recorders.DiskFile("A000003", "MISC/fw.bin")));
            Assert.True(helper.DeleteFileFromUSBDevice("VOL3", file.FilePathNoVolume));
            Assert.False(File.Exists(file.FilePath));

            double total = 0, free = 0;
            Assert.True(helper.GetDiskSpaceFromUSBDevice("VOL3", ref total, ref free));
            Assert.Equal(100 * 1024 * 1024, total);
            // Free space is the total minus the bytes on the disk. After a.mp4 is deleted only
            // fw.bin remains, holding the 5 bytes "video", so free is 104857600 - 5 = 104857595.
            Assert.Equal(total - 5, free);
        }

        [Fact]
        public void DiskModeVendorCommandsAnswerAndAreLogged()
        {
            // This recorder starts in disk mode, so its vendor commands work without a switch.
            _recorders.Add("A000004", "disk", "volume_label=VOL4", "battery=77", "hub=1", "port=4");
            var helper = new USBHelperClass();

            Assert.Equal("{\"ds\":\"A000004\",\"sn\":\"A000004\",\"bc\":77}", helper.ReadDeviceBatteryDumpEnergy("VOL4"));
            Assert.Equal("{\"status\":1}", helper.GatherStartedFlashCommand("VOL4"));
            Assert.Equal("{\"status\":1}", helper.GatherProgress("VOL4", 50));
            Assert.Null(helper.GatherStartedFlashCommand("VOL9"));
            Assert.Equal("1-4", helper.GetHubPortBySN("A000004"));
            // Each answered vendor command appends one line to vendor.log. The call against VOL9
            // adds nothing, and neither does GetHubPortBySN.
            Assert.Equal(new[] { "battery", "gather_started", "gather_progress 50" },
                File.ReadAllLines(Path.Combine(_recorders.Root, "A000004", "vendor.log")));

            Assert.Equal("{\"status\":1}", helper.SwitchDiskModeToSettingModeCommand("VOL4"));
            Assert.Empty(helper.FindAllDevice());
            var reply = new sbyte[16];
            int length = 0;
            // After the switch back, the volume disappears and opcode 0x53 answers with the serial
            // once setting mode is up, so the command is polled until it succeeds.
            Assert.True(SimulatedRecorders.WaitFor(() => Send("A000004", 0x53, "", reply, ref length) == 0));
            Assert.Equal("A000004", Text(reply, length));
        }
    }
}
