/*
 * Carries a status report for one task: device, identifiers, port, state, operation flag,
 * progress, a file path and error text, all as strings. Unlike the status structs, it is a class.
 * Copies of a variable therefore share one instance, a change made through any reference is seen
 * by all of them, and the variable itself may be null. Each property reads and writes its field
 * directly, with no checks.
 */
namespace JALREVAN.StructInfo
{
    public class ExecReadStatusInfo
    {
        private string model;
        /// <summary>
        /// 设备
        /// </summary>
        public string Model
        {
            get { return model; }
            set { model = value; }
        }

        private string tei;
        /// <summary>
        /// 设备标识
        /// </summary>
        public string TEI
        {
            get { return tei; }
            set { tei = value; }
        }

        private string taskID;
        /// <summary>
        /// 任务标识
        /// </summary>
        public string TaskID
        {
            get { return taskID; }
            set { taskID = value; }
        }

        private string portType;
        /// <summary>
        /// 端口类型
        /// </summary>
        public string PortType
        {
            get { return portType; }
            set { portType = value; }
        }

        private string portName;
        /// <summary>
        /// 端口名
        /// </summary>
        public string PortName
        {
            get { return portName; }
            set { portName = value; }
        }

        private string state;
        /// <summary>
        /// 状态
        /// </summary>
        public string State
        {
            get { return state; }
            set { state = value; }
        }

        private string optFlag;
        /// <summary>
        /// 操作类型
        /// </summary>
        public string OptFlag
        {
            get { return optFlag; }
            set { optFlag = value; }
        }

        /// <summary>
        /// Progress is text, so no range is enforced.
        /// </summary>
        private string progress;
        /// <summary>
        /// 进度
        /// </summary>
        public string Progress
        {
            get { return progress; }
            set { progress = value; }
        }

        /// <summary>
        /// Path is stored as given; no existence or format check happens here.
        /// </summary>
        private string path;
        /// <summary>
        /// 文件路径
        /// </summary>
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        private string errMsg;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg
        {
            get { return errMsg; }
            set { errMsg = value; }
        }

        /// <summary>
        /// Leaves every field null; callers fill them in through the setters.
        /// </summary>
        public ExecReadStatusInfo()
        {
        }

    }
}
