/*
 * Calls the recorder SDK layers directly against simulated recorders. A12API reads and writes
 * strings, row integers and streams. USBDiskAPI lists files, copies them and reads the battery of
 * disk-mode recorders. AmbaSDK lists setting-mode recorders, and SDKConfig reports which SDKs are
 * enabled. xUnit builds the class once per test, so each test gets a new SimulatedRecorders, which
 * Dispose tears down.
 */
using System;
using System.IO;
using System.Linq;
using BWC.Tests.Support;
using GALTANEX.DeviceSDK;
using GALTANEX.DeviceSDK.Configs;
using GALTANEX.DeviceSDK.Exceptions;
using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceSDK.SDKs;
using GALTANEX.DeviceSDK.SDKS;
using Xunit;

namespace BWC.Tests.DeviceSDK
{
    [Collection(SimulatedRecorders.Collection)]
    public class DeviceSDKTests : IDisposable
    {
        // SET and GET codes of the user name, a 0x21 row setting and the WLAN block
        private const int SetUserName = 0x0d, GetUserName = 0x0c, SetRow = 0x22, GetRow = 0x21, SetWlan = 0x1a3, GetWlan = 0x1a4;

        private readonly SimulatedRecorders _recorders = new SimulatedRecorders();

        public void Dispose()
        {
            _recorders.Dispose();
        }

        /// <summary>
        /// Each encoding is read back with the same encoding and buffer length it was written with.
        /// </summary>
        [Theory]
        [InlineData(EncodingType.ANSI, 16)]
        [InlineData(EncodingType.Unicode, 0x40)]
        public void StringWrittenIsReadBack(EncodingType encoding, int length)
        {
            _recorders.Add("A000001", "setting");

            Assert.True(A12API.WriteDeviceDetail("A000001", SetUserName, "Officer Li", encoding, length));

            Assert.Equal("Officer Li", A12API.ReadDeviceDetail<string>("A000001", GetUserName, encoding, length));
        }

        [Fact]
        public void IntWrittenToARowIsReadBackFromThatRow()
        {
            _recorders.Add("A000001", "setting");

            // The row number picks which slot holds the value, so each read returns only its own
            // row's value.
            A12API.WriteDeviceDetail("A000001", SetRow, 1, 7, EncodingType.ASCII, 0);
            A12API.WriteDeviceDetail("A000001", SetRow, 2, 300, EncodingType.ASCII, 0);

            Assert.Equal(7, A12API.ReadDeviceDetail<int>("A000001", GetRow, 1, EncodingType.ASCII, 0));
            Assert.Equal(300, A12API.ReadDeviceDetail<int>("A000001", GetRow, 2, EncodingType.ASCII, 0));
        }

        [Fact]
        public void StreamWrittenIsReadBack()
        {
            _recorders.Add("A000001", "setting");
            // The stream text spans two lines and ends with an empty password, and all of it must
            // come back unchanged.
            string wlan = "ssid=Patrol;password=p@ss\nssid=Station;password=";

            Assert.True(A12API.WriteDeviceDetail("A000001", SetWlan, wlan, EncodingType.Stream, 1024));

            Assert.Equal(wlan, A12API.ReadDeviceDetail<string>("A000001", GetWlan, EncodingType.Stream, 1024));
        }

        [Fact]
        public void CommandNotCarriedOutThrowsCommunicationFailed()
        {
            _recorders.Add("A000001", "setting", "admin_password=888888");

            // An unknown SN and a command the recorder refuses both surface as APIException with
            // CommunicationFailed, not as a false result.
            var unknown = Assert.Throws<APIException>(() => A12API.ReadDeviceDetail<string>("B000009", GetUserName, EncodingType.UTF8, 0));
            var refused = Assert.Throws<APIException>(() => A12API.WriteDeviceDetail("A000001", 0x05, "000000", EncodingType.UTF8, 0));

            Assert.Equal(SDKCodes.CommunicationFailed, unknown.ErrorCode);
            Assert.Equal(SDKCodes.CommunicationFailed, refused.ErrorCode);
        }

        [Fact]
        public void FilesOfADiskModeRecorderAreListedAndCopied()
        {
            _recorders.Add("A000001", "disk");
            File.WriteAllText(_recorders.DiskFile("A000001", "DCIM/video/a.mp4"), "video");
            // GetDiskDevicesEx maps each disk-mode recorder's SN to its volume.
            string volume = USBDiskAPI.GetDiskDevicesEx()["A000001"];
            string copy = Path.Combine(_recorders.Root, "a.mp4");

            // Listing DCIM reaches into its subfolders. Each entry gives the path relative to the
            // volume root with backslashes, and the size in bytes: 5 for the text video.
            var file = Assert.Single(USBDiskAPI.GetFilesEx(volume, "DCIM"));
            Assert.Equal(@"DCIM\video\a.mp4", file.Item2);
            Assert.Equal(5, file.Item3);

            Assert.Equal(0, USBDiskAPI.CopyFileFromDisk(volume, file.Item2, copy));
            Assert.Equal("video", File.ReadAllText(copy));
            // Copying returns 0 on success and -3 when the source file does not exist.
            Assert.Equal(-3, USBDiskAPI.CopyFileFromDisk(volume, @"DCIM\video\b.mp4", copy));
        }

        [Fact]
        public void BatteryOfADiskModeRecorderIsRead()
        {
            _recorders.Add("A000001", "disk", "battery=57");

            BatteryEnergy battery = USBDiskAPI.ReadDeviceBatteryDumpEnergy(USBDiskAPI.GetDiskDevicesEx()["A000001"]);

            Assert.Equal(57, battery.bc);
            Assert.Equal("A000001", battery.sn);
        }

        [Fact]
        public void AmbaListsTheSettingModeRecorders()
        {
            // Only the setting-mode recorder is listed, and its port setting of 3 becomes
            // PortIndex.
            _recorders.Add("A000001", "setting", "hub=2", "port=3");
            _recorders.Add("A000002", "disk");

            DeviceDetail device = Assert.Single(AmbaSDK.GetCurDeviceList());

            Assert.Equal("A000001", device.SN);
            Assert.Equal(SDKType.SC, device.SDKType);
            Assert.Equal(3, device.PortIndex);
            Assert.True(device.IsOpen);
        }

        [Fact]
        public void SDKConfigFileEnablesAmba()
        {
            var sdks = SDKConfig.GetSDKConfig();

            // Three SDK entries are configured, of types 0, 1 and 2, and only type 0 is enabled.
            Assert.Equal(new[] { 0, 1, 2 }, sdks.Select(s => s.Type));
            Assert.Equal(new[] { 0 }, sdks.Where(s => s.Enabled).Select(s => s.Type));
        }
    }
}
