namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// Idle is 0, so the default state means no switch is running. Finish marks a switch that
    /// completed successfully.
    /// </summary>
    public enum ModeChangeStatus
    {
        /// <summary>
        /// 空闲
        /// </summary>
        Idle=0,

        /// <summary>
        /// 设置模式转磁盘模式
        /// </summary>
        SettingMode2DiskMode,

        /// <summary>
        /// 磁盘模式转设置模式
        /// </summary>
        DiskMode2SettingMode,

        /// <summary>
        /// 表示切换成功
        /// </summary>
        Finish
    }
}
