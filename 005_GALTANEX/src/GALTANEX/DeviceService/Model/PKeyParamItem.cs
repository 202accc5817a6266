/*
 * Reads and writes a single value on a device addressed by PKeyId, which takes the place of the
 * serial number that row items pass. Integer values travel with no encoding and length 0. String
 * values are written with an encoding mapped by name from the model's enum, always with length 0,
 * and are read with EncodingType.Null and length 0. A zero command code stops either operation
 * with false.
 */
using System;
using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceSDK.SDKs;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// PKey配置项
    /// </summary>
    [Serializable]
    public class PKeyParamItem : ParamItem
    {
        /// <summary>
        /// PKeyId
        /// </summary>
        public int PKeyId { get; set; }
        

        /// <summary>
        /// 写PKey参数值
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public override bool WriteParamData(string sn)
        {
            int commandCode = GetCommandCode(OperationType.WriteData);
            if (commandCode == 0)
            {
                return false;
            }
            bool isSuccssed = false;
            if (ValueType == ValueType.Int)
            {
                // int.Parse throws FormatException if RAMValue is not an integer string.
                isSuccssed = A12API.WriteDeviceDetail<int>(sn, commandCode, PKeyId, int.Parse(RAMValue), GALTANEX.DeviceSDK.Models.EncodingType.Null, 0);
            }
            else if (ValueType == ValueType.ASCIIString || ValueType == ValueType.UnicodeString)
            {
                // Enum.Parse matches the model's encoding by member name and throws
                // ArgumentException if the SDK enum lacks that name.
                GALTANEX.DeviceSDK.Models.EncodingType encoding = (GALTANEX.DeviceSDK.Models.EncodingType)Enum.Parse(typeof(GALTANEX.DeviceSDK.Models.EncodingType), EncodingType.ToString());
                isSuccssed = A12API.WriteDeviceDetail<string>(sn, commandCode, PKeyId, RAMValue, encoding, 0);
            }
            return isSuccssed;
        }

        /// <summary>
        /// 读PKey参数值
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public override bool ReadParamData(string sn)
        {
            int commandCode = GetCommandCode(OperationType.ReadData);
            if (commandCode == 0)
            {
                return false;
            }
            if (ValueType == ValueType.Int)
            {
                var curValue = A12API.ReadDeviceDetail<int>(sn, commandCode, PKeyId, GALTANEX.DeviceSDK.Models.EncodingType.Null, 0);
                SetValue(curValue.ToString());
            }
            else if (ValueType == ValueType.ASCIIString || ValueType == ValueType.UnicodeString)
            {
                // Strings are read with EncodingType.Null and length 0 whatever encoding is
                // configured, and the result is stored as returned.
                var curValue = A12API.ReadDeviceDetail<string>(sn, commandCode, PKeyId, GALTANEX.DeviceSDK.Models.EncodingType.Null, 0);
                SetValue(curValue);
            }
            // Value types that are neither Int nor string leave the value untouched but still
            // report true.
            return true;
        }
    }
}
