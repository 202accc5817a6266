namespace GALTANEX.DeviceService
{
    /// <summary>
    /// 任务类型
    /// </summary>
    public enum TaskTypeEnum
    {
        /// <summary>
        /// 写频
        /// </summary>
        WriteFrequency = 1,

        /// <summary>
        /// 采集写频
        /// </summary>
        Collection,

        /// <summary>
        /// 升级写频
        /// </summary>
        Upgrade
    }
}
