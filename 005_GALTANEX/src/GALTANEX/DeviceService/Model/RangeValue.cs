using System;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 范围值
    /// </summary>
    [Serializable]
    public class RangeValue
    {
        /// <summary>
        /// UI值
        /// </summary>
        public string UIValue { get; set; }

        /// <summary>
        /// RAM值，单位：mm
        /// </summary>
        public string RAMValue { get; set; }

        /// <summary>
        /// UI值-CN
        /// </summary>
        public string UIValueCN { get; set; }

        /// <summary>
        /// UI值-EN
        /// </summary>
        public string UIValueEN { get; set; }

        /// <summary>
        /// RAM值-CN，单位：mm
        /// </summary>
        public string RAMValueCN { get; set; }

        /// <summary>
        /// RAM值-EN，单位：mm
        /// </summary>
        public string RAMValueEN { get; set; }
    }
}
