/*
 * Carries a status report for one task. It has the same device, port, operation, state, progress
 * and error fields as the other status structs, plus a file path and a product identifier. Each
 * property passes straight through to its private field with no validation, and every field is
 * null until it is assigned. Because it is a struct, it is copied on assignment, so updates must
 * be made to the instance that is later read, not to a copy of it.
 */
namespace JALREVAN.StructInfo
{
    public struct ExecGaStatusInfo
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
        /// Path is stored as given; nothing here checks that it exists or is well formed.
        /// </summary>
        private string path;
        /// <summary>
        /// 取证文件路径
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
        /// ProductId and Model are separate strings, and nothing here keeps them consistent with
        /// each other.
        /// </summary>
        private string _productId;
        /// <summary>
        /// 设备型号
        /// </summary>
        public string ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }
    }
}
