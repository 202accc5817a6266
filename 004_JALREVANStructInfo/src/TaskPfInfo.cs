namespace JALREVAN.StructInfo
{
    /// <summary>
    /// Parameter task request used for both reading and writing; OptFlag chooses between "W" and
    /// "R", and any other value is not rejected here.
    /// </summary>
    public class TaskPfInfo
    {
        /// <summary>
        /// 升级包路径
        /// </summary>
        public string Path
        {
            get; set;
        }

        /// <summary>
        /// 设备
        /// </summary>
        public string Model
        {
            get; set;
        }

        /// <summary>
        /// 操作类型W=写频，R=读频
        /// </summary>
        public string OptFlag
        {
            get; set;
        }

        /// <summary>
        /// 设备标识
        /// </summary>
        public string TEI
        {
            get; set;
        }

        /// <summary>
        /// 任务标识
        /// </summary>
        public string TaskID
        {
            get; set;
        }

        /// <summary>
        /// 端口类型
        /// </summary>
        public string PortType
        {
            get; set;
        }

        /// <summary>
        /// 端口名
        /// </summary>
        public string PortName
        {
            get; set;
        }

        /// <summary>
        /// 账号
        /// </summary>
        public string Acount
        {
            // Single account and password pair, unlike the separate R and W pairs in TaskWpInfo.
            get; set;
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Pwd
        {
            get; set;
        }

        /// <summary>
        /// 任务数据
        /// </summary>
        public string TaskData
        {
            get; set;
        }

        /// <summary>
        /// Empty constructor; all properties start null.
        /// </summary>
        public TaskPfInfo()
        {
        }
    }
}
