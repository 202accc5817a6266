using SyvaZa;
using System;
using System.Linq;

namespace GALTANEX.DeviceService.Extensions
{
    /// <summary>
    /// Registers once with the protocol framework's USB link notifications and hands each one on
    /// to every subscribed detector.
    /// </summary>
    internal static class UsbLinkNotifier
    {
        /// <summary>
        /// Device interface class of USB hubs; it names the interface paths of hubs.
        /// </summary>
        private const string HubInterfaceClass = "{f18a0e88-c30c-11d0-8815-00a0c906bed8}";

        private static readonly object syncRoot = new object();
        private static ProtocolFrameWorkClr framework;
        private static UsbLinkHandler handlers;

        /// <summary>
        /// Adds a handler; the first call starts the framework and registers with it.
        /// </summary>
        internal static void Subscribe(UsbLinkHandler handler)
        {
            lock (syncRoot)
            {
                if (framework == null)
                {
                    framework = new ProtocolFrameWorkClr();
                    framework.RegisterServe(Notify);
                }
                handlers += handler;
            }
        }

        /// <summary>
        /// Subscribes the handler and, when asked, hands it once each device linked now.
        /// </summary>
        internal static void Start(UsbLinkHandler handler, bool reportLinked)
        {
            Subscribe(handler);
            if (reportLinked)
            {
                foreach (DeviceDetailClr detail in GetLinkedDevices())
                {
                    handler(detail);
                }
            }
        }

        internal static void Unsubscribe(UsbLinkHandler handler)
        {
            lock (syncRoot)
            {
                handlers -= handler;
            }
        }

        /// <summary>
        /// The devices linked now, as the framework lists them.
        /// </summary>
        internal static DeviceDetailClr[] GetLinkedDevices()
        {
            lock (syncRoot)
            {
                return framework == null ? new DeviceDetailClr[0] : (framework.GetCurDeviceList(false) ?? new DeviceDetailClr[0]);
            }
        }

        /// <summary>
        /// The device interface path, e.g. \\?\USB#VID_4255&amp;PID_0001#SN#{...}.
        /// </summary>
        internal static string GetDevicePath(DeviceDetailClr detail)
        {
            return ToText(detail.detailPath);
        }

        /// <summary>
        /// The serial number the framework gives, else the third '#'-separated part of the path.
        /// </summary>
        internal static string GetDeviceSN(DeviceDetailClr detail, string devicePath)
        {
            string sn = ToText(detail.sn);
            if (!string.IsNullOrEmpty(sn))
            {
                return sn;
            }
            string[] items = devicePath.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
            return items.Length > 2 ? items[2] : string.Empty;
        }

        internal static bool IsHubPath(string devicePath)
        {
            return devicePath.IndexOf(HubInterfaceClass, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static void Notify(DeviceDetailClr detail)
        {
            UsbLinkHandler current = handlers;
            if (current != null && detail != null)
            {
                current(detail);
            }
        }

        /// <summary>
        /// Bytes up to the first zero, read as ASCII.
        /// </summary>
        private static string ToText(sbyte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }
            return new string(bytes.TakeWhile(b => b != 0).Select(b => (char)(byte)b).ToArray());
        }
    }
}
