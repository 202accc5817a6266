/*
 * Wraps text in two layers of Base64 with a fixed marker between them. Encrypt encodes the UTF-8
 * input, splices the text of ProcessState.Idle plus a constant string into its middle, and encodes
 * the result again. Decrypt undoes the outer layer, removes every copy of that marker and decodes
 * the inner layer.
 */
using System;
using System.Text;
using GALTANEX.DeviceService.ProcessControl;

namespace GALTANEX.DeviceService.Extensions
{
  public class Base64Helper
  {
    private static string _hasbeenhehaha;
    static Base64Helper()
    {
      _hasbeenhehaha = "PLACEHOLDER_SALT";
    }
    public static string Encrypt(string input)
    {
      string base64 = Base64Encode(input, new System.Text.UTF8Encoding());
      // Example: "ab" encodes to "YWI=", whose length is 4, so the marker goes between "YW" and
      // "I=". With an odd length, the extra character goes to the second half.
      string code = base64.Substring(0, base64.Length / 2) +
          ProcessState.Idle.ToString() + _hasbeenhehaha + base64.Substring(base64.Length / 2, base64.Length - (base64.Length / 2)); ;
      string result = Base64Encode(code, new System.Text.UTF8Encoding());
      return result;
    }

    private static string Base64Encode(string str, UTF8Encoding encode)
    {
      return Convert.ToBase64String(encode.GetBytes(str));
    }
    public static string Decrypt(string input)
    {
      string base64 = Base64Decode(input, new System.Text.UTF8Encoding());
      base64 = base64.Replace(ProcessState.Idle.ToString() + _hasbeenhehaha, "");
      return Base64Decode(base64, new System.Text.UTF8Encoding());
    }

    private static string Base64Decode(string result, UTF8Encoding encode)
    {
      return encode.GetString(Convert.FromBase64String(result));
    }
  }
}
