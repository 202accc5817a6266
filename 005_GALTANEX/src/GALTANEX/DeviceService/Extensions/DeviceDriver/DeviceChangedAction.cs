namespace GALTANEX.DeviceService.Extensions.DeviceDriver
{
    /// <summary>
    /// Add is 0 and Remove is 1. These values are fixed explicitly.
    /// </summary>
    public enum DeviceChangedAction
    {
        /// <summary>
        /// 新插入设备
        /// </summary>
        Add = 0,

        /// <summary>
        /// 设备移除
        /// </summary>
        Remove = 1,
    }
}
