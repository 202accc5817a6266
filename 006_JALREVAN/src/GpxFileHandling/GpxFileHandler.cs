/*
 * Handles GPX files. The source is always deleted after gathering, and items that are not enabled
 * are copied flat into a GPX folder.
 */
using System.IO;

namespace GpxFileHandling {
    using FileGathering.Models;
    using UsbFileHandling;

    /// <summary>
    /// GPX数据文件操作类
    /// </summary>
    internal class GpxFileHandler : UsbFileHandler {
        public GpxFileHandler(string usbMountDir)
            : base(usbMountDir) {
        }

        public override bool CanDelete() {
            return true;
        }

        public override string GetTargetPath(GatherItem task) {
            if (task.IsEnabled) {
                return base.GetTargetPath(task);
            }
            else {
                // Only the file name is kept for disabled items, so DCIM\Photo\IMG1.gpx is copied
                // to GPX\IMG1.gpx.
                string fileName = Path.GetFileName(task.Detail.RelativePath);
                string localFilePath = Path.Combine("GPX", fileName);
                return localFilePath;
            }
        }
        
    }

} // end of namespace GpxFileHandling
