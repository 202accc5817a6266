namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 设备模式
    /// </summary>
    public enum DeviceModeEnum
    {
        /// <summary>
        /// 未知
        /// </summary>
        UnKnown,

        /// <summary>
        /// 调试模式
        /// </summary>
        DebugMode,

        /// <summary>
        /// 磁盘模式
        /// </summary>
        DiskMode,

        /// <summary>
        /// 设置模式
        /// </summary>
        SettingMode,

        /// <summary>
        /// 调试模式转磁盘模式
        /// </summary>
        DebugToDiskMode,

        /// <summary>
        /// 设置模式转磁盘模式
        /// </summary>
        SettingToDiskMode,

        /// <summary>
        /// 磁盘模式转设置模式
        /// </summary>
        DiskToSettingMode,

        /// <summary>
        /// 磁盘模式转调试模式
        /// </summary>
        DiskToDebugMode
    }
}
