/*
 * Mutable bag of values for a device link change. DiskDriveWatcher fills DriverName with the PNP
 * device ID and leaves DeviceSN empty. PnpDeviceWatcher fills DeviceSN, Pid and Vid, and leaves
 * DriverName unset.
 */
using System;

namespace GALTANEX.DeviceService.Extensions.DeviceDriver
{
    public class WMIDeviceLinkChangedEventArgs : EventArgs
    {
        private string driverName;
        public string DriverName
        {
            set { driverName = value; }
            get { return driverName; }
        }
        private string deviceSN;
        public string DeviceSN
        {
            set { deviceSN = value; }
            get { return deviceSN; }
        }
        private string pid;
        public string Pid
        {
            set { pid = value; }
            get { return pid; }
        }
        private string vid;
        public string Vid
        {
            set { vid = value; }
            get { return vid; }
        }
        private DeviceChangedAction action;
        public DeviceChangedAction Action
        {
            set { action = value; }
            get { return action; }
        }
    }
}
