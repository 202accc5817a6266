/*
 * Names a device and port to look up: model, device identifier, port type and port name, each a
 * plain string stored without checks.
 */
namespace JALREVAN.StructInfo
{
 public struct   QueryPortInfo
    {      
        /// <summary>
        /// Fields start null in a default instance, because the struct declares no constructor.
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
    }
}
