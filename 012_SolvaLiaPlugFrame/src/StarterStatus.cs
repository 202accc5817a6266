namespace SolvaLia.PlugFrame
{
    /// <summary>
    /// Values are explicit so stored or compared codes stay stable if members move.
    /// </summary>
    public enum StarterStatus
    {
        /// <summary>
        /// 正在加载中
        /// </summary>
        Initing = 0,

        /// <summary>
        /// 正在启动中
        /// </summary>
        Loading = 1,

        /// <summary>
        /// 启动成功
        /// </summary>
        Running = 2,

        /// <summary>
        /// 停止成功
        /// </summary>
        Stopped = 3,


        /// <summary>
        /// 操作失败
        /// </summary>
        Fail = 4
    }
}
