namespace JALREVAN.StructInfo
{
    /// <summary>
    /// 扩展参数
    /// </summary>
    public class ExParams
    {

        /// <summary>
        /// 所有者
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// 警号
        /// </summary>
        public string PSN { get; set; }

        /// <summary>
        /// 主管单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 单位编号
        /// </summary>
        public string UnitNo { get; set; }

        /// <summary>
        /// 设备能力信息
        /// </summary>
        public string Capability { get; set; }

        /// <summary>
        /// 判断设备当前是否可用
        /// </summary>
        public string Usable { get; set; }

        /// <summary>
        /// 设备型号名称
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// 设备型号ID
        /// </summary>
        public string ModelNumber { get; set; }

        /// <summary>
        /// 设备唯一标识
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// 策略数据库版本
        /// </summary>
        public string RcdbVersion { get; set; }

        /// <summary>
        /// 终端固件版本
        /// </summary>
        public string FwVersion { get; set; }

        /// <summary>
        /// 取证插件版本
        /// </summary>
        public string CSRVersion { get; set; }

        /// <summary>
        /// 屏幕分辨率(宽)
        /// </summary>
        public int ResolutionWidth { get; set; }

        /// <summary>
        /// 屏幕分辨率
        /// </summary>
        public int ResolutionHeight { get; set; }

        /// <summary>
        /// 电池电量
        /// </summary>
        public int Battery { get; set; }

        /// <summary>
        /// 对讲机19位唯一标识码
        /// </summary>
        public string IdCode { get; set; }

        /// <summary>
        /// 是否是厂商SDK
        /// </summary>
        public bool IsCalviriaSDK { get; set; }

        /// <summary>
        /// 终端模式
        /// </summary>
        public string DeviceMode { get; set; }
    }
}
