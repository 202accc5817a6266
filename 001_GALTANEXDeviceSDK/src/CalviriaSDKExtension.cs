/*
 * Declares native imports into GALTANEX.API.dll for initializing a device, reading its ID code,
 * reading and writing its ZFY_INFO record, syncing time, switching to MSDC and reading resolution
 * and battery, and adds a managed GetDeviceList that lists attached devices through one native
 * call. That wrapper allocates an unmanaged buffer and lets the native side fill it and report a
 * record count. It then copies that many ProductID_s records into a managed array and frees the
 * buffer. SetCurrentActiveDevice takes one of those records as its argument.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using GALTANEX.DeviceSDK.Models;

namespace GALTANEX.DeviceSDK
{
    /// <summary>
    /// P/Invoke entry points into GALTANEX.API.dll, plus a managed wrapper that lists devices.
    /// Every import uses Cdecl and ANSI strings, so each signature must match the native export
    /// exactly.
    /// </summary>
    public class CalviriaSDKExtension
    {
        [DllImport("GALTANEX.API.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Init_Device(StringBuilder lpszIdCode, ref UInt16 iRet);

        [DllImport("GALTANEX.API.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetIDCode(StringBuilder lpszIdCode, ref UInt16 iRet);

        [DllImport("GALTANEX.API.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetZFYInfo(ref ZFY_INFO info, string adminPwd, ref UInt16 iRet);

        [DllImport("GALTANEX.API.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WriteZFYInfo(ref ZFY_INFO info, string adminPwd, ref UInt16 iRet);

        [DllImport("GALTANEX.API.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SyncDevTime(string adminPwd, ref UInt16 iRet);

        [DllImport("GALTANEX.API.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetMSDC(string adminPwd, ref UInt16 iRet);

        [DllImport("GALTANEX.API.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ReadDeviceResolution(ref Int32 Width, ref Int32 Height, string adminPwd, ref UInt16 iRet);

        [DllImport("GALTANEX.API.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ReadDeviceBatteryDumpEnergy(ref Int32 Battery, string adminPwd, ref UInt16 iRet);

        #region ¼æÈÝ²âÊÔ³ÌÐòÌØÒì
        /// <summary>
        /// Fills the caller's buffer with ProductID_s records and writes their count to pSize; the
        /// managed overload below supplies the buffer and reads the count back.
        /// </summary>
        [DllImport("GALTANEX.API.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDeviceList(IntPtr ptr, ref uint pSize);

        [DllImport("GALTANEX.API.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetCurrentActiveDevice(ProductID_s sProductId);

        /// <summary>
        /// Returns null, not an empty array, when the native side reports zero devices; the bool
        /// result of the native call is not read, so only the count decides the outcome.
        /// </summary>
        public static ProductID_s[] GetDeviceList()
        {
            // Record size comes from the managed layout of ProductID_s, so that layout must match
            // the native record for the offsets below to line up.
            Int32 iSizeItemProductID_s = Marshal.SizeOf(typeof(ProductID_s));
            // The buffer holds at most 50 records; with a 32-byte record that is 1600 bytes.
            Int32 iNeedMemorySize = iSizeItemProductID_s * 50;

            // Unmanaged memory is not reclaimed by the garbage collector, so each return path
            // below frees this buffer itself.
            IntPtr pPtr = Marshal.AllocHGlobal(iNeedMemorySize);

            // Starts at zero so a call that writes nothing to the count is treated as no devices.
            uint dbSize = 0;
            GetDeviceList(pPtr, ref dbSize);

            if (dbSize == 0)
            {
                Marshal.FreeHGlobal(pPtr);
                return null;
            }

            ProductID_s[] productids = new ProductID_s[dbSize];

            for (int i = 0; i < dbSize; i++)
            {
                // Record i starts i * record size bytes past the buffer start; with 32-byte
                // records, record 3 begins at offset 96.
                IntPtr p = IntPtr.Add(pPtr, i * iSizeItemProductID_s);
                // Copies each record into managed memory before the buffer is freed, so the
                // returned array does not depend on the buffer.
                productids[i] = (ProductID_s)Marshal.PtrToStructure(p, typeof(ProductID_s));
            }
            Marshal.FreeHGlobal(pPtr);

            return productids;
        }
        #endregion
    }
}
