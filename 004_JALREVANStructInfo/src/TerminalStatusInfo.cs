namespace JALREVAN.StructInfo
{
    /// <summary>
    /// Terminal presence report. ExParams is a string, so the ExParams class has to be serialized
    /// into it. An empty OnlineGuid cannot be told apart from one that was never set.
    /// </summary>
    public struct TerminalStatusInfo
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
        /// 端口类型
        /// </summary>
        public string PortType { get; set; }

        /// <summary>
        /// 端口名
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// 设置与服务器连接的GUID；用于区分取证是用USB的Out-pipe还是与服务器管理系统的长连接的out-pipe
        /// </summary>
        public string OnlineGuid { get; set; }

        /// <summary>
        /// 附加参数
        /// </summary>
        public string ExParams { get; set; }

     
    }
}
