/*
 * Reads and writes one row item's value on a device identified by serial number, sending the
 * item's SeriaNumber with the command code chosen for the operation. Integer items go through the
 * SDK's int overloads with no encoding and length 0. ASCII and Unicode string items pass an
 * encoding mapped by name and a byte length. Read results are stored as strings through SetValue.
 */
using System;
using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceSDK.SDKs;

namespace GALTANEX.DeviceService.Model
{
    [Serializable]
    public class MultiTextParamItem : RowParamItem
    {
        public override bool WriteParamData(string sn)
        {
            int commandCode = GetCommandCode(OperationType.WriteData);
            // A code of 0 means no write command is configured, so nothing is sent and the write
            // reports failure.
            if (commandCode == 0)
            {
                return false;
            }
            bool isSuccssed = false;
            if (ValueType == ValueType.Int)
            {
                // int.Parse throws FormatException when RAMValue is not an integer string; for
                // example "12" sends 12, but "" throws.
                isSuccssed = A12API.WriteDeviceDetail<int>(sn, commandCode, SeriaNumber, int.Parse(RAMValue),
                    GALTANEX.DeviceSDK.Models.EncodingType.Null, 0);
            }
            else if (ValueType == ValueType.ASCIIString || ValueType == ValueType.UnicodeString)
            {
                // Unicode takes two bytes per character, so DataLength 16 gives 32 bytes while
                // ASCII keeps 16.
                int strLenth = ValueType == ValueType.UnicodeString ? (DataLength*2) : DataLength;
                // Maps the model's encoding enum onto the SDK's enum by member name; Enum.Parse
                // throws ArgumentException when the name has no SDK counterpart.
                GALTANEX.DeviceSDK.Models.EncodingType encoding = (GALTANEX.DeviceSDK.Models.EncodingType) Enum.Parse(typeof (GALTANEX.DeviceSDK.Models.EncodingType), EncodingType.ToString());
                isSuccssed = A12API.WriteDeviceDetail<string>(sn, commandCode, SeriaNumber, RAMValue, encoding,
                    strLenth);
            }
            // For a ValueType that is neither Int nor a string type, nothing is written and false
            // is returned.
            return isSuccssed;
        }

        public override bool ReadParamData(string sn)
        {
            int commandCode = GetCommandCode(OperationType.ReadData);
            if (commandCode == 0)
            {
                return false;
            }
            if (ValueType == ValueType.Int)
            {
                var keyValue = A12API.ReadDeviceDetail<int>(sn, commandCode, SeriaNumber, GALTANEX.DeviceSDK.Models.EncodingType.Null,
                    0);
                SetValue(keyValue.ToString());
            }
            else if (ValueType == ValueType.ASCIIString || ValueType == ValueType.UnicodeString)
            {
                int strLenth = ValueType == ValueType.UnicodeString ? (DataLength*2) : DataLength;
                GALTANEX.DeviceSDK.Models.EncodingType encoding = (GALTANEX.DeviceSDK.Models.EncodingType) Enum.Parse(typeof (GALTANEX.DeviceSDK.Models.EncodingType), EncodingType.ToString());
                var keyValue = A12API.ReadDeviceDetail<string>(sn, commandCode, SeriaNumber, encoding,
                    strLenth);
                SetValue(keyValue);
            }
            // Returns true whenever a command code exists, also for other value types, which leave
            // the stored value unchanged.
            return true;
        }
    }
}
