// Stand-in for the recorder's command set: which command codes a recorder takes as GET and SET
// (and how they pair), which reads answer from its identity, and which have effects.
using System.Collections.Generic;

namespace RecorderSimulator
{
    public enum CommandKind
    {
        Effect,
        Get,
        Set,
    }

    public static class RecorderCommands
    {
        public const int SetMsdc = 0x03, InputSuperPassword = 0x05, SetSuperPassword = 0x06, InputPassword = 0x07,
            SetPassword = 0x08, SetDefault = 0x31, GetTfRemainedCapacity = 0x35, InputSecurityCode = 0x46,
            SetConnectionNum = 0x47, AdminKeyAuthentication = 0x48, UserKeyAuthentication = 0x49, CardFormat = 0x4F,
            GetDevSn = 0x53, PowerOff = 0x137, FileTransmitInfo = 0x17d, FileTransmit = 0x17e, FileExecute = 0x17f,
            GetInstalledApk = 0x180, RemoveApk = 0x181, ClearWatermarkLogo = 0x207, SetMsdcEx = 0x281;

        /// <summary>
        /// GET code, SET code. Below 0x4A the GET mostly comes first, from 0x4A the SET does, and
        /// a few pairs are apart.
        /// </summary>
        private static readonly int[,] Pairs =
        {
            { 0x0a, 0x0b }, { 0x0c, 0x0d }, { 0x0e, 0x0f }, { 0x10, 0x11 }, { 0x12, 0x13 }, { 0x15, 0x16 },
            { 0x17, 0x18 }, { 0x19, 0x1a }, { 0x1b, 0x1c }, { 0x1d, 0x1e }, { 0x1f, 0x20 }, { 0x21, 0x22 },
            { 0x23, 0x24 }, { 0x25, 0x26 }, { 0x27, 0x28 }, { 0x29, 0x2a }, { 0x2b, 0x2c }, { 0x2d, 0x2e },
            { 0x2f, 0x30 }, { 0x37, 0x38 }, { 0x39, 0x3a }, { 0x3b, 0x3c }, { 0x3d, 0x3e }, { 0x3f, 0x40 },
            { 0x4d, 0x41 }, { 0x42, 0x43 }, { 0x5c, 0x44 }, { 0x4b, 0x4a }, { 0x51, 0x50 }, { 0x53, 0x52 },
            { 0x59, 0x58 }, { 0x5b, 0x5a }, { 0x5d, 0x5e }, { 0x5f, 0x60 }, { 0x64, 0x63 }, { 0x66, 0x65 },
            { 0x68, 0x67 }, { 0x6c, 0x6b }, { 0x6e, 0x6d }, { 0x71, 0x70 }, { 0x73, 0x72 }, { 0x13a, 0x13b },
            { 0x13c, 0x13d }, { 0x1b6, 0x1b5 }, { 0x1eb, 0x1ea }, { 0x1ed, 0x1ec }, { 0x1ef, 0x1ee },
            { 0x22d, 0x22c }, { 0x24e, 0x24d }, { 0x28b, 0x28a },
        };

        /// <summary>
        /// Reads answered from state.txt (when no SET stored a value), by GET code.
        /// </summary>
        private static readonly Dictionary<int, string> StateKeys = new Dictionary<int, string>
        {
            { 0x02, "id_code" }, { 0x04, "battery" }, { 0x09, "volume_label" }, { 0x14, "product_id" },
            { 0x32, "fw_version" }, { 0x33, "hw_version" }, { 0x34, "tf_capacity" }, { 0x45, "security_code" },
            { 0x59, "model_number" }, { 0x5b, "model_name" }, { 0x6f, "config_version" },
        };

        /// <summary>
        /// Disk-mode string opcodes (user no, user name, group no, group name, POC user and password,
        /// DEM user, password and domain) and the SET code each one stands for.
        /// </summary>
        private static readonly Dictionary<int, int> DiskOpCodes = new Dictionary<int, int>
        {
            { 193, 0x0b }, { 194, 0x0d }, { 195, 0x0f }, { 196, 0x11 }, { 197, 0x109 }, { 198, 0x10b },
            { 199, 0x1ec }, { 200, 0x1ee }, { 201, 0x1ea },
        };

        private static readonly Dictionary<int, int> SetOfGet = new Dictionary<int, int>();
        private static readonly HashSet<int> SetCodes = new HashSet<int>();

        static RecorderCommands()
        {
            for (int i = 0; i < Pairs.GetLength(0); i++)
            {
                SetOfGet[Pairs[i, 0]] = Pairs[i, 1];
                SetCodes.Add(Pairs[i, 1]);
            }
        }

        /// <summary>
        /// A code of neither table nor effect list counts as in the 0x101 block: odd SET, even GET.
        /// </summary>
        public static CommandKind KindOf(int code)
        {
            if (SetOfGet.ContainsKey(code) || StateKeys.ContainsKey(code) || code == GetTfRemainedCapacity)
            {
                return CommandKind.Get;
            }
            if (SetCodes.Contains(code) || code == SetConnectionNum)
            {
                return CommandKind.Set;
            }
            if (code < 0x100 || code == PowerOff || (code >= 0x17d && code <= 0x181) || code == ClearWatermarkLogo || code == SetMsdcEx)
            {
                return CommandKind.Effect;
            }
            return code % 2 == 1 ? CommandKind.Set : CommandKind.Get;
        }

        /// <summary>
        /// The SET code whose stored value a GET code reads.
        /// </summary>
        public static int SetCodeOf(int getCode)
        {
            int setCode;
            if (SetOfGet.TryGetValue(getCode, out setCode))
            {
                return setCode;
            }
            return getCode >= 0x100 ? getCode - 1 : getCode;
        }

        public static string StateKeyOf(int getCode)
        {
            string key;
            return StateKeys.TryGetValue(getCode, out key) ? key : null;
        }

        public static int SetCodeOfDiskOpCode(int opCode)
        {
            int setCode;
            return DiskOpCodes.TryGetValue(opCode, out setCode) ? setCode : opCode;
        }

        /// <summary>
        /// The largest message a command takes: 1024 bytes for the WLAN and VPN blocks, 4096 for a
        /// file package, 256 for the others.
        /// </summary>
        public static short MaxMessageLength(int code)
        {
            if (code == 0x1a3 || code == 0x1f3)
            {
                return 1024;
            }
            return (short)(code == 0x17e ? 4096 : 256);
        }
    }
}
