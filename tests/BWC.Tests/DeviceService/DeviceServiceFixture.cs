using System;
using System.IO;
using System.Linq;
using System.Text;
using BWC.Tests.Support;
using Ionic.Zip;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.Model.Authority;
using Xunit;
using Service = GALTANEX.DeviceService.DeviceService;

namespace BWC.Tests.DeviceService
{
    /// <summary>
    /// The device service started once (as Admin) over simulated recorders of the model the shipped
    /// data describe (series T1, configuration V1.0.01.000), made under a fresh root, and a folder
    /// for the files a test writes.
    /// </summary>
    public sealed class DeviceServiceFixture : IDisposable
    {
        public const string ModelNumber = "300000000T00000000000000000000000000000000A0100000";
        public const string ConfigVersion = "V1.0.01.000";
        public const string AdminPassword = "888888", UserPassword = "000000";

        /// <summary>
        /// The recorders each test uses on its own: T1 recorders T100001 to T100006 and X100001,
        /// a model the data do not know.
        /// </summary>
        public DeviceServiceFixture()
        {
            Recorders = new SimulatedRecorders();
            Files = Path.Combine(Recorders.Root, "files");
            Directory.CreateDirectory(Files);
            string[] serials = { "T100001", "T100002", "T100003", "T100004", "T100005", "T100006", "X100001" };
            Service.Instance.RegisterDeviceService(UserType.Admin, AdminPassword);
            // the recorders an earlier fixture plugged in went with its root
            Assert.True(WaitFor(() => serials.All(sn => Service.FindDeviceBySN(sn) == null)), "earlier recorders still listed");
            foreach (string sn in serials)
            {
                Plug(sn, sn[0] == 'T' ? ModelNumber : ModelNumber.Replace('T', 'X'));
            }
            Assert.True(WaitFor(() => serials.All(sn => Service.FindDeviceBySN(sn) != null)), "recorders not listed");
        }

        public SimulatedRecorders Recorders { get; }

        public string Files { get; }

        public Service Service => Service.Instance;

        /// <summary>
        /// Plugs in a setting-mode recorder of that model number; returns its folder.
        /// </summary>
        public string Plug(string sn, string modelNumber = ModelNumber)
        {
            return Recorders.Add(sn, "setting", "model_name=DSJ-T1", "model_number=" + modelNumber, "config_version=" + ConfigVersion,
                "fw_version=V1.0.00.000.0001", "admin_password=" + AdminPassword, "user_password=" + UserPassword);
        }

        /// <summary>
        /// Waits up to 20 seconds: a recorder the link notifications miss is found by the scan
        /// the service runs every 10 seconds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 4 && !SimulatedRecorders.WaitFor(condition); i++)
            {
            }
            return condition();
        }

        /// <summary>
        /// Stores a setting on the recorder as a SET command does: the key bytes (hex), then the text.
        /// </summary>
        public void Setting(string sn, int setCode, string keyHex, string text)
        {
            string folder = Path.Combine(Recorders.Root, sn, "settings");
            Directory.CreateDirectory(folder);
            File.AppendAllLines(Path.Combine(folder, setCode.ToString("x4") + ".txt"),
                new[] { keyHex + BitConverter.ToString(Encoding.ASCII.GetBytes(text)).Replace("-", "") });
        }

        public static ParamItem Item(Template template, int paramId)
        {
            return (ParamItem)template.Params.First(p => p.ParamId == paramId);
        }

        public static RowParamItem Cell(Template template, int blockId, int row, int paramId)
        {
            var block = (OneDimensionalParamItem)template.Params.First(p => p.ParamId == blockId);
            return block.RowParams.First(r => r.RowNo == row).RowParamItem.First(p => p.ParamId == paramId);
        }

        /// <summary>
        /// An APK: a zip holding a binary AndroidManifest.xml whose manifest element names the
        /// package, and 9000 bytes more, so that it goes to the recorder in three packages.
        /// </summary>
        public string Apk(string name, string package)
        {
            var strings = new[] { "manifest", "package", package };
            var pool = new MemoryStream();
            var offsets = new BinaryWriter(new MemoryStream());
            foreach (string s in strings)
            {
                offsets.Write((int)pool.Length);
                pool.Write(BitConverter.GetBytes((short)s.Length), 0, 2);
                byte[] text = Encoding.Unicode.GetBytes(s + "\0");
                pool.Write(text, 0, text.Length);
            }
            while (pool.Length % 4 != 0)
            {
                pool.WriteByte(0);
            }
            int stringChunk = 28 + strings.Length * 4 + (int)pool.Length;
            var xml = new BinaryWriter(new MemoryStream());
            xml.Write(new[] { 0x00080003, 0, 0x001C0001, stringChunk, strings.Length, 0, 0, 28 + strings.Length * 4, 0 }.SelectMany(BitConverter.GetBytes).ToArray());
            xml.Write(((MemoryStream)offsets.BaseStream).ToArray());
            xml.Write(pool.ToArray());
            // start tag "manifest" with one attribute package="..." (value: string 2), end tag, end of namespace
            xml.Write(new[] { 0x00100102, 56, 1, -1, -1, 0, 0x00140014, 1, 0, -1, 1, 2, 0x03000008, 2,
                0x00100103, 24, 1, -1, -1, 0, 0x00100101, 24, 1, -1, -1, -1 }.SelectMany(BitConverter.GetBytes).ToArray());
            string path = Path.Combine(Files, Guid.NewGuid().ToString("N") + "-" + name);
            using (var zip = new ZipFile())
            {
                zip.AddEntry("AndroidManifest.xml", ((MemoryStream)xml.BaseStream).ToArray());
                var dex = new byte[9000];
                new Random(9000).NextBytes(dex);
                zip.AddEntry("classes.dex", dex);
                zip.Save(path);
            }
            return path;
        }

        public void Dispose()
        {
            Recorders.Dispose();
        }
    }
}
