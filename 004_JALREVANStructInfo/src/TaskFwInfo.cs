/*
 * Describes one task request: a package path, the device model and identifier, a task identifier,
 * port type and name, and a U account and password. All eight values are plain strings behind
 * pass-through properties, with no validation, and all of them start null. Because it is a struct,
 * it is copied on assignment and when passed by value.
 */
namespace JALREVAN.StructInfo
{
    public struct TaskFwInfo
    {
        /// <summary>
        /// Stored as given; nothing here checks that the path exists.
        /// </summary>
        private string path;
        /// <summary>
        /// 升级包路径
        /// </summary>
        public string Path
        {
            get { return path; }
            set { path = value; }
        }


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

        /// <summary>
        /// UAcount and UPwd are set independently; nothing requires both of them to be present.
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
