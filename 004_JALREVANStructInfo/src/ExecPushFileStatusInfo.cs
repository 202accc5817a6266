namespace JALREVAN.StructInfo
{
    /// <summary>
    /// Status report for a file push. Unlike the Exec structs nearby it is a reference type, so
    /// shared instances see each other's changes.
    /// </summary>
    public class ExecPushFileStatusInfo
    {
        /// <summary>
        /// 设备
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// 设备标识
        /// </summary>
        public string TEI { get; set; }

        /// <summary>
        /// 任务标识
        /// </summary>
        public string TaskID { get; set; }


        /// <summary>
        /// 端口类型
        /// </summary>
        public string PortType { get; set; }

        /// <summary>
        /// 端口名
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        public string OptFlag { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// 进度
        /// </summary>
        public string Progress { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// 扩展参数
        /// </summary>
        public string ExParams { get; set; }

        /// <summary>
        /// Empty constructor; every property starts as null.
        /// </summary>
        public ExecPushFileStatusInfo()
        {
        }


    }
}
