/*
 * A ParamItem variant for a command that carries several values, passing SeriaNumber to the SDK to
 * pick one of them. Its read and write look up the command code themselves instead of calling the
 * opcode overloads. The opcode overloads are not overridden, so calling them reaches ParamItem's
 * versions, which omit SeriaNumber.
 */
using System;
using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceSDK.SDKs;
using SdkEncodingType = GALTANEX.DeviceSDK.Models.EncodingType;

namespace GALTANEX.DeviceService.Model
{
    [Serializable]
    public class RowParamItem : ParamItem
    {
        /// <summary>
        /// 同一个指令对应的参数的序号，通知0开始递增
        /// 在设置参数的时候需要使用执行的序号来指定操作的具体参数项
        /// </summary>
        public int SeriaNumber { get; set; }

        public override bool WriteParamData(string sn)
        {
            int cmdCode = GetCommandCode(OperationType.WriteData);
            if (cmdCode == 0) { return false; }
            bool result = false;
            if (ValueType == ValueType.Int)
            {
                // Handles int and string values as ParamItem does, with SeriaNumber inserted
                // before the value. A ValueType outside those cases returns false.
                result = A12API.WriteDeviceDetail<int>(sn, cmdCode, SeriaNumber, int.Parse(RAMValue), SdkEncodingType.ASCII, 0);
            }
            else if (ValueType == ValueType.ASCIIString || ValueType == ValueType.UnicodeString)
            {
                int bufferSize = ValueType == ValueType.UnicodeString ? (DataLength * 2) : DataLength;
                var encodingType = (SdkEncodingType)Enum.Parse(typeof(SdkEncodingType), EncodingType.ToString());
                result = A12API.WriteDeviceDetail<string>(sn, cmdCode, SeriaNumber, RAMValue, encodingType, bufferSize);
            }
            return result;
        }

        public override bool ReadParamData(string sn)
        {
            int cmdCode = GetCommandCode(OperationType.ReadData);
            // Fails only when no command code exists. The SDK's read result is stored without any
            // check, and unhandled value types still return true.
            if (cmdCode == 0) { return false; }
            if (ValueType == ValueType.Int)
            {
                int value = A12API.ReadDeviceDetail<int>(sn, cmdCode, SeriaNumber, SdkEncodingType.ASCII, 0);
                SetValue(value.ToString());
            }
            else if (ValueType == ValueType.UnicodeString || ValueType == ValueType.ASCIIString)
            {
                int bufferSize = ValueType == ValueType.UnicodeString ? (DataLength * 2) : DataLength;
                var encodingType = (SdkEncodingType)Enum.Parse(typeof(SdkEncodingType), EncodingType.ToString());
                var value = A12API.ReadDeviceDetail<string>(sn, cmdCode, SeriaNumber, encodingType, bufferSize);
                SetValue(value);
            }
            return true;
        }
    }
}
