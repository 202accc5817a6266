/*
 * Encrypts and decrypts byte arrays with AES (Rijndael) in ECB mode with PKCS7 padding, using one
 * fixed key built from a constant string in the static constructor. Both methods use identical
 * settings, so AESDecrypt reverses AESEncrypt.
 */
using System.Text;
using System.Security.Cryptography;

namespace GALTANEX.DeviceService.Extensions
{
    public class AESHelper
    {
        private static readonly byte[] Key;
        static AESHelper()
        {
            Key = Encoding.UTF8.GetBytes("PLACEHOLDERKEY16");
        }
        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] AESEncrypt(byte[] data)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            RijndaelCipher.Key = Key; //作为密钥的字节数组     
            RijndaelCipher.Mode = CipherMode.ECB; //指定加密的运算模式
            RijndaelCipher.Padding = PaddingMode.PKCS7; //指定填充加密算法的大小模式 

            ICryptoTransform EncryptTransform = RijndaelCipher.CreateEncryptor();
            // PKCS7 always adds padding, so the output is the input length rounded up to the next
            // 16-byte block: 20 bytes become 32, and 16 bytes also become 32.
            byte[] Stream = EncryptTransform.TransformFinalBlock(data, 0, data.Length);//.NET中的转换功能  

            return Stream;
        }

        public static byte[] AESDecrypt(byte[] data)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            RijndaelCipher.Key = Key; //作为密钥的字节数组     
            RijndaelCipher.Mode = CipherMode.ECB; //指定加密的运算模式
            RijndaelCipher.Padding = PaddingMode.PKCS7; //指定填充加密算法的大小模式 

            ICryptoTransform DecryptTransform = RijndaelCipher.CreateDecryptor();
            // Input whose length is not a block multiple, or whose padding does not check out,
            // makes TransformFinalBlock throw CryptographicException.
            byte[] Stream = DecryptTransform.TransformFinalBlock(data, 0, data.Length);
            return Stream;

        }


    }
}
