using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;
using GALTANEX.DeviceSDK.Exceptions;
using GALTANEX.DeviceSDK.Models;
using SyvaZa;

namespace GALTANEX.DeviceSDK.SDKs
{
    /// <summary>
    /// Reads and writes a setting-mode recorder's values by command code, through the recorder
    /// protocol (CReadWriteCommandClr). A command's payload is its key (a row, PKey or mode byte,
    /// when the overload takes one), then the value: a string in the given encoding, padded with
    /// zeros or cut to length bytes when length is not 0; a number as text in the given encoding,
    /// or as 4 bytes for EncodingType.Null. A read sends only the key and decodes the reply the
    /// same way. A command the recorder does not carry out throws APIException
    /// (SDKCodes.CommunicationFailed): no recorder with that serial number answers, or it refused
    /// the command (a wrong password).
    /// </summary>
    public static class A12API
    {
        /// <summary>
        /// Reply buffer of a read given length 0.
        /// </summary>
        private const int DefaultReplyLength = 4096;

        private static readonly CReadWriteCommandClr command = new CReadWriteCommandClr();

        /// <summary>
        /// The largest payload the command takes.
        /// </summary>
        public static short GetMaxSendMsgLen(int opCode)
        {
            return CReadWriteCommandClr.GetSendMsgLenByOpCode(opCode);
        }

        #region Write

        /// <summary>
        /// A command without payload (save settings, MSDC, power off...).
        /// </summary>
        public static bool WriteDeviceDetail(string sn, int opCode)
        {
            Send(sn, opCode, new byte[0], 0);
            return true;
        }

        /// <summary>
        /// Raw bytes, cut to length bytes when length is not 0.
        /// </summary>
        public static bool WriteDeviceDetail(string sn, int opCode, byte[] data, int length)
        {
            Send(sn, opCode, length > 0 && data.Length > length ? BytesConverter.CopyBytes(data, length) : data, 0);
            return true;
        }

        /// <summary>
        /// Raw bytes: all of them when wholeData, else at most the command's largest payload.
        /// </summary>
        public static bool WriteDeviceDetail(string sn, int opCode, byte[] data, bool wholeData)
        {
            return WriteDeviceDetail(sn, opCode, data, wholeData ? 0 : GetMaxSendMsgLen(opCode));
        }

        public static bool WriteDeviceDetail<T>(string sn, int opCode, T value, EncodingType encoding, int length)
        {
            Send(sn, opCode, Encode(value, encoding, length), 0);
            return true;
        }

        /// <summary>
        /// The value of one row (or PKey) of a table setting.
        /// </summary>
        public static bool WriteDeviceDetail<T>(string sn, int opCode, int index, T value, EncodingType encoding, int length)
        {
            Send(sn, opCode, BytesConverter.GetBytes(new[] { (byte)index }, Encode(value, encoding, length)), 0);
            return true;
        }

        /// <summary>
        /// The value of one row of a WLAN mode's table; the key is the mode byte, then the row byte.
        /// </summary>
        public static bool WriteDeviceDetail<T>(string sn, int opCode, int index, int mode, T value, EncodingType encoding, int length)
        {
            Send(sn, opCode, BytesConverter.GetBytes(new[] { (byte)mode, (byte)index }, Encode(value, encoding, length)), 0);
            return true;
        }

        /// <summary>
        /// A work type row: row byte, type byte, the 2-character unit, then the value.
        /// </summary>
        public static bool WriteDeviceDetail<T>(string sn, int opCode, int index, int type, string unit, T value, EncodingType encoding, int length)
        {
            byte[] unitBytes = BytesConverter.CopyBytes(unit.GetBytes(encoding), UnitLength(encoding));
            Send(sn, opCode, BytesConverter.GetBytes(new[] { (byte)index, (byte)type }, unitBytes, Encode(value, encoding, length)), 0);
            return true;
        }

        #endregion

        #region Read

        /// <summary>
        /// A value read as ASCII text.
        /// </summary>
        public static T ReadDeviceDetail<T>(string sn, int opCode)
        {
            return ReadDeviceDetail<T>(sn, opCode, EncodingType.ASCII, 0);
        }

        /// <summary>
        /// length: the reply buffer, 0 for the default.
        /// </summary>
        public static T ReadDeviceDetail<T>(string sn, int opCode, EncodingType encoding, int length)
        {
            return Decode<T>(Send(sn, opCode, new byte[0], length), encoding);
        }

        /// <summary>
        /// Sends arg in the encoding and returns the reply (e.g. the admin password for a security
        /// code).
        /// </summary>
        public static T ReadDeviceDetail<T>(string sn, int opCode, string arg, EncodingType encoding, int length)
        {
            return Decode<T>(Send(sn, opCode, arg.GetBytes(encoding), length), encoding);
        }

        public static T ReadDeviceDetail<T>(string sn, int opCode, byte[] arg, EncodingType encoding, int length)
        {
            return Decode<T>(Send(sn, opCode, arg, length), encoding);
        }

        public static T ReadDeviceDetail<T>(string sn, int opCode, int index, EncodingType encoding, int length)
        {
            return Decode<T>(Send(sn, opCode, new[] { (byte)index }, length), encoding);
        }

        public static T ReadDeviceDetail<T>(string sn, int opCode, int index, int mode, EncodingType encoding, int length)
        {
            return Decode<T>(Send(sn, opCode, new[] { (byte)mode, (byte)index }, length), encoding);
        }

        public static T ReadDeviceDetail<T>(string sn, int opCode, int index, out int type, out string unit, EncodingType encoding, int length)
        {
            int unitLength = UnitLength(encoding);
            byte[] reply = Send(sn, opCode, new[] { (byte)index }, length > 0 ? length + 1 + unitLength : 0);
            type = reply.Length > 0 ? reply[0] : 0;
            unit = DecodeText(Slice(reply, 1, 1 + unitLength), encoding);
            return Decode<T>(Slice(reply, 1 + unitLength, reply.Length), encoding);
        }

        #endregion

        /// <summary>
        /// Sends the command to the recorder with that serial number and returns its reply.
        /// </summary>
        private static byte[] Send(string sn, int opCode, byte[] payload, int replyLength)
        {
            sbyte[] snData = (sbyte[])(Array)Encoding.Default.GetBytes((sn ?? string.Empty) + "\0");
            sbyte[] reply = new sbyte[replyLength > 0 ? replyLength : DefaultReplyLength];
            int returnLength = 0;
            int status = command.WriteAndRead(snData, opCode, (sbyte[])(Array)payload, reply, payload.Length, 0, ref returnLength);
            if (status != 0)
            {
                throw new APIException(SDKCodes.CommunicationFailed,
                    string.Format("Command 0x{0:X} to device {1} failed, status {2}.", opCode, sn, status));
            }
            byte[] result = new byte[returnLength];
            Buffer.BlockCopy(reply, 0, result, 0, returnLength);
            return result;
        }

        private static byte[] Encode<T>(T value, EncodingType encoding, int length)
        {
            byte[] bytes;
            if (value is int && encoding == EncodingType.Null)
            {
                bytes = BytesConverter.GetBytes((int)(object)value);
            }
            else
            {
                bytes = Convert.ToString(value).GetBytes(encoding);
            }
            if (length <= 0 || (encoding == EncodingType.Stream && bytes.Length <= length))
            {
                return bytes;
            }
            return BytesConverter.CopyBytes(bytes, length);
        }

        private static T Decode<T>(byte[] reply, EncodingType encoding)
        {
            object value;
            if (typeof(T) == typeof(string))
            {
                value = DecodeText(reply, encoding);
            }
            else if (typeof(T) == typeof(int))
            {
                int number;
                if (encoding == EncodingType.Null)
                {
                    number = BitConverter.ToInt32(BytesConverter.CopyBytes(reply, 4), 0);
                }
                else
                {
                    int.TryParse(DecodeText(reply, encoding).Trim(), out number);
                }
                value = number;
            }
            else if (typeof(T) == typeof(IList<ApkInfo>))
            {
                value = DecodeApks(reply);
            }
            else
            {
                string text = DecodeText(reply, encoding);
                return string.IsNullOrWhiteSpace(text) ? default(T) : new JavaScriptSerializer().Deserialize<T>(text);
            }
            return (T)value;
        }

        /// <summary>
        /// The text up to the first zero character; a stream keeps all of it but trailing zeros.
        /// </summary>
        private static string DecodeText(byte[] bytes, EncodingType encoding)
        {
            string text = encoding.GetEncoding().GetString(bytes);
            if (encoding == EncodingType.Stream)
            {
                return text.TrimEnd('\0');
            }
            int end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }

        /// <summary>
        /// The installed apps, one after the other: name length, UTF-16 name, package length,
        /// UTF-8 package (the layout REMOVE_APK takes).
        /// </summary>
        private static List<ApkInfo> DecodeApks(byte[] reply)
        {
            var apps = new List<ApkInfo>();
            int offset = 0;
            while (offset < reply.Length && reply[offset] > 0)
            {
                int nameLength = reply[offset];
                int packageLength = offset + 1 + nameLength < reply.Length ? reply[offset + 1 + nameLength] : 0;
                if (offset + 2 + nameLength + packageLength > reply.Length)
                {
                    break;
                }
                apps.Add(new ApkInfo
                {
                    ApkName = Encoding.Unicode.GetString(reply, offset + 1, nameLength),
                    PackageName = Encoding.UTF8.GetString(reply, offset + 2 + nameLength, packageLength),
                });
                offset += 2 + nameLength + packageLength;
            }
            return apps;
        }

        /// <summary>
        /// A work type unit is 2 characters.
        /// </summary>
        private static int UnitLength(EncodingType encoding)
        {
            return encoding == EncodingType.Unicode || encoding == EncodingType.UTF16 ? 4 : 2;
        }

        private static byte[] Slice(byte[] bytes, int start, int end)
        {
            start = Math.Min(start, bytes.Length);
            end = Math.Max(start, Math.Min(end, bytes.Length));
            byte[] part = new byte[end - start];
            Buffer.BlockCopy(bytes, start, part, 0, part.Length);
            return part;
        }
    }
}
