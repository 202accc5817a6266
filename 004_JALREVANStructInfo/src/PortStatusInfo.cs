/*
 * Pairs a port, given by its type and name, with its state, all three as plain strings read and
 * written through private fields without checks. Because it is a struct, it is copied on
 * assignment.
 */
namespace JALREVAN.StructInfo
{
    public struct PortStatusInfo
    {
        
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

    }
}
