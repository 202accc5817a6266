namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// Numbering starts at 1, so a default value of 0 is not one of the members.
    /// </summary>
    public enum ResultStatus
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 1,

        /// <summary>
        /// 失败
        /// </summary>
        Failure,

        /// <summary>
        /// 错误
        /// </summary>
        Error
    }
}
