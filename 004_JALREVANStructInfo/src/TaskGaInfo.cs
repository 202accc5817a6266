namespace JALREVAN.StructInfo
{
    /// <summary>
    /// Evidence-gathering request. Being a struct, an unset request has every field null,
    /// OnlineGuid included.
    /// </summary>
    public struct TaskGaInfo
    {
        /// <summary>
        /// 取证文件路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 设备
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// 设备标识
        /// </summary>
        public string TEI { get; set; }

        /// <summary>
        /// 任务标识
        /// </summary>
        public string TaskID { get; set; }

        /// <summary>
        /// 端口类型
        /// </summary>
        public string PortType { get; set; }

        /// <summary>
        /// 端口名
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// 取证类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 取证账号
        /// </summary>
        public string UAcount { get; set; }

        /// <summary>
        /// 取证密码
        /// </summary>
        public string UPwd { get; set; }

        /// <summary>
        /// 设备型号
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// 设置与服务器连接的GUID；用于区分取证是用USB的Out-pipe还是与服务器管理系统的长连接的out-pipe
        /// </summary>
        public string OnlineGuid { get; set; }

    }
}
