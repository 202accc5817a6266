using System;
using System.Linq;
using GALTANEX.DeviceSDK.Models;

namespace GALTANEX.DeviceSDK.SDKs
{
    /// <summary>
    /// Builds command payloads from values.
    /// </summary>
    public static class BytesConverter
    {
        /// <summary>
        /// The number's 4 bytes, little-endian.
        /// </summary>
        public static byte[] GetBytes(int value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] GetBytes(string value, EncodingType encoding)
        {
            return value.GetBytes(encoding);
        }

        /// <summary>
        /// The parts one after the other.
        /// </summary>
        public static byte[] GetBytes(params byte[][] parts)
        {
            return parts.Where(p => p != null).SelectMany(p => p).ToArray();
        }

        /// <summary>
        /// The first length bytes of source, padded with zeros when source is shorter.
        /// </summary>
        public static byte[] CopyBytes(byte[] source, int length)
        {
            byte[] result = new byte[Math.Max(0, length)];
            Buffer.BlockCopy(source, 0, result, 0, Math.Min(result.Length, source.Length));
            return result;
        }
    }
}
