namespace JALREVAN.StructInfo
{
    /// <summary>
    /// 设备附加参数
    /// </summary>
    public struct DeviceInfo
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
        /// 软件版本信息
        /// </summary>
        public string SWVersion { get; set; }

        /// <summary>
        /// 策略数据库版本信息
        /// </summary>
        public string RCDBVersion { get; set; }

        /// <summary>
        /// 设备别名
        /// </summary>
        public string DeviceAlias { get; set; }

        /// <summary>
        /// 蓝牙版本
        /// </summary>
        public string BlueVersion { get; set; }

        /// <summary>
        /// 电池电量
        /// </summary>
        public string BatteryEnergy { get; set; }
        /// <summary>
        /// 磁盘可用空间
        /// </summary>
        public string DiskFreeSpace { get; set; }

        /// <summary>
        /// 磁盘总空间,单位:B
        /// </summary>
        public string DiskTotalSpace { get; set; } 
    }

    /// <summary>
    /// 设备连接状态码
    /// </summary>
    public class DeviceLinkedStateCodes
    {
        /// <summary>
        /// 设备未连接
        /// </summary>
        public static readonly int UnLinked = 0;

        /// <summary>
        /// 设备连接
        /// </summary>
        public static readonly int Linked = 1;
    }
}
