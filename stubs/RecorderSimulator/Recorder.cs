// Stand-in for one body-worn recorder: its folder <root>/<SN>/ holds state.txt (identity and
// state, key=value lines), settings/ (what SET commands stored, one file per command code),
// disk/ (the mass-storage volume), apps.txt (installed apps), files/ (the files sent to it by file
// transfer) and vendor.log (the disk-mode vendor commands received). It answers commands the way
// a recorder does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace RecorderSimulator
{
    public class Recorder
    {
        /// <summary>Command accepted.</summary>
        public const int Ok = 0;

        /// <summary>No recorder with that serial number answers (unplugged, disk mode, off).</summary>
        public const int NotPresent = -1;

        /// <summary>A password or security code did not match.</summary>
        public const int PasswordRejected = 4;

        /// <summary>The command does not fit the recorder's state (file data without a file).</summary>
        public const int Refused = 5;

        /// <summary>USB ids of a recorder in setting mode, and its product id in disk mode.</summary>
        public const ushort Vid = 0x4255, Pid = 0x0001, DiskPid = 0x0002;

        private static readonly object FileLock = new object();

        /// <summary>Partial translate-string frames received in disk mode, by recorder and code.</summary>
        private static readonly Dictionary<string, byte[]> Frames = new Dictionary<string, byte[]>();

        /// <summary>The file each recorder (by folder) is receiving by file transfer.</summary>
        private static readonly Dictionary<string, string> Transfers = new Dictionary<string, string>();

        /// <summary>When each recorder (by folder) last switched mode.</summary>
        private static readonly Dictionary<string, DateTime> Switches = new Dictionary<string, DateTime>();

        /// <summary>
        /// How long a mode switch takes: the recorder leaves the bus at once and shows in its new
        /// mode (as a volume, or as a protocol device) only this long after.
        /// </summary>
        public static readonly TimeSpan SwitchTime = TimeSpan.FromSeconds(1);

        public Recorder(string folder)
        {
            Folder = folder.TrimEnd(Path.DirectorySeparatorChar);
            SN = Path.GetFileName(Folder);
        }

        public string Folder { get; }

        public string SN { get; }

        /// <summary>
        /// Its USB device interface path in setting mode, as Windows names it:
        /// \\?\USB#VID_4255&amp;PID_0001#&lt;SN&gt;#{a5dcbf10-6530-11d2-901f-00c04fb951ed}.
        /// </summary>
        public string DevicePath => UsbPath(Pid);

        /// <summary>
        /// Its USB device interface path in disk mode, while its volume shows.
        /// </summary>
        public string VolumeDevicePath => UsbPath(DiskPid);

        public string StatePath => Path.Combine(Folder, "state.txt");

        public string SettingsPath => Path.Combine(Folder, "settings");

        public string DiskPath => Path.Combine(Folder, "disk");

        public string LogPath => Path.Combine(Folder, "vendor.log");

        public string AppsPath => Path.Combine(Folder, "apps.txt");

        /// <summary>
        /// The files received by file transfer, as files/&lt;type&gt;/&lt;name&gt; with the type the
        /// transfer named (1 app, 2 boot animation, 3 shutdown animation, 4 boot logo, 11 APN file,
        /// 12 watermark logo...).
        /// </summary>
        public string FilesPath => Path.Combine(Folder, "files");

        public bool IsPresent => File.Exists(StatePath) && Get("power", "on") != "off";

        public bool IsDiskMode => Get("mode", "setting") == "disk";

        /// <summary>Between modes: it switched less than <see cref="SwitchTime"/> ago.</summary>
        public bool IsSwitching
        {
            get
            {
                lock (Switches)
                {
                    DateTime at;
                    return Switches.TryGetValue(Folder, out at) && DateTime.UtcNow - at < SwitchTime;
                }
            }
        }

        /// <summary>0 protocol (Amba), 1 standard SDK, 2 Calviria SDK.</summary>
        public int SdkType => GetInt("sdk_type", 0);

        public string VolumeLabel => Get("volume_label", SN);

        public int Hub => GetInt("hub", 1);

        public int Port => GetInt("port", 1);

        #region state.txt

        /// <summary>
        /// Reads one key of state.txt; the file is read at every call, so hand edits count at once.
        /// </summary>
        public string Get(string key, string defaultValue = "")
        {
            lock (FileLock)
            {
                if (!File.Exists(StatePath))
                {
                    return defaultValue;
                }
                foreach (string line in File.ReadAllLines(StatePath))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && !line.StartsWith("#") && line.Substring(0, eq).Trim() == key)
                    {
                        return line.Substring(eq + 1).Trim();
                    }
                }
                return defaultValue;
            }
        }

        public int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(Get(key), out value) ? value : defaultValue;
        }

        /// <summary>
        /// Replaces the line of that key, or appends one; the other lines stay as they are.
        /// </summary>
        public void Set(string key, string value)
        {
            lock (FileLock)
            {
                var lines = File.Exists(StatePath) ? File.ReadAllLines(StatePath).ToList() : new List<string>();
                int index = lines.FindIndex(l => l.IndexOf('=') > 0 && !l.StartsWith("#") && l.Substring(0, l.IndexOf('=')).Trim() == key);
                if (index < 0)
                {
                    lines.Add(key + "=" + value);
                }
                else
                {
                    lines[index] = key + "=" + value;
                }
                File.WriteAllLines(StatePath, lines);
            }
        }

        private string UsbPath(ushort pid)
        {
            return string.Format(@"\\?\USB#VID_{0:X4}&PID_{1:X4}#{2}#{{a5dcbf10-6530-11d2-901f-00c04fb951ed}}", Vid, pid, SN);
        }

        private void SwitchMode(string mode)
        {
            Set("mode", mode);
            lock (Switches)
            {
                Switches[Folder] = DateTime.UtcNow;
            }
        }

        #endregion

        #region setting mode: commands

        /// <summary>
        /// Runs one command as the recorder does in setting mode: a SET stores its payload, a GET
        /// returns what its SET stored last (a GET's payload, such as a row number, picks the
        /// stored payload that starts with it, and the rest is the reply), identity reads come
        /// from state.txt, and the commands with effects change the state.
        /// </summary>
        public int Execute(int code, byte[] payload, out byte[] reply)
        {
            payload = payload ?? new byte[0];
            reply = new byte[0];
            string text = Encoding.UTF8.GetString(payload).TrimEnd('\0');
            switch (RecorderCommands.KindOf(code))
            {
                case CommandKind.Set:
                    Store(code, payload);
                    return Ok;
                case CommandKind.Get:
                    reply = Stored(RecorderCommands.SetCodeOf(code), payload) ?? Identity(code) ?? new byte[0];
                    return Ok;
            }

            if (code == RecorderCommands.SetMsdc || code == RecorderCommands.SetMsdcEx)
            {
                SwitchMode("disk");
            }
            else if (code == RecorderCommands.InputSuperPassword || code == RecorderCommands.AdminKeyAuthentication)
            {
                return text == Get("admin_password") ? Ok : PasswordRejected;
            }
            else if (code == RecorderCommands.InputPassword || code == RecorderCommands.UserKeyAuthentication)
            {
                return text == Get("user_password") ? Ok : PasswordRejected;
            }
            else if (code == RecorderCommands.SetSuperPassword)
            {
                Set("admin_password", text);
            }
            else if (code == RecorderCommands.SetPassword)
            {
                Set("user_password", text);
            }
            else if (code == RecorderCommands.InputSecurityCode)
            {
                if (text != Get("security_code"))
                {
                    return PasswordRejected;
                }
                reply = Encoding.UTF8.GetBytes(Get("admin_password"));
            }
            else if (code == RecorderCommands.SetDefault)
            {
                lock (FileLock)
                {
                    if (Directory.Exists(SettingsPath))
                    {
                        Directory.Delete(SettingsPath, true);
                    }
                }
            }
            else if (code == RecorderCommands.CardFormat)
            {
                Format();
            }
            else if (code == RecorderCommands.PowerOff)
            {
                Set("power", "off");
            }
            else if (code == RecorderCommands.FileTransmitInfo)
            {
                // name length (UTF-16 bytes), UTF-16 file name, file size, package count, file type
                int nameLength = payload[0];
                string name = Encoding.Unicode.GetString(payload, 1, nameLength);
                string folder = Path.Combine(FilesPath, payload[nameLength + 9].ToString());
                lock (FileLock)
                {
                    Directory.CreateDirectory(folder);
                    File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(name)), new byte[0]);
                }
                lock (Transfers)
                {
                    Transfers[Folder] = Path.Combine(folder, Path.GetFileName(name));
                }
            }
            else if (code == RecorderCommands.FileTransmit)
            {
                // package number, data length (2 bytes), data: appended to the file announced last
                string file;
                lock (Transfers)
                {
                    if (!Transfers.TryGetValue(Folder, out file))
                    {
                        return Refused;
                    }
                }
                lock (FileLock)
                {
                    using (var stream = new FileStream(file, FileMode.Append))
                    {
                        stream.Write(payload, 6, BitConverter.ToInt16(payload, 4));
                    }
                }
            }
            else if (code == RecorderCommands.FileExecute)
            {
                // name length (UTF-16 bytes), UTF-16 file name, file type (1 installs an app),
                // package length, package
                int nameLength = payload[0];
                string name = Encoding.Unicode.GetString(payload, 1, nameLength);
                string package = Encoding.UTF8.GetString(payload, nameLength + 3, payload[nameLength + 2]);
                if (payload[nameLength + 1] == 1)
                {
                    SetApps(Apps().Where(a => a.Value != package).Concat(new[] { new KeyValuePair<string, string>(name, package) }));
                }
            }
            else if (code == RecorderCommands.ClearWatermarkLogo)
            {
                lock (FileLock)
                {
                    if (Directory.Exists(Path.Combine(FilesPath, "12")))
                    {
                        Directory.Delete(Path.Combine(FilesPath, "12"), true);
                    }
                }
            }
            else if (code == RecorderCommands.RemoveApk)
            {
                // name length (UTF-16 bytes), UTF-16 apk name, package length, package
                int nameLength = payload[0];
                string package = Encoding.UTF8.GetString(payload, nameLength + 2, payload[nameLength + 1]);
                SetApps(Apps().Where(a => a.Value != package));
            }
            else if (code == RecorderCommands.GetInstalledApk)
            {
                // the layout REMOVE_APK takes, once per app
                var list = new List<byte>();
                foreach (var app in Apps())
                {
                    byte[] name = Encoding.Unicode.GetBytes(app.Key), package = Encoding.UTF8.GetBytes(app.Value);
                    list.Add((byte)name.Length);
                    list.AddRange(name);
                    list.Add((byte)package.Length);
                    list.AddRange(package);
                }
                reply = list.ToArray();
            }
            return Ok;
        }

        private string SettingFile(int setCode)
        {
            return Path.Combine(SettingsPath, setCode.ToString("x4") + ".txt");
        }

        /// <summary>
        /// A SET payload becomes the last hex line of settings/&lt;code&gt;.txt.
        /// </summary>
        private void Store(int setCode, byte[] payload)
        {
            string line = BitConverter.ToString(payload).Replace("-", "");
            lock (FileLock)
            {
                Directory.CreateDirectory(SettingsPath);
                string file = SettingFile(setCode);
                var lines = File.Exists(file) ? File.ReadAllLines(file).Where(l => l != line).ToList() : new List<string>();
                lines.Add(line);
                File.WriteAllLines(file, lines);
            }
        }

        /// <summary>
        /// The rest of the last stored payload that starts with the key, or null.
        /// </summary>
        private byte[] Stored(int setCode, byte[] key)
        {
            string prefix = BitConverter.ToString(key).Replace("-", "");
            lock (FileLock)
            {
                string file = SettingFile(setCode);
                if (!File.Exists(file))
                {
                    return null;
                }
                string line = File.ReadAllLines(file).LastOrDefault(l => l.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
                if (line == null)
                {
                    return null;
                }
                byte[] value = new byte[(line.Length - prefix.Length) / 2];
                for (int i = 0; i < value.Length; i++)
                {
                    value[i] = Convert.ToByte(line.Substring(prefix.Length + 2 * i, 2), 16);
                }
                return value;
            }
        }

        private byte[] Identity(int getCode)
        {
            string value;
            if (getCode == RecorderCommands.GetDevSn)
            {
                value = SN;
            }
            else if (getCode == RecorderCommands.GetTfRemainedCapacity)
            {
                value = (FreeBytes() / (1024 * 1024)).ToString();
            }
            else
            {
                string key = RecorderCommands.StateKeyOf(getCode);
                if (key == null)
                {
                    return null;
                }
                value = key == "volume_label" ? VolumeLabel : key == "product_id" ? Get(key, SN)
                    : key == "battery" ? GetInt(key, 100).ToString() : key == "tf_capacity" ? GetInt(key, 1024).ToString() : Get(key);
            }
            return Encoding.UTF8.GetBytes(value);
        }

        private IEnumerable<KeyValuePair<string, string>> Apps()
        {
            lock (FileLock)
            {
                if (!File.Exists(AppsPath))
                {
                    return new List<KeyValuePair<string, string>>();
                }
                return File.ReadAllLines(AppsPath).Where(l => l.Contains("|"))
                    .Select(l => new KeyValuePair<string, string>(l.Substring(0, l.IndexOf('|')), l.Substring(l.IndexOf('|') + 1))).ToList();
            }
        }

        private void SetApps(IEnumerable<KeyValuePair<string, string>> apps)
        {
            var lines = apps.Select(a => a.Key + "|" + a.Value).ToList();
            lock (FileLock)
            {
                File.WriteAllLines(AppsPath, lines);
            }
        }

        #endregion

        #region disk mode: volume and vendor commands

        /// <summary>TF card size: state key tf_capacity, in MB.</summary>
        public long TotalBytes()
        {
            return GetInt("tf_capacity", 1024) * 1024L * 1024L;
        }

        public long FreeBytes()
        {
            long used = Directory.Exists(DiskPath) ? Directory.GetFiles(DiskPath, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) : 0;
            return Math.Max(0, TotalBytes() - used);
        }

        /// <summary>
        /// Empties disk/ and lays out the recorder's folders again.
        /// </summary>
        public void Format()
        {
            if (Directory.Exists(DiskPath))
            {
                Directory.Delete(DiskPath, true);
            }
            foreach (string folder in new[] { "MISC", "GPS", "GPX", Path.Combine("DCIM", "video"), Path.Combine("DCIM", "photo"), Path.Combine("DCIM", "audio") })
            {
                Directory.CreateDirectory(Path.Combine(DiskPath, folder));
            }
        }

        /// <summary>
        /// A disk-mode vendor command: it is logged in vendor.log ("command detail" per line) and
        /// answered with the JSON a recorder sends: {"ds":SN,"sn":SN,"bc":battery} for "battery",
        /// {"ds":SN,"sn":SN,"value":minutes} for "charged_time", {"status":1} for the others.
        /// "reboot" and "setting_mode" bring the recorder back in setting mode, "power_off" turns
        /// it off.
        /// </summary>
        public string DiskCommand(string command, string detail = null)
        {
            lock (FileLock)
            {
                File.AppendAllText(LogPath, command + (detail == null ? "" : " " + detail) + Environment.NewLine);
            }
            if (command == "battery")
            {
                return string.Format("{{\"ds\":\"{0}\",\"sn\":\"{0}\",\"bc\":{1}}}", SN, GetInt("battery", 100));
            }
            if (command == "charged_time")
            {
                return string.Format("{{\"ds\":\"{0}\",\"sn\":\"{0}\",\"value\":{1}}}", SN, GetInt("charged_mins", 0));
            }
            if (command == "reboot" || command == "setting_mode")
            {
                SwitchMode("setting");
            }
            else if (command == "power_off")
            {
                Set("power", "off");
            }
            return "{\"status\":1}";
        }

        /// <summary>
        /// One frame (1-based current of total) of a string sent in disk mode with a disk-mode
        /// opcode; the frames are joined and, at the last one, stored as the matching setting.
        /// </summary>
        public string TranslateString(int opCode, int total, int current, byte[] payload)
        {
            string key = SN + "/" + opCode;
            lock (Frames)
            {
                byte[] before = current > 1 && Frames.ContainsKey(key) ? Frames[key] : new byte[0];
                Frames[key] = before.Concat(payload).ToArray();
                if (current >= total)
                {
                    Store(RecorderCommands.SetCodeOfDiskOpCode(opCode), Frames[key]);
                    Frames.Remove(key);
                }
            }
            return DiskCommand("translate", string.Format("{0} {1}/{2} {3}", opCode, current, total, BitConverter.ToString(payload).Replace("-", "")));
        }

        #endregion
    }
}
