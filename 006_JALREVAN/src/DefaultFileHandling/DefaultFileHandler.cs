namespace DefaultFileHandling {
    using UsbFileHandling;
        
        
    /// <summary>
    /// 默认数据文件操作类
    /// </summary>
    internal class DefaultFileHandler : UsbFileHandler {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="usbMountDir"></param>
        public DefaultFileHandler(string usbMountDir)
            : base(usbMountDir) {
        }
    }

} // end of namespace DefaultFileHandling
