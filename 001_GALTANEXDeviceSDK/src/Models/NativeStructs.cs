using System.Runtime.InteropServices;

namespace GALTANEX.DeviceSDK.Models
{
    /// <summary>
    /// A recorder's officer information as GALTANEX.API.dll reads and writes it: fixed ANSI
    /// character fields, each with room for its terminating zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ZFY_INFO
    {
        /// <summary>The recorder's 7-character serial number.</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string cSerial;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
        public string userNo;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string userName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string unitNo;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string unitName;
    }

    /// <summary>
    /// A recorder's product id as GALTANEX.API.dll lists it and selects the active device by; the
    /// serial number is its characters 11 to 17.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ProductID_s
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string sProductID;
    }
}
