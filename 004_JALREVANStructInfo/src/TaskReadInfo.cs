/*
 * Describes one task request with device, task and port identifiers, an operation flag, an
 * account, a password and a task data string. It is a class, so every holder of a reference sees
 * the same values. Each property simply reads or writes its private field, without checks.
 */
namespace JALREVAN.StructInfo
{
    /// <summary>
    /// 服务器管理系统向取证插件发送的读频任务结构体
    /// </summary>
    public class TaskReadInfo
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


        /// <summary>
        /// The setter accepts any string; it does not enforce the W and R values named in the
        /// summary.
        /// </summary>
        private string optFlag;
        /// <summary>
        /// 操作类型W=写频，R=读频
        /// </summary>
        public string OptFlag
        {
            get { return optFlag; }
            set { optFlag = value; }
        }

        private string acount;
        /// <summary>
        /// 账号
        /// </summary>
        public string Acount
        {
            get { return acount; }
            set { acount = value; }
        }

        private string pwd;
        /// <summary>
        /// 密码
        /// </summary>
        public string Pwd
        {
            get { return pwd; }
            set { pwd = value; }
        }

        /// <summary>
        /// TaskData is opaque text here; no format is parsed or checked.
        /// </summary>
        private string taskData;
        /// <summary>
        /// 任务数据
        /// </summary>
        public string TaskData
        {
            get { return taskData; }
            set { taskData = value; }
        }

        /// <summary>
        /// Leaves every field null; callers must set whatever the receiver needs.
        /// </summary>
        public TaskReadInfo()
        {
        }


    }
}
