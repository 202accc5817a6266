namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// None is 0, so a default or unset value means no check was made.
    /// </summary>
    public enum CheckStatus
    {
        /// <summary>
        /// 不检查
        /// </summary>
        None,

        /// <summary>
        /// 检查成功
        /// </summary>
        CheckedSuccess,

        /// <summary>
        /// 检查失败
        /// </summary>
        CheckedFailed
    }
}
