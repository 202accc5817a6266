/*
 * Converts managed strings to zero-terminated GBK (code page 936) byte buffers or BSTRs, and
 * converts GBK buffers back to strings. A null input gives a null output.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Interop.Native
{
    class NativeStringHelper
    {
        public static unsafe sbyte* AllocGbkString(string s)
        {
            if (null == s) return null;

            byte[] array = System.Text.Encoding.GetEncoding(936).GetBytes(s);
            // One extra byte holds the zero terminator written after the copy. For example, "ab"
            // encodes to 2 bytes in a 3-byte buffer.
            sbyte* intPtr = (sbyte*)Module1.AllocateZeroed((uint)(array.Length + 1));
            IntPtr intPt = new IntPtr(intPtr);
            System.Runtime.InteropServices.Marshal.Copy(array, 0, intPt, array.Length);
            *(intPtr + array.Length) = 0;
            return intPtr;
        }
        public static unsafe char* ToBstrPointer(string s)
        {
            if (null == s) return null;

            // Whoever receives the returned BSTR must release it with Marshal.FreeBSTR.
            IntPtr intPtr = Marshal.StringToBSTR(s);
            return (char*)intPtr.ToPointer();
        }
        public static unsafe string FromNativeString(sbyte* s)
        {
            if (IntPtr.Zero == (IntPtr)s) return null;
            // Reads up to the first zero byte, decoding with the GBK code page.
            int len = 0;
            while (s[len] != 0) len++;
            // len counts bytes, not characters, because a GBK character may take two bytes.
            return new string(s, 0, len, System.Text.Encoding.GetEncoding(936));
        }
    }
}
