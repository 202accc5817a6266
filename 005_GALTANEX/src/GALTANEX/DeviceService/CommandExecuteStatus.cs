namespace GALTANEX.DeviceService
{
    /// <summary>
    /// Failed is 0 and Success is 1, so the numeric value matches a false or true outcome.
    /// </summary>
    public enum CommandExecuteStatus
    {
        /// <summary>
        /// 执行失败
        /// </summary>
        Failed = 0,

        /// <summary>
        /// 执行成功
        /// </summary>
        Success = 1
    }
}
