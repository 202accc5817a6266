namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 操作类型
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// 读数据
        /// </summary>
        ReadData = 0,

        /// <summary>
        /// 写数据
        /// </summary>
        WriteData = 1,

        /// <summary>
        /// 执行
        /// </summary>
        Execute,
    }
}
