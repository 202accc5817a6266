/*
 * A concrete parameter whose value moves to and from a device through A12API. A read takes a hex
 * command code from CommandCodeRegistry by ParamId and calls the SDK with the type that ValueType
 * selects. It then stores the raw result with SetValue, which also sets UIValue to the matching
 * RangeValues label when one exists. A write sends RAMValue back the same way. Both Translate
 * overloads move ParamName and every range entry to one language, then refresh UIValue from the
 * current RAMValue. Differences compares display values and returns a deep copy of this item when
 * they differ.
 */
using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceSDK.SDKs;
using CommandCodeCache;
using DeviceTemplates;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using CommandCode = GALTANEX.DeviceService.Configs.CommandCode;
using SdkEncodingType = GALTANEX.DeviceSDK.Models.EncodingType;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 参数项
    /// </summary>
    [Serializable]
    public class ParamItem : ParamBase
    {
        /// <summary>
        /// 数据长度
        /// </summary>
        public int DataLength { get; set; }
        /// <summary>
        /// 正则表达式
        /// </summary>
        public string RegexPattern { get; set; }
        /// <summary>
        /// 值类型
        /// </summary>
        public ValueType ValueType { get; set; }
        /// <summary>
        /// 编码类型
        /// </summary>
        public EncodingType EncodingType { get; set; }
        /// <summary>
        /// 在界面上显示的文本
        /// </summary>
        public string UIValue { get; set; }
        /// <summary>
        /// 终端返回值
        /// </summary>
        public string RAMValue { get; set; }
        /// <summary>
        /// 范围值
        /// </summary>
        public List<RangeValue> RangeValues { get; set; }

        public ParamItem()
        {
            // Starts empty so that SetUIValue and Translate normally see a list, but the public
            // setter can still assign null, which both of them check for.
            RangeValues = new List<RangeValue>();
        }


        #region SDK直接调用

        public override bool WriteParamData(string sn)
        {
            // A code of 0 means no usable command code is registered, so the write fails without
            // calling the SDK.
            int opcode = GetCommandCode(OperationType.WriteData);
            if (opcode == 0) { return false; }
            return WriteParamData(sn, opcode);
        }

        public override bool WriteParamData(string sn, int opcode)
        {
            int cmdCode = opcode; bool result = false;
            // int.Parse throws if RAMValue is null or not a decimal integer. A ValueType other
            // than Int or the two string types makes no SDK call and returns false.
            if (ValueType == ValueType.Int)
            {
                result = A12API.WriteDeviceDetail<int>(sn, cmdCode, int.Parse(RAMValue), SdkEncodingType.ASCII, 0);
            }
            else if (ValueType == ValueType.ASCIIString || ValueType == ValueType.UnicodeString)
            {
                // The Unicode buffer is twice DataLength: a DataLength of 20 gives 40 for
                // UnicodeString but 20 for ASCIIString.
                int bufferSize = ValueType == ValueType.UnicodeString ? (DataLength * 2) : DataLength;
                // Maps this model's EncodingType to the SDK enum by member name, so Enum.Parse
                // throws ArgumentException if the SDK enum has no member with the same name.
                var encodingType = (SdkEncodingType)Enum.Parse(typeof(SdkEncodingType), EncodingType.ToString());
                result = A12API.WriteDeviceDetail<string>(sn, cmdCode, RAMValue, encodingType, bufferSize);
            }
            return result;
        }

        public override bool ReadParamData(string sn)
        {
            int opcode = GetCommandCode(OperationType.ReadData);
            if (opcode == 0) { return false; }
            return ReadParamData(sn, opcode);
        }

        public override bool ReadParamData(string sn, int opcode)
        {
            int cmdCode = opcode;
            // Unlike the write, this always returns true. A ValueType with no SDK branch leaves
            // RAMValue and UIValue unchanged.
            if (ValueType == ValueType.Int)
            {
                int value = A12API.ReadDeviceDetail<int>(sn, cmdCode, SdkEncodingType.ASCII, 0);
                SetValue(value.ToString());
            }
            else if (ValueType == ValueType.UnicodeString || ValueType == ValueType.ASCIIString)
            {
                int bufferSize = ValueType == ValueType.UnicodeString ? (DataLength * 2) : DataLength;
                var encodingType = (SdkEncodingType)Enum.Parse(typeof(SdkEncodingType), EncodingType.ToString());
                var value = A12API.ReadDeviceDetail<string>(sn, cmdCode, encodingType, bufferSize);
                SetValue(value);
            }
            return true;
        }


        /// <summary>
        /// 通过参数ID获取命令码
        /// </summary>
        /// <param name="codeType">操作类型(读/写)</param>
        /// <returns></returns>
        public int GetCommandCode(OperationType codeType)
        {
            // Returns 0 when the registry has no entry or the entry's code is empty. Callers treat
            // 0 as meaning there is no command.
            var opCode = CommandCodeRegistry.GetInstance().FindCommandCode(ParamId, codeType);
            if (opCode == null || string.IsNullOrEmpty(opCode.Code)) { return 0; }
            // A code may hold separate ASCII and Unicode variants, as in "A:1F,U:2F": ASCIIString
            // picks 1F (31) and UnicodeString picks 2F (47). Any other ValueType, or a code that
            // doesn't match the pattern, parses the whole string as hex, and a non-hex string
            // throws FormatException.
            string pattern = @"^A:([0-9 A-F]+),U:([0-9 A-F]+)$";
            Regex reg = new Regex(pattern);
            Match match = reg.Match(opCode.Code);
            string cmd = opCode.Code;
            if (ValueType == ValueType.ASCIIString)
            { if (match.Success) { cmd = match.Groups[1].Value;  } }
            else if (ValueType == ValueType.UnicodeString)
            { if (match.Success) { cmd = match.Groups[2].Value;  } }
            return int.Parse(cmd, NumberStyles.HexNumber);
        }

        #endregion

        /// <summary>
        /// 设置参数值
        /// </summary>
        /// <param name="ramValue">RAM中保存的值</param>
        public void SetValue(string ramValue)
        {
            // RAMValue must be set first, because SetUIValue looks it up in RangeValues.
            this.RAMValue = ramValue;
            SetUIValue();
        }

        #region 本地化
        public override void Translate(int languageFlag)
        {
            // A flag of 1 selects Chinese; any other value selects English.
            this.ParamName = (languageFlag == 1) ? this.ParamNameCN : this.ParamNameEN;
            if (RangeValues == null || RangeValues.Count == 0) { return; }
            RangeValues.ForEach(r =>
            {
                r.UIValue = languageFlag == 1 ? r.UIValueCN : r.UIValueEN;
                // Each range's RAMValue is also swapped to the chosen language, so the lookup
                // below matches only if this parameter's RAMValue is already in that language's
                // form.
                r.RAMValue = languageFlag == 1 ? r.RAMValueCN : r.RAMValueEN;
            });
            var range = GetRangeValue(RAMValue);
            if (range == null) { return; }
            this.UIValue = range.UIValue;
        }

        public override void Translate(string language)
        {
            // Falls back to ParamNameEN when TemplateManager returns a blank name.
            this.ParamName = TemplateManager.GetInstance().GetParamName(ParamId, language);
            if (string.IsNullOrWhiteSpace(this.ParamName)) { this.ParamName = this.ParamNameEN; }
            if (RangeValues == null || RangeValues.Count == 0) { return; }
            var translatedValue = string.Empty;
            RangeValues.ForEach(r =>
            {
                translatedValue = TemplateManager.GetInstance().GetParamItemValue(ParamId, r.RAMValue, language);
                // The translation is looked up with the range's current RAMValue before that value
                // is reset to RAMValueEN. A blank translation falls back to UIValueEN.
                r.UIValue = string.IsNullOrWhiteSpace(translatedValue) ? r.UIValueEN : translatedValue; r.RAMValue = r.RAMValueEN;
            });
            var range = GetRangeValue(RAMValue);
            // If no range matches, the existing UIValue is kept rather than cleared.
            if (range == null) { return; }
            this.UIValue = range.UIValue;
        }
        #endregion

        #region private methods

        private void SetUIValue()
        {
            //1.没有范围值直接赋值
            if (RangeValues == null || RangeValues.Count == 0) { UIValue = RAMValue; return; }
            //2.有范围值根据RAM值查找对应的UIValue；如没找到则直接赋值
            var range = GetRangeValue(RAMValue);
            // A RAM value with no matching range is shown as it is.
            if (range == null) { UIValue = RAMValue; return; }
            UIValue = range.UIValue;
        }

        private RangeValue GetRangeValue(string ramValueToFind)
        {
            // The first match wins when entries repeat. A range whose RAMValue is null makes this
            // throw NullReferenceException, while a null ramValueToFind simply matches nothing.
            var range = RangeValues.FirstOrDefault(range1 => range1.RAMValue.Equals(ramValueToFind));
            return range;
        }

        #endregion


        #region 扩展

        public override ParamBase Differences(ParamBase leftParam)
        {
            // The cast throws InvalidCastException for a ParamBase that isn't a ParamItem, and a
            // null argument returns null. Null and empty UIValue count as equal. The returned copy
            // is of this item, not of leftParam.
            var newLeftParam = (ParamItem)leftParam;
            if (newLeftParam == null) { return null; }
            if ((newLeftParam.UIValue ?? "") != (UIValue ?? ""))
            {
                return (ParamItem)Clone();
            }
            return null;
        }
        #endregion
    }
}
