using System.IO;
using JALREVAN.WsJalrevanG10.Commom;

namespace UsbFileHandling {
    using System.IO;
    using FileGathering.Models;
    using IoErrorMapping;
    using JALREVAN.WsJalrevanG10.Commom;
    using FileOperations;
        
        
    /// <summary>
    /// USB设备数据文件操作类
    /// </summary>
    internal class UsbFileHandler : FileGathering.IFileGatherer {
        private string rootPath;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="usbMountDir"></param>
        public UsbFileHandler(string usbMountDir) {
            SetRootPath(usbMountDir);
        }

        public string GetRootPath() {
            return rootPath;
        }

        public void SetRootPath(string usbMountDir) {
            rootPath = usbMountDir;
        }

        /// <summary>
        /// 采集后是否删除源文件
        /// </summary>
        /// <returns></returns>
        public virtual bool CanDelete() {
            return true;
        }
    
        /// <summary>
        ///  获取数据文件在本地的全路径名
        /// </summary>
        public virtual string GetTargetPath(GatherItem task) {
            // By default the local target is the device-relative path itself.
            return task.Detail.RelativePath;
        }
    
        /// <summary>
        /// 从USB设备复制文件
        /// </summary>
        /// <param name="task"></param>
        public virtual GatherFileState CopyFile(GatherItem task) {
            string realDestPath = string.Empty;
            string localFileFullName = GetTargetPath(task);
            GatherFileState sta = FileOperateEx.CopyFileFromUSBDisk(GetRootPath(), task.Detail, localFileFullName, task.Paths, ref realDestPath);

            // The full host path the copy went to; it is what the host is told for this file.
            task.RealDestPath = realDestPath;
            return sta;
        }

        #region
        /// <summary>
        /// 采集文件
        /// </summary>
        /// <param name="task"></param>
        public GatherFileState GatherFile(GatherItem task) {
            // Copy errors surface as converted device errors tagged with the copy context.
            try {
                return CopyFile(task);
            }
            catch (IOException ex) {
                throw IoErrorConverter.ConvertIoException(DeviceContext.Copy, ex);
            }
        }


        /// <summary>
        /// 删除已采集的源文件
        /// </summary>
        /// <param name="task"></param>
        public GatherFileState ValidateFile(GatherItem task) {
            try {
                // Despite its name, this step deletes the source file from the device whenever
                // CanDelete allows it.
                if (CanDelete()) {
                    return FileOperateEx.DeleteFileEx_Test(GetRootPath(), task.Detail.RelativePath);
                }
                else {
                    // Handlers that keep their source still report success, so they don't fail the
                    // run.
                    return GatherFileState.Successed;
                }
            }
            catch (IOException ex) {
                throw IoErrorConverter.ConvertIoException(DeviceContext.Delete, ex);
            }
        }
        #endregion
    }
} // end of namespace UsbFileHandling
