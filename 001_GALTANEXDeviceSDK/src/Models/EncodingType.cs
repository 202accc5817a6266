using System.Text;

namespace GALTANEX.DeviceSDK.Models
{
    /// <summary>
    /// How a value travels in a command. The text encodings carry strings and numbers as text;
    /// Null carries a number as its 4 bytes (little-endian) and a string in the ANSI code page;
    /// Stream carries a string as its UTF-8 bytes, neither padded nor cut at a zero.
    /// </summary>
    public enum EncodingType
    {
        ASCII,
        Unicode,
        UTF8,
        UTF16,
        ANSI,
        Null,
        Stream,
    }

    public static class EncodingTypeExtensions
    {
        /// <summary>
        /// The text encoding of that type: Unicode and UTF16 are UTF-16 (little-endian).
        /// </summary>
        public static Encoding GetEncoding(this EncodingType encoding)
        {
            switch (encoding)
            {
                case EncodingType.ASCII:
                    return Encoding.ASCII;
                case EncodingType.Unicode:
                case EncodingType.UTF16:
                    return Encoding.Unicode;
                case EncodingType.UTF8:
                case EncodingType.Stream:
                    return Encoding.UTF8;
                default:
                    return Encoding.Default;
            }
        }

        /// <summary>
        /// The string's bytes in that encoding; none for null.
        /// </summary>
        public static byte[] GetBytes(this string value, EncodingType encoding)
        {
            return value == null ? new byte[0] : encoding.GetEncoding().GetBytes(value);
        }
    }
}
