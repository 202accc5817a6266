/*
 * Watches WMI Win32_PnPEntity creation and deletion, polling every second, and turns the
 * PNPDeviceID into VID, PID and a trailing serial segment. Only IDs that GlobalDeviceIdentifier
 * accepts as a known device or disk are passed on. For those, the subscribers registered through
 * AddDeviceLinkChanged are called with DeviceSN, Pid, Vid and an Add or Remove action, and
 * DriverName is left unset. The list of subscribers is changed without locks through
 * compare-and-swap loops. Handlers run on WMI callback threads.
 */
using GALTANEX.DeviceService.Events;
using GALTANEX.DeviceService.Extensions.DeviceDriver;
using System;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;

namespace App.PnpMonitoring
{
    internal class PnpDeviceWatcher
    {
        private ManagementEventWatcher creationWatcher = null;
        private ManagementEventWatcher deletionWatcher = null;
        private DeviceLinkChangedHandler deviceLinkChanged;
        internal void StartWatching()
        {
            try
            {
                // The TimeSpan argument is the WITHIN polling interval of the event query.
                WqlEventQuery creationQuery = new WqlEventQuery("__InstanceCreationEvent", TimeSpan.FromSeconds(1), "TargetInstance ISA 'Win32_PnPEntity'");
                // Built without a scope, so it uses the watcher's default scope.
                creationWatcher = new ManagementEventWatcher(creationQuery);
                creationWatcher.EventArrived += new EventArrivedEventHandler(OnDeviceCreated);
                creationWatcher.Start();

                WqlEventQuery deletionQuery = new WqlEventQuery("__InstanceDeletionEvent", TimeSpan.FromSeconds(1), "TargetInstance ISA 'Win32_PnPEntity'");
                deletionWatcher = new ManagementEventWatcher(deletionQuery);
                deletionWatcher.EventArrived += new EventArrivedEventHandler(OnDeviceDeleted);
                deletionWatcher.Start();
            }
            catch (Exception)
            {
            }
        }

        internal void StopWatching()
        {
            // Only the creation watcher is checked. Nothing happens if StartWatching never built
            // it.
            if (creationWatcher != null)
            {
                creationWatcher.Stop();
                deletionWatcher.Stop();
            }
        }
        private void OnDeviceCreated(object sender, EventArrivedEventArgs e)
        {
            ManagementBaseObject instance = (ManagementBaseObject)e.NewEvent["TargetInstance"];
            string pnpDeviceId = instance["PNPDeviceID"] as string;
            if (!string.IsNullOrEmpty(pnpDeviceId))
            {
                // For USB\VID_4255&PID_0001\ABC123, the match is VID_4255&PID_0001\ABC123.
                // Substring(4,4) gives 4255, Substring(13,4) gives 0001, and Substring(18) gives
                // ABC123. The serial part may be empty because of the *.
                Match match = Regex.Match(pnpDeviceId, @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}\\[0-9|A-Z|a-z|&]*");
                if (match.Success)
                {
                    string vid = match.Value.Substring(4, 4);
                    string pid = match.Value.Substring(13, 4);
                    string serialNumber = match.Value.Substring(18);

                    // The arguments are PID first, then VID. Matching is an exact string
                    // comparison against the constants.
                    if (GlobalDeviceIdentifier.IsJALREVANDevice(pid, vid) || GlobalDeviceIdentifier.IsJALREVANDisk(pid, vid))
                    {
                        if (deviceLinkChanged != null)
                        {
                                // The handler is called through a local copy of the delegate.
                                // Every subscriber receives the same args instance, with a null
                                // sender.
                                DeviceLinkChangedHandler handler = deviceLinkChanged;
                                WMIDeviceLinkChangedEventArgs args = new WMIDeviceLinkChangedEventArgs();
                                args.DeviceSN = serialNumber;
                                args.Pid = pid;
                                args.Vid = vid;
                                args.Action = DeviceChangedAction.Add;
                                handler(null, args);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Parses and filters exactly as OnDeviceCreated, but reports DeviceChangedAction.Remove.
        /// </summary>
        private void OnDeviceDeleted(object sender, EventArrivedEventArgs e)
        {
            ManagementBaseObject instance = (ManagementBaseObject)e.NewEvent["TargetInstance"];
            string pnpDeviceId = instance["PNPDeviceID"] as string;
            if (!string.IsNullOrEmpty(pnpDeviceId))
            {
                // The same pattern and offsets as creation, so VID, PID and serial come from the
                // same positions.
                Match match = Regex.Match(pnpDeviceId, @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}\\[0-9|A-Z|a-z|&]*");
                if (match.Success)
                {
                    string vid = match.Value.Substring(4, 4);
                    string pid = match.Value.Substring(13, 4);
                    string serialNumber = match.Value.Substring(18);

                    if (GlobalDeviceIdentifier.IsJALREVANDevice(pid, vid) || GlobalDeviceIdentifier.IsJALREVANDisk(pid, vid))
                    {
                        if (deviceLinkChanged != null)
                        {
                                DeviceLinkChangedHandler handler = deviceLinkChanged;
                                WMIDeviceLinkChangedEventArgs args = new WMIDeviceLinkChangedEventArgs();
                                args.DeviceSN = serialNumber;
                                args.Pid = pid;
                                args.Vid = vid;
                                args.Action = DeviceChangedAction.Remove;
                                handler(null, args);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Combines the handler with a snapshot of the list and stores it only if the field still
        /// holds that snapshot. Otherwise the loop retries.
        /// </summary>
        internal void AddDeviceLinkChanged(DeviceLinkChangedHandler handler)
        {
            DeviceLinkChangedHandler current = deviceLinkChanged;
            DeviceLinkChangedHandler original;
            do
            {
                original = current;
                DeviceLinkChangedHandler combined = (DeviceLinkChangedHandler)Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange(ref deviceLinkChanged, combined, original);
            }
            while (current != original);
        }

        /// <summary>
        /// Removal uses the same compare-and-swap loop. A handler that is not present leaves the
        /// list unchanged.
        /// </summary>
        internal void RemoveDeviceLinkChanged(DeviceLinkChangedHandler handler)
        {
            DeviceLinkChangedHandler current = deviceLinkChanged;
            DeviceLinkChangedHandler original;
            do
            {
                original = current;
                DeviceLinkChangedHandler remaining = (DeviceLinkChangedHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref deviceLinkChanged, remaining, original);
            }
            while (current != original);
        }
    }
}
