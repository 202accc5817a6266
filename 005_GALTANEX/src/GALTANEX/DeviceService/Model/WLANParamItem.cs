/*
 * A RowParamItem variant that passes WLANMode to every SDK read and write, just after SeriaNumber,
 * so one command code can serve both modes. Like RowParamItem it overrides only the
 * single-argument read and write. The opcode overloads fall back to ParamItem and send neither
 * SeriaNumber nor WLANMode.
 */
using System;
using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceSDK.SDKs;
using SdkEncodingType = GALTANEX.DeviceSDK.Models.EncodingType;

namespace GALTANEX.DeviceService.Model
{
    [Serializable]
    public class WLANParamItem : RowParamItem
    {
        /// <summary>
        /// 0:GPRS 1:GAPRS；
        /// </summary>
        public int WLANMode { get; set; }

        public override bool WriteParamData(string sn)
        {
            int cmdCode = GetCommandCode(OperationType.WriteData);
            if (cmdCode == 0) { return false; }
            bool result = false;
            if (ValueType == ValueType.Int)
            {
                // The SDK arguments run in this order: serial, code, row, mode, value, encoding,
                // buffer size. Int values always use ASCII with a buffer size of 0.
                result = A12API.WriteDeviceDetail<int>(sn, cmdCode, SeriaNumber, WLANMode, int.Parse(RAMValue), SdkEncodingType.ASCII, 0);
            }
            else if (ValueType == ValueType.ASCIIString || ValueType == ValueType.UnicodeString)
            {
                // The buffer is doubled as in ParamItem: a DataLength of 16 gives 32 for
                // UnicodeString.
                int bufferSize = ValueType == ValueType.UnicodeString ? (DataLength * 2) : DataLength;
                var encodingType = (SdkEncodingType)Enum.Parse(typeof(SdkEncodingType), EncodingType.ToString());
                result = A12API.WriteDeviceDetail<string>(sn, cmdCode, SeriaNumber, WLANMode, RAMValue, encodingType, bufferSize);
            }
            return result;
        }

        public override bool ReadParamData(string sn)
        {
            int cmdCode = GetCommandCode(OperationType.ReadData);
            // Returns false only for a missing command code. Any ValueType without a branch leaves
            // RAMValue and UIValue untouched but still returns true.
            if (cmdCode == 0) { return false; }
            if (ValueType == ValueType.Int)
            {
                int value = A12API.ReadDeviceDetail<int>(sn, cmdCode, SeriaNumber, WLANMode, SdkEncodingType.ASCII, 0);
                SetValue(value.ToString());
            }
            else if (ValueType == ValueType.UnicodeString || ValueType == ValueType.ASCIIString)
            {
                int bufferSize = ValueType == ValueType.UnicodeString ? (DataLength * 2) : DataLength;
                var encodingType = (SdkEncodingType)Enum.Parse(typeof(SdkEncodingType), EncodingType.ToString());
                var value = A12API.ReadDeviceDetail<string>(sn, cmdCode, SeriaNumber, WLANMode, encodingType, bufferSize);
                SetValue(value);
            }
            return true;
        }
    }
}
