/*
 * Describes a device with name, model, host version, manufacturer and mode, and declares device
 * operations that subclasses can override. The base version of every operation returns false, so a
 * caller sees failure unless a subclass supplies the behaviour.
 */
namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 设备基础信息
    /// </summary>
    public class DeviceBase
    {
        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 型号名称
        /// </summary>
        public string ModelName { get; set; }
        /// <summary>
        /// 主机版本
        /// </summary>
        public string HostVersion { get; set; }
        /// <summary>
        /// 设备厂商
        /// </summary>
        public Manufacturer Manufacturer { get; set; }
        /// <summary>
        /// 设备模式
        /// </summary>
        public DeviceModeEnum DeviceMode { get; set; }
        /// <summary>
        /// Builds a new DeviceBase, not the runtime subclass, with the six properties assigned. A
        /// subclass that does not override it loses its own fields in the copy.
        /// </summary>
        public virtual DeviceBase Copy()
        {
            return new DeviceBase()
            {
                DeviceName = this.DeviceName,
                Name = this.Name,
                ModelName = this.ModelName,
                HostVersion = this.HostVersion,
                DeviceMode = this.DeviceMode,
                Manufacturer = this.Manufacturer
            };
        }

        /// <summary>
        /// Returns false so that a device without its own version reports failure; the five
        /// operations below do the same.
        /// </summary>
        public virtual bool SendHeartBeat()
        {
            return false;
        }

        public virtual bool SetMSDC()
        {
            return false;
        }

        public virtual bool SyncDateTime()
        {
            return false;
        }

        public virtual bool SwitchToSettingMode()
        {
            return false;
        }

        public virtual bool AdminLogin(string password)
        {
            return false;
        }

        public virtual bool GetDeviceInfo()
        {
            return false;
        }
    }
}
