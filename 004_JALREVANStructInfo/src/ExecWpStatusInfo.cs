/*
 * Carries a status report for one task, together with three account and password pairs labelled R,
 * W and U. These sit alongside the usual device, port, operation, state, progress and error
 * strings. Every property passes straight through to a private field with no checks, and any of
 * them may be null. Because it is a struct, it is copied on assignment, so each copy holds its own
 * account and password strings.
 */
namespace JALREVAN.StructInfo
{
    public struct ExecWpStatusInfo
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

        /// <summary>
        /// Progress is text, so no numeric range is enforced.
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
        /// RAcount and RPwd are set separately; nothing here requires both to be present or both to
        /// be absent.
        /// </summary>
        private string rAcount;
        /// <summary>
        /// R账号
        /// </summary>
        public string RAcount
        {
            get { return rAcount; }
            set { rAcount = value; }
        }

        private string rPwd;
        /// <summary>
        /// R密码
        /// </summary>
        public string RPwd
        {
            get { return rPwd; }
            set { rPwd = value; }
        }

        /// <summary>
        /// The W pair follows the same rule as the R pair: two independent strings with no
        /// validation.
        /// </summary>
        private string wAcount;
        /// <summary>
        /// W账号
        /// </summary>
        public string WAcount
        {
            get { return wAcount; }
            set { wAcount = value; }
        }

        private string wPwd;

        /// <summary>
        /// W密码
        /// </summary>
        public string WPwd
        {
            get { return wPwd; }
            set { wPwd = value; }
        }

        /// <summary>
        /// ErrMsg is independent of State; nothing clears it when the state changes.
        /// </summary>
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
        /// The U pair comes after ErrMsg in declaration order but is otherwise stored the same way
        /// as the R and W pairs.
        /// </summary>
        private string uAcount;
        /// <summary>
        /// 取证账号
        /// </summary>
        public string UAcount
        {
            get { return uAcount; }
            set { uAcount = value; }
        }

        private string uPwd;
        /// <summary>
        /// 取证密码
        /// </summary>
        public string UPwd
        {
            get { return uPwd; }
            set { uPwd = value; }
        }
    }
}
