namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// Normal is 0. Each later member pairs a success with a failure for checking, reading,
    /// writing, upgrading and formatting, in that order. The numbering follows declaration order,
    /// so adding a member in the middle renumbers everything after it.
    /// </summary>
    public enum OperationStatus
    {
        /// <summary>
        /// 正常状态
        /// </summary>
        Normal,

        /// <summary>
        /// 检查成功
        /// </summary>
        CheckSucess,

        /// <summary>
        /// 检查失败
        /// </summary>
        CheckFailed,

        /// <summary>
        /// 读取成功
        /// </summary>
        ReadSuccess,

        /// <summary>
        /// 读取失败
        /// </summary>
        ReadFailed,

        /// <summary>
        /// 写入成功
        /// </summary>
        WriteSuccess,

        /// <summary>
        /// 写入失败
        /// </summary>
        WriteFailed,

        /// <summary>
        /// 升级成功
        /// </summary>
        UpgradeSuccess,

        /// <summary>
        /// 升级失败
        /// </summary>
        UpgradeFailed,

        /// <summary>
        /// 格式化成功
        /// </summary>
        FormattingSuccess,

        /// <summary>
        /// 格式化失败
        /// </summary>
        FormattingFailed
    }
}
