using System;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 序列化类
    /// </summary>
    [Serializable]
    public class DeviceSerialization
    {
        /// <summary>
        /// 设备全局ID
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// 设备唯一ID
        /// </summary>
        public string IdCode { get; set; }

        /// <summary>
        /// 设备型号ID
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// 设备序列号
        /// </summary>
        public string SN { get; set; }

        /// <summary>
        /// 设备型号
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// 设备型号
        /// </summary>
        public string ModelNumber { get; set; }

        /// <summary>
        /// 虚拟设备型号
        /// </summary>
        public string VirtualModelNumber { get; set; }

        /// <summary>
        /// 设备配置版本
        /// </summary>
        public string ConfigurationVersion { get; set; }

        /// <summary>
        /// 设备主机软件版本
        /// </summary>
        public string HostVersion { get; set; }

        /// <summary>
        /// 设备CSR固件版本
        /// </summary>
        public string CSRVersion { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceAlias { get; set; }

        /// <summary>
        /// 设备连接顺序
        /// </summary>
        public int SeqNum { get; set; }

        /// <summary>
        /// 设备所在HUB的索引号
        /// </summary>
        public int HubIndex { get; set; }

        /// <summary>
        /// 设备的端口索引
        /// </summary>
        public int PortIndex { get; set; }

        /// <summary>
        /// 设备的逻辑盘
        /// </summary>
        public string DiskDrive { get; set; }

        /// <summary>
        /// 设备盘符
        /// </summary>
        public string DiskVolume { get; set; }

        /// <summary>
        /// 设备卷标
        /// </summary>
        public string VolumeLabel { get; set; }

        /// <summary>
        /// 设备原始的卷标（A/B）
        /// </summary>
        public string OldVolumeLabel { get; set; }
        /// <summary>
        /// 执法仪警共体用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 执法仪警共体用户Id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 执法仪警共体单位名称
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// 执法仪警共体单位Id
        /// </summary>
        public string UnitId { get; set; }
    }
}
