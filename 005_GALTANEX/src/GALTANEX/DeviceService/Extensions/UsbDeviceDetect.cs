using SyvaZa;
using System;

namespace GALTANEX.DeviceService.Extensions
{
    /// <summary>
    /// Reports recorders arriving on and leaving the USB bus.
    /// </summary>
    public class UsbDeviceDetect
    {
        /// <summary>
        /// Raised on the notifying thread for each recorder linked or removed.
        /// </summary>
        public event EventHandler<UsbDeviceLinkChangedEventArgs> USBDeviceLinkedChanged;

        /// <summary>
        /// Starts reporting.
        /// </summary>
        /// <param name="reportLinked">Also report, once, the recorders already linked.</param>
        public void Start(bool reportLinked)
        {
            UsbLinkNotifier.Start(OnLinkChanged, reportLinked);
        }

        public void Stop()
        {
            UsbLinkNotifier.Unsubscribe(OnLinkChanged);
        }

        private void OnLinkChanged(DeviceDetailClr detail)
        {
            string devicePath = UsbLinkNotifier.GetDevicePath(detail);
            if (UsbLinkNotifier.IsHubPath(devicePath))
            {
                return;
            }
            EventHandler<UsbDeviceLinkChangedEventArgs> handler = USBDeviceLinkedChanged;
            if (handler != null)
            {
                handler(this, new UsbDeviceLinkChangedEventArgs(UsbLinkNotifier.GetDeviceSN(detail, devicePath), devicePath, (int)detail.linkedStatus));
            }
        }
    }

    /// <summary>
    /// A recorder's USB link change.
    /// </summary>
    public class UsbDeviceLinkChangedEventArgs : EventArgs
    {
        public UsbDeviceLinkChangedEventArgs(string deviceSN, string devicePath, int linkState)
        {
            DeviceSN = deviceSN;
            DevicePath = devicePath;
            LinkState = linkState;
        }

        public string DeviceSN { get; private set; }

        public string DevicePath { get; private set; }

        /// <summary>
        /// 1 linked, 0 removed.
        /// </summary>
        public int LinkState { get; private set; }
    }
}
