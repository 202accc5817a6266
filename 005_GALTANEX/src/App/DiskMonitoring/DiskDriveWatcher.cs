/*
 * Raises add and remove notifications when WMI reports a Win32_DiskDrive instance created or
 * deleted. StartWatching sets up two ManagementEventWatchers that poll every second and route
 * events to OnDiskDriveCreated or OnDiskDriveDeleted. Those handlers pass the drive's PNPDeviceID
 * as DriverName, with an empty SN and a null sender, to every delegate registered through
 * AddDeviceLinkChanged. Handlers run on WMI callback threads, and the delegate list is changed
 * without locks through compare-and-swap loops. Handlers must be registered before any event
 * arrives, or that event is not delivered to them.
 */
using GALTANEX.DeviceService.Events;
using GALTANEX.DeviceService.Extensions.DeviceDriver;
using System;
using System.Management;
using System.Threading;

namespace App.DiskMonitoring
{
    internal class DiskDriveWatcher
    {
        /// <summary>
        /// Both watchers stay null until StartWatching has built them.
        /// </summary>
        private ManagementEventWatcher creationWatcher = null;
        private ManagementEventWatcher deletionWatcher = null;
        internal void StartWatching()
        {
            // Any exception here is swallowed. If setup fails partway, the creation watcher may
            // already be running while the deletion watcher is still null.
            try
            {
                // Checks once per second for new Win32_DiskDrive instances.
                WqlEventQuery creationQuery = new WqlEventQuery(
                                    "__InstanceCreationEvent",
                                    new TimeSpan(0, 0, 1),
                                    "TargetInstance ISA 'Win32_DiskDrive'");
                ConnectionOptions creationOptions = new ConnectionOptions();
                // Turns on the caller's privileges for the WMI connection. A null Authority leaves
                // the default authentication.
                creationOptions.EnablePrivileges = true;
                creationOptions.Authority = null;
                creationOptions.Authentication = AuthenticationLevel.Default;
                // Root path without a server, meaning the root\CIMV2 namespace on the local
                // machine.
                ManagementScope creationScope = new ManagementScope(@"\root\CIMV2", creationOptions);
                creationWatcher = new ManagementEventWatcher(creationScope, creationQuery);
                creationWatcher.EventArrived += new EventArrivedEventHandler(OnDiskDriveCreated);
                creationWatcher.Start();
                WqlEventQuery deletionQuery = new WqlEventQuery(
                                        "__InstanceDeletionEvent",
                                        new TimeSpan(0, 0, 1),
                                        "TargetInstance ISA 'Win32_DiskDrive'");

                ConnectionOptions deletionOptions = new ConnectionOptions();
                deletionOptions.EnablePrivileges = true;
                deletionOptions.Authority = null;
                deletionOptions.Authentication = AuthenticationLevel.Default;
                ManagementScope deletionScope = new ManagementScope(@"\root\CIMV2", deletionOptions);
                deletionWatcher = new ManagementEventWatcher(deletionScope, deletionQuery);
                deletionWatcher.EventArrived += new EventArrivedEventHandler(OnDiskDriveDeleted);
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

        private void OnDiskDriveCreated(object sender, EventArrivedEventArgs e)
        {
            // TargetInstance is the Win32_DiskDrive that appeared. Only its PNPDeviceID is
            // forwarded.
            ManagementBaseObject instance = (ManagementBaseObject)e.NewEvent["TargetInstance"];
            if (deviceLinkChanged != null)
            {
                deviceLinkChanged(null,
                    new WMIDeviceLinkChangedEventArgs
                    {
                        DriverName = (string)instance["PNPDeviceID"],
                        DeviceSN = string.Empty,
                        Action = DeviceChangedAction.Add
                    });
            }
        }

        private void OnDiskDriveDeleted(object sender, EventArrivedEventArgs e)
        {
            // Same as the creation path, but the notification carries DeviceChangedAction.Remove.
            ManagementBaseObject instance = (ManagementBaseObject)e.NewEvent["TargetInstance"];
            if (deviceLinkChanged != null)
            {
                deviceLinkChanged(null,
                    new WMIDeviceLinkChangedEventArgs
                    {
                        DriverName = (string)instance["PNPDeviceID"],
                        DeviceSN = string.Empty,
                        Action = DeviceChangedAction.Remove
                    });
            }
        }

        /// <summary>
        /// Multicast list of subscribers. It is changed only through the two methods below.
        /// </summary>
        private DeviceLinkChangedHandler deviceLinkChanged;

        /// <summary>
        /// Combines the handler with a snapshot of the list, then stores the result only if the
        /// field still holds that snapshot. If another thread changed it first, the loop retries
        /// with the newer value.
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
        /// Removal works the same way as AddDeviceLinkChanged. Removing a handler that was never
        /// added leaves the list as it was.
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
