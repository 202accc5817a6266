/*
 * Reads and writes a row item whose string value packs a work-type digit, a two-character unit and
 * the remaining text. The three parts are exchanged with the device separately. Writing splits
 * RAMValue into these parts, and reading gets them back and joins them in the same order before
 * storing the result. Only ASCII and Unicode string value types are handled.
 */
using System;
using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceSDK.SDKs;

namespace GALTANEX.DeviceService.Model
{
    [Serializable]
    public class WorkTypeParamItem : RowParamItem
    {
        public override bool WriteParamData(string sn)
        {
            int commandCode = GetCommandCode(OperationType.WriteData);
            if (commandCode == 0)
            {
                return false;
            }
            bool isSuccssed = false;
            if (ValueType == ValueType.ASCIIString || ValueType == ValueType.UnicodeString)
            {
                // Splitting works like this: "3mm120" gives type 3, unit "mm" and text "120"; "3m"
                // gives type 3 with empty unit and text; an empty value gives type 0.
                int wType = RAMValue.Length >= 1 ? ConvertTypeId(RAMValue.Substring(0, 1)) : 0;
                string sUnit = RAMValue.Length >= 3 ? RAMValue.Substring(1, 2) : string.Empty;
                string sTemp= RAMValue.Length > 3 ? RAMValue.Substring(3, RAMValue.Length - 3) : string.Empty;

                // The byte length is doubled for Unicode, as with other row items.
                int strLenth = ValueType == ValueType.UnicodeString ? (DataLength * 2) : DataLength;
                GALTANEX.DeviceSDK.Models.EncodingType encoding = (GALTANEX.DeviceSDK.Models.EncodingType)Enum.Parse(typeof(GALTANEX.DeviceSDK.Models.EncodingType), EncodingType.ToString());
                isSuccssed = A12API.WriteDeviceDetail<string>(sn, commandCode, SeriaNumber,wType,sUnit, sTemp, encoding,
                    strLenth);
            }
            // Non-string value types send nothing and return false.
            return isSuccssed;
        }

        public override bool ReadParamData(string sn)
        {
            int commandCode = GetCommandCode(OperationType.ReadData);
            if (commandCode == 0)
            {
                return false;
            }
            if (ValueType == ValueType.ASCIIString || ValueType == ValueType.UnicodeString)
            {
                int strLenth = ValueType == ValueType.UnicodeString ? (DataLength * 2) : DataLength;
                GALTANEX.DeviceSDK.Models.EncodingType encoding = (GALTANEX.DeviceSDK.Models.EncodingType) Enum.Parse(typeof (GALTANEX.DeviceSDK.Models.EncodingType), EncodingType.ToString());
                int wType = 0;
                string sUnit = string.Empty;
                var keyValue = A12API.ReadDeviceDetail<string>(sn, commandCode, SeriaNumber,out wType,out sUnit, encoding,
                    strLenth);

                // Rebuilds the packed form: type 3, unit "mm" and text "120" become "3mm120", the
                // same layout the write splits.
                keyValue = string.Format("{0}{1}",wType,sUnit) + keyValue;
                SetValue(keyValue);
            }
            return true;
        }

        private int ConvertTypeId(object value)
        {
            try
            {
                // A non-numeric first character such as "A" makes Convert.ToInt32 throw
                // FormatException, which is caught below so that the type becomes 0.
                return Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
