/*
 * Reads drive state through System.IO.DriveInfo: free and total space in megabytes, the root of
 * the application directory, the DriveInfo for a path's root, the name of a fixed or network
 * drive, and whether a path's drive is ready. The space methods and IsDiskReady catch failures,
 * log them and report 0 or false. GetFixedAndNetworkDrive instead reports problems by throwing. It
 * builds on GetDiskDriveInfo and turns that method's null result into an exception. Most drive
 * checks log a line before and after reading readiness.
 */
using System;
using System.IO;
using Logging;

namespace JALREVAN.WsJalrevanG10.Commom
{
    // Aliased here: GALTANEX.DeviceService holds a namespace of the same name.
    using AppLogger = Logging.AppLogger;

    /// <summary>
    /// 硬盘辅助类
    /// </summary>
    public class DiskHelper
    {
        /// <summary>
        /// 获取指定硬盘盘符剩余空间,单位MB
        /// </summary>
        /// <param name="diskDrive"></param>
        /// <returns> 硬盘剩余空间</returns>
        public static double GetHardDiskFreeSpace(string diskDrive)
        {
            // Null or empty input throws before the try block, so this exception reaches the
            // caller instead of becoming 0.
            if (string.IsNullOrEmpty(diskDrive))
            {
                throw new ArgumentNullException("diskDrive");
            }

            try
            {
                AppLogger.LogInfo("[GetHardDiskFreeSpace] check driver is ready begin:" + diskDrive);

                var driveInfo = new DriveInfo(diskDrive);
                if (driveInfo.IsReady)
                {
                    AppLogger.LogInfo("[GetHardDiskFreeSpace] check driver is ready end, isReady is true:" + diskDrive);
                    // Converts bytes to megabytes as a double; 5,368,709,120 free bytes gives
                    // 5120.0.
                    return driveInfo.AvailableFreeSpace / ( 1024.0 * 1024);
                }

                AppLogger.LogWarning("[GetHardDiskFreeSpace] check driver is ready end, isReady is false:" + diskDrive);
                // A drive that is not ready and a failed lookup both return 0, so by value alone
                // callers cannot tell either from a full disk.
                return 0;

            }
            catch (Exception)
            {
                // An invalid drive name makes the DriveInfo constructor throw and ends up here;
                // only the drive string is logged, not the exception.
                AppLogger.LogError("[GetHardDiskFreeSpace] get free space of disk drive failed.  driver:" + diskDrive);
                return 0;
            }
        }

        /// <summary>
        /// 获取指定硬盘盘符总空间,单位MB
        /// </summary>
        /// <param name="diskDrive"></param>
        /// <returns> 硬盘总空间</returns>
        public static double GetHardDiskTotalSpace(string diskDrive)
        {
            // As in the free-space method, empty input throws outside the try block.
            if (string.IsNullOrEmpty(diskDrive))
            {
                throw new ArgumentNullException("diskDrive");
            }

            try
            {
                AppLogger.LogInfo("[GetHardDiskTotalSpace] check driver is ready begin:" + diskDrive);

                var driveInfo = new DriveInfo(diskDrive);
                if (driveInfo.IsReady)
                {
                    AppLogger.LogInfo("[GetHardDiskTotalSpace] check driver is ready end, isReady is true:" + diskDrive);
                    // Same megabyte conversion as the free-space method; a 1,073,741,824-byte
                    // drive gives 1024.0.
                    return driveInfo.TotalSize / (1024.0 * 1024);
                }

                AppLogger.LogWarning("[GetHardDiskTotalSpace] check driver is ready end, isReady is false:" + diskDrive);

                return 0;
            }
            catch (Exception ex)
            {
                AppLogger.LogErrorWithException("[GetHardDiskTotalSpace] get total space of disk drive failed" + diskDrive, ex);
                return 0;
            }
        }


        /// <summary>
        /// 获取解压可用磁盘：解压时，为使用controller的类库获取其指定的磁盘的可用空间
        /// </summary>
        /// <returns> </returns>
        public static string GetApplicationDiskDrive()
        {
            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            AppLogger.LogInfo(string.Format("[GetApplicationDiskDrive] bwc plugin app base directory:{0}. ", appPath));
            // Returns only the root of the base directory, for example C:\ for C:\App\bin\,
            // whether or not that drive is ready.
            return Directory.GetDirectoryRoot(appPath);

        }

        /// <summary>
        /// 获取路径所对应根目录下的磁盘信息
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static DriveInfo GetDiskDriveInfo(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                // Returns null rather than throwing for empty input, for a path with no root such
                // as a relative one, and after a logged failure.
                return null;
            }
            try
            {
                string rootPath = Path.GetPathRoot(path);
                if (!string.IsNullOrWhiteSpace(rootPath))
                {
                    return new DriveInfo(rootPath);
                }

            }
            catch (Exception ex)
            {
                AppLogger.LogErrorWithException("[GetDiskDriveInfo] get root path of directory failed: " + path, ex);
            }

            return null;
        }

        /// <summary>
        ///  获取固定盘符和网络盘符，其他盘一律返回string.empty
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetFixedAndNetworkDrive(string path)
        {
            // A null here covers empty, rootless and failing paths alike, and all of them are
            // reported as an ArgumentNullException on path.
            var di = DiskHelper.GetDiskDriveInfo(path);
            if (di == null)
            {
                throw new ArgumentNullException("path");
            }

            if (di.DriveType == DriveType.Fixed)
            {
                // A fixed drive that is not ready yields an empty string rather than an exception,
                // unlike a network drive.
                string result = di.IsReady ? di.Name : string.Empty;
                return result;
            }
            if (di.DriveType == DriveType.Network)
            {
                AppLogger.LogInfo("[GetFixedAndNetworkDrive] check driver is ready begin:" + di.Name);
                if (!di.IsReady)
                {
                    AppLogger.LogWarning("[GetFixedAndNetworkDrive] check driver is ready end, isReady is false:" + di.Name);
                    // The message is the fixed token GatherDiskDisconnect rather than a sentence.
                    throw new ArgumentException("GatherDiskDisconnect");
                }
                AppLogger.LogInfo("[GetFixedAndNetworkDrive] check driver is ready end, isReady is true:" + di.Name);

                return di.Name;
            }

            //其他盘一律返回string.Empty
            return string.Empty;
        }

        /// <summary>
        /// 判断磁盘是否可用
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsDiskReady(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                // A blank path is reported as ready without querying any drive.
                return true;
            }
            bool isDiskReady = false;

            try
            {
                string rootPath = Path.GetPathRoot(path);
                if(string.IsNullOrWhiteSpace(rootPath))
                {
                    // A non-blank path with no root, such as a relative path, is reported as not
                    // ready.
                    return false;
                }
                AppLogger.LogInfo("[IsDiskReady] check driver is ready begin:" + rootPath);
                var driverInfo = new DriveInfo(rootPath);
                isDiskReady = driverInfo.IsReady;
                AppLogger.LogInfo(string.Format("[IsDiskReady] check driver is ready end, driver name:{0},is ready={1}", rootPath, isDiskReady));
            }
            catch (Exception ex)
            {
                // Any failure leaves isDiskReady false, so an error reads the same as a drive that
                // is not ready.
                AppLogger.LogErrorWithException("[IsDiskReady] check driver is ready end, isReady is false:" + path, ex);
            }

            return isDiskReady;
        }
    }
}
