/*
 * Carries a status report for one task on one device and port as nine strings: model, device
 * identifier, task identifier, port type, port name, operation flag, state, progress and error
 * text. Each property reads and writes its own private field with no checks, so any string or null
 * is accepted. Because it is a struct, it is copied on assignment and when passed by value, so a
 * change made to a copy does not reach the original.
 */
namespace JALREVAN.StructInfo
{
    public struct ExecFwStatusInfo
    {
        /// <summary>
        /// Like every field here, this is null in default(ExecFwStatusInfo), because no constructor
        /// sets it.
        /// </summary>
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

        private string optFlag;

        /// <summary>
        /// 操作类型
        /// </summary>
        public string OptFlag
        {
            get { return optFlag; }
            set { optFlag = value; }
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

        /// <summary>
        /// Progress is text, so no numeric range or format is enforced here.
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

        private string errMsg;

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg
        {
            get { return errMsg; }
            set { errMsg = value; }
        }
    }
}
