namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// This enum has only two members, and SettingMode is 0. It is separate from DeviceModeEnum,
    /// whose numbering differs.
    /// </summary>
    public enum DeviceMode
    {
        /// <summary>
        /// 设置模式
        /// </summary>
        SettingMode,

        /// <summary>
        /// 磁盘模式
        /// </summary>
        DiskMode
    }
}
