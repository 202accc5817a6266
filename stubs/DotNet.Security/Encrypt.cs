// Stand-in for the outside DotNet.Security library (not served by any registry):
// Encode/Decode is a reversible text encoding (UTF-8 bytes as Base64) for the encoded JSON files.
using System;
using System.Text;

namespace DotNet.Security
{
    public static class Encrypt
    {
        public static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        public static string Decode(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }
            return Encoding.UTF8.GetString(Convert.FromBase64String(text.Trim()));
        }
    }
}
