namespace GALTANEX.DeviceService
{
    /// <summary>
    /// Members from StopGather onward take implicit values: StopGather is 5, and each later member
    /// counts up by one until SetMSDC at 10. The value 11 is skipped because SyncDateTime is pinned
    /// to 12. Inserting a member before SyncDateTime shifts the numbers of the members after it.
    /// </summary>
    public enum CommandEnum
    {
        /// <summary>
        /// 心跳包命令
        /// </summary>
        HeartBeat = 1,

        /// <summary>
        /// 弹出MSDC
        /// </summary>
        EjectMSDC = 2,

        /// <summary>
        /// 获取设备电量
        /// </summary>
        GetDeviceBattery = 3,

        /// <summary>
        /// 开始补采射频参数
        /// </summary>
        StartGather = 4,

        /// <summary>
        /// 停止补采射频参数
        /// </summary>
        StopGather,

        /// <summary>
        ///  通知补采异常
        /// </summary>
        GatherException,

        /// <summary>
        /// 重启设备
        /// </summary>
        RebootDevice,

        /// <summary>
        /// 打标文件
        /// </summary>
        MissMarkFile,

        /// <summary>
        /// 任务进度
        /// </summary>
        TaskProgress,

        /// <summary>
        /// 设置MSDC
        /// </summary>
        SetMSDC,

        /// <summary>
        /// 同步日期时间
        /// </summary>
        SyncDateTime = 12,

        /// <summary>
        /// 超级密码登录
        /// </summary>
        AdminLogin,


        /// <summary>
        /// 切换到设置模式
        /// </summary>
        SwitchToSettingMode,

        /// <summary>
        /// GetDeviceInfo follows SwitchToSettingMode, so it takes the value 15.
        /// </summary>
        GetDeviceInfo
    }
}
