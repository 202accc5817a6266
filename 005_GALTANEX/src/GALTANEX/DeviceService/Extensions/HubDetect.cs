using SyvaZa;
using System;

namespace GALTANEX.DeviceService.Extensions
{
    /// <summary>
    /// Reports USB hubs arriving and leaving.
    /// </summary>
    public class HubDetect
    {
        /// <summary>
        /// Raised on the notifying thread for each hub linked or removed.
        /// </summary>
        public event EventHandler<UsbHubDeviceLinkChangedEventArgs> USBHubDeviceLinkedChanged;

        /// <summary>
        /// Starts reporting.
        /// </summary>
        /// <param name="reportLinked">Also report, once, the hubs already linked.</param>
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
            if (!UsbLinkNotifier.IsHubPath(devicePath))
            {
                return;
            }
            EventHandler<UsbHubDeviceLinkChangedEventArgs> handler = USBHubDeviceLinkedChanged;
            if (handler != null)
            {
                handler(this, new UsbHubDeviceLinkChangedEventArgs(devicePath, (int)detail.linkedStatus));
            }
        }
    }

    /// <summary>
    /// A hub's USB link change.
    /// </summary>
    public class UsbHubDeviceLinkChangedEventArgs : EventArgs
    {
        public UsbHubDeviceLinkChangedEventArgs(string devicePath, int linkState)
        {
            DevicePath = devicePath;
            LinkState = linkState;
        }

        public string DevicePath { get; private set; }

        /// <summary>
        /// 1 linked, 0 removed.
        /// </summary>
        public int LinkState { get; private set; }
    }
}
