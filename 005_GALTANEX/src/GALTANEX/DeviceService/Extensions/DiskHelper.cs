/*
 * Reads drive capacity and free space in megabytes through DriveInfo. It also finds the root drive
 * of the application folder or of any path. DiskDriveExists checks a drive string against the disk
 * list returned by USBDiskAPI.GetDiskDevicesEx. The space methods log each step and return 0
 * instead of throwing when the drive is not ready or the query fails. A result of 0 can therefore
 * mean either an empty drive or an error.
 */
using GALTANEX.DeviceSDK.SDKS;
using GALTANEX.DeviceService.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;

namespace GALTANEX.DeviceService.Extensions
{
    public static class DiskHelper
    {
        /// <summary>
        /// 获取硬盘剩余空间，返回MB
        /// </summary>
        /// <param name="diskDrive">"J:\"</param>
        public static double GetHardDiskFreeSpace(string diskDrive)
        {
            // Only null or empty input throws. A malformed drive name is caught below and gives 0.
            if (string.IsNullOrEmpty(diskDrive))
            {
                throw new ArgumentNullException("diskDrive");
            }
            try
            {              
                AppLogger.LogHelper.LogInfo("[GetHardDiskFreeSpace] check driver is ready begin:" + diskDrive);
                DriveInfo dInfo = new DriveInfo(diskDrive);
                if(dInfo.IsReady)
                {
                    AppLogger.LogHelper.LogInfo("[GetHardDiskFreeSpace] check driver is ready end, isReady is true:" + diskDrive);
                    // AvailableFreeSpace accounts for the current user's disk quota. 5,368,709,120
                    // bytes divided by 1,048,576 gives 5120 MB.
                    return ((double)dInfo.AvailableFreeSpace) / (1024 * 1024);
                }
                else
                {
                    AppLogger.LogHelper.LogWarning("[GetHardDiskFreeSpace] check driver is ready end, isReady is false:" + diskDrive);
                    return 0;
                }                
            }
            catch (Exception ex)
            {
                AppLogger.LogHelper.LogErrorWithException("[GetHardDiskFreeSpace] get free space of disk drive failed.  driver:" + diskDrive, ex);
                return 0;
            }
        }

        /// <summary>
        /// Works like GetHardDiskFreeSpace, but uses TotalSize. A drive that is not ready, or any
        /// failure, gives 0.
        /// </summary>
        public static double GetHardDiskTotalSpace(string diskDrive)
        {
            if (string.IsNullOrEmpty(diskDrive))
            {
                throw new ArgumentNullException("diskDrive");
            }
            try
            {
                AppLogger.LogHelper.LogInfo("[GetHardDiskTotalSpace] check driver is ready begin:" + diskDrive);
                DriveInfo dInfo = new DriveInfo(diskDrive);
                if (dInfo.IsReady)
                {
                    AppLogger.LogHelper.LogInfo("[GetHardDiskTotalSpace] check driver is ready end, isReady is true:" + diskDrive);
                    return ((double)dInfo.TotalSize) / (1024 * 1024);
                }
                else
                {
                    AppLogger.LogHelper.LogWarning("[GetHardDiskTotalSpace] check driver is ready end, isReady is false:" + diskDrive);
                    return 0;
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogHelper.LogErrorWithException("[GetHardDiskTotalSpace] get total space of disk drive failed" + diskDrive, ex);
                return 0;
            }
        }

        public static string GetApplicationDiskDrive()
        {
            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            AppLogger.LogHelper.LogInfo(string.Format("[GetApplicationDiskDrive] bwc plugin app base directory:{0}. ", appPath));
            // For a base of C:\Program Files\App\ this returns C:\.
            return System.IO.Directory.GetDirectoryRoot(appPath);
        }

        public static string GetDiskDrive(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            // Only null or empty input throws. Other invalid paths surface whatever exception
            // GetDirectoryRoot raises.
            return System.IO.Directory.GetDirectoryRoot(path);
        }

        public static bool DiskDriveExists(string diskDrive)
        {
            if (string.IsNullOrEmpty(diskDrive))
            {
                return false;
            }
            // The drive string counts as present if it equals any key or any value in the returned
            // map.
            Dictionary<string, string> DISK_Dic = USBDiskAPI.GetDiskDevicesEx();
            return DISK_Dic.ContainsKey(diskDrive) || DISK_Dic.ContainsValue(diskDrive);
        }
    }
}
