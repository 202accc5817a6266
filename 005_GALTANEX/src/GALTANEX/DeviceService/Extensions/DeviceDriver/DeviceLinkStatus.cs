namespace GALTANEX.DeviceService.Extensions.DeviceDriver
{
    /// <summary>
    /// Neither member has an explicit value, so Linked is 0 and UnLinked is 1.
    /// </summary>
    public enum DeviceLinkStatus
    {
        /// <summary>
        /// 设备已连接
        /// </summary>
        Linked,

        /// <summary>
        /// 设备已断开
        /// </summary>
        UnLinked
    }
}
