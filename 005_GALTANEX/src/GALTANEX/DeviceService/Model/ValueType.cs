using System;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 数值类型
    /// </summary>
    public enum ValueType
    {
        /// <summary>
        /// 数值型
        /// </summary>
        Int = 0,

        /// <summary>
        /// UniStr编码的字符串
        /// </summary>
        UnicodeString = 1,

        /// <summary>
        /// ASCII编码的字符串
        /// </summary>
        ASCIIString = 2
    }
}
