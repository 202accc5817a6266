/*
 * Exercises the two native recorder SDK wrappers against recorders simulated as folders under a
 * temporary root. The constructor plugs in three recorders. A000001 is marked sdk_type=2 and has a
 * product id, B000002 is marked sdk_type=1, and C000003 has no sdk_type, so each listing test
 * expects exactly one recorder for its SDK. xUnit makes a fresh instance for every test, so each
 * test gets its own root, and Dispose removes it afterwards. The class joins the
 * simulated-recorders collection because the root is published process-wide through an environment
 * variable.
 */
using System;
using System.IO;
using BWC.Tests.DeviceService;
using BWC.Tests.Support;
using GALTANEX.DeviceSDK;
using GALTANEX.DeviceSDK.Configs;
using GALTANEX.DeviceSDK.Exceptions;
using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceSDK.SDKS;
using GALTANEX.DeviceService.Model.Authority;
using Xunit;
using Service = GALTANEX.DeviceService.DeviceService;

namespace BWC.Tests.DeviceSDK
{
    /// <summary>
    /// CalviriaSDK and StandardSDK over GALTANEX.API.dll (its stand-in), on simulated recorders
    /// whose sdk_type is 2 (Calviria) or 1 (standard).
    /// </summary>
    [Collection(SimulatedRecorders.Collection)]
    public class NativeSdkTests : IDisposable
    {
        // a Calviria product id holds the serial number at characters 11 to 17
        private const string ProductId = "CALVIRIA-01A000001";

        /// <summary>
        /// Field initialization creates the root and sets RECORDER_SIM_ROOT before the constructor
        /// body runs, so the recorders added there land under this root.
        /// </summary>
        private readonly SimulatedRecorders _recorders = new SimulatedRecorders();

        public NativeSdkTests()
        {
            // The admin password 888888 is the one the login tests accept. The Calviria calls
            // below take the product id, not the serial, as the recorder's key.
            _recorders.Add("A000001", "setting", "sdk_type=2", "product_id=" + ProductId, "admin_password=888888");
            _recorders.Add("B000002", "setting", "sdk_type=1", "admin_password=888888");
            // C000003 carries only its mode and no sdk_type, which is why the Calviria and
            // standard listings can each be checked with Assert.Single.
            _recorders.Add("C000003", "setting");
        }

        public void Dispose()
        {
            // Clearing the variable and deleting the root makes every recorder of this test
            // disappear before the next test plugs in its own.
            _recorders.Dispose();
        }

        [Fact]
        public void CalviriaListsItsRecorders()
        {
            DeviceDetail device = Assert.Single(CalviriaSDK.GetCurDeviceList());

            Assert.Equal("A000001", device.SN);
            Assert.Equal(ProductId, device.ProductId);
            Assert.Equal(SDKType.CalviriaSDK, device.SDKType);
        }

        [Fact]
        public void CalviriaLoginFailsWithAWrongPasswordOrNoSuchRecorder()
        {
            // A wrong password on an existing recorder throws with CheckPasswordFailed. An unknown
            // recorder instead makes the call return false: "CALVIRIA-01A000009" carries serial
            // A000009 at characters 11 to 17, and no such recorder is plugged in.
            var error = Assert.Throws<APIException>(() => CalviriaSDK.AdminLogin(ProductId, "000000"));

            Assert.Equal(SDKCodes.CheckPasswordFailed, error.ErrorCode);
            Assert.False(CalviriaSDK.AdminLogin("CALVIRIA-01A000009", "888888"));
            Assert.True(CalviriaSDK.AdminLogin(ProductId, "888888"));
        }

        [Fact]
        public void CalviriaOfficerInfoWrittenIsReadBack()
        {
            // The set call below takes no password, so the admin login comes first.
            CalviriaSDK.AdminLogin(ProductId, "888888");

            // The user name is non-ASCII, so the read-back also checks that multi-byte text
            // survives the write.
            Assert.True(CalviriaSDK.SetZFYInfo(ProductId, new ZFY_INFO { userNo = "007", userName = "张伟", unitNo = "U12", unitName = "Patrol" }));

            ZFY_INFO info = CalviriaSDK.GetZFYInfo(ProductId, "888888");
            // cSerial is never written by the test; it comes back as the recorder's own serial.
            Assert.Equal("A000001", info.cSerial);
            Assert.Equal("007", info.userNo);
            Assert.Equal("张伟", info.userName);
            Assert.Equal("U12", info.unitNo);
            Assert.Equal("Patrol", info.unitName);
        }

        [Fact]
        public void CalviriaSetMSDCTurnsTheRecorderIntoADisk()
        {
            CalviriaSDK.AdminLogin(ProductId, "888888");

            Assert.True(CalviriaSDK.SetMSDC(ProductId));

            // After the switch the recorder shows up among USB disks under its serial. The
            // Calviria listing then returns null rather than an empty list, unlike StandardSDK in
            // its own disk test.
            Assert.True(USBDiskAPI.GetDiskDevicesEx().ContainsKey("A000001"));
            Assert.Null(CalviriaSDK.GetCurDeviceList());
        }

        [Fact]
        public void ServiceScanFindsACalviriaRecorderWhenTheSDKConfigEnablesIt()
        {
            // The SDK config beside the test binaries is overwritten and restored in finally, so a
            // failing assertion cannot leave the altered file behind for later tests.
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SDKConfig.FileName);
            string shipped = File.ReadAllText(config);
            try
            {
                // This enables SDK type 2, the sdk_type of A000001, alongside type 0.
                File.WriteAllText(config, "<SDKConfig><SDK Type=\"0\" Enabled=\"true\" IdCode=\"0\" /><SDK Type=\"2\" Enabled=\"true\" IdCode=\"0\" /></SDKConfig>");
                Service.Instance.RegisterDeviceService(UserType.Admin, "888888");

                // WaitFor allows up to 20 seconds, which covers the service's periodic scan if a
                // link notification is missed.
                Assert.True(DeviceServiceFixture.WaitFor(() => Service.Instance.FindDeviceBySN("A000001") != null));
                Assert.Equal(ProductId, Service.Instance.FindDeviceBySN("A000001").ProductId);
            }
            finally
            {
                File.WriteAllText(config, shipped);
            }
        }

        [Fact]
        public void StandardListsItsRecorderAndRefusesAWrongPassword()
        {
            // The 3 passed here is echoed back as SDKIdCode on every device this context lists.
            var sdk = new StandardSDKContext(3);
            // The password is set once on the context instead of being passed to each call.
            sdk.SetAdminPassword("888888");

            DeviceDetail device = Assert.Single(sdk.GetCurDeviceList());
            // As with Calviria, a wrong admin password throws rather than returning false.
            var error = Assert.Throws<APIException>(() => sdk.AdminLogin("000000"));

            Assert.Equal("B000002", device.SN);
            Assert.Equal(3, device.SDKIdCode);
            Assert.Equal(SDKCodes.CheckPasswordFailed, error.ErrorCode);
        }

        [Fact]
        public void StandardOfficerInfoWrittenIsReadBack()
        {
            var sdk = new StandardSDKContext(3);
            sdk.SetAdminPassword("888888");
            // The listing result is discarded; the call is made before the setters, which name no
            // recorder.
            sdk.GetCurDeviceList();

            Assert.True(sdk.SetZFYUserName("李娜"));
            Assert.True(sdk.SetZFYUserNo("008"));

            Assert.Equal("李娜", sdk.GetZFYUserName());
            Assert.Equal("008", sdk.GetZFYUserNo());
        }

        [Fact]
        public void StandardSetMSDCTurnsTheRecorderIntoADisk()
        {
            var sdk = new StandardSDKContext(3);
            sdk.SetAdminPassword("888888");
            sdk.GetCurDeviceList();

            Assert.True(sdk.SetMSDC());

            Assert.True(USBDiskAPI.GetDiskDevicesEx().ContainsKey("B000002"));
            // Once in disk mode, B000002 drops out of the standard listing, which comes back empty
            // rather than null.
            Assert.Empty(sdk.GetCurDeviceList());
        }
    }
}
