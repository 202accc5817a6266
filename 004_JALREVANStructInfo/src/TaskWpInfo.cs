/*
 * Describes one task request: a package path, device and task identifiers, port type and name, and
 * two account and password pairs labelled R and W. Every value is a plain string behind a
 * pass-through property, with no checks, and each one starts null. Because it is a struct, it is
 * copied on assignment, so changes made to a copy do not reach the original.
 */
namespace JALREVAN.StructInfo
{
    public struct TaskWpInfo
    {
        /// <summary>
        /// Stored as given; no existence or format check is made here.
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

        /// <summary>
        /// TaskID is text, and this type does not enforce that it is unique.
        /// </summary>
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
        /// The R pair and the W pair are four independent strings; nothing here requires either
        /// pair to be complete.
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
    }
}
