/*
 * Sends disk-mode vendor commands to a recorder's volume. Each method passes volumePath, plus any
 * extra argument, to one shared USB helper instance. It then turns the JSON text that comes back
 * into a reply model through USBDiskAPI.GetOutput. The battery and charged-time queries give
 * BatteryEnergy and ChangedTimesMins. The control commands (gather flash signals, progress,
 * reboot, power off, mode switch, heartbeat) all give SCSICommandResponse, whose status field
 * tells whether the recorder carried the command out.
 */
using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceSDK.SDKS;

namespace GALTANEX.DeviceSDK.SDKs
{
    /// <summary>
    /// The disk-mode vendor commands of newer recorders, sent to the volume at volumePath through
    /// the USB helper; each returns the recorder's JSON reply, or null when none or unreadable.
    /// </summary>
    public static class NewScsiApi
    {
        /// <summary>
        /// Created once with the class and used by every method, so all commands share this one
        /// helper object; the class adds no locking around it.
        /// </summary>
        private static USBHelperClr.USBHelperClass usbHelper = new USBHelperClr.USBHelperClass();

        /// <summary>
        /// secondQuery: ask with the helper's second battery query.
        /// </summary>
        public static BatteryEnergy ReadDeviceBatteryDumpEnergy(string volumePath, bool secondQuery)
        {
            string json = secondQuery ? usbHelper.ReadDeviceBatteryDumpEnergy2(volumePath) : usbHelper.ReadDeviceBatteryDumpEnergy(volumePath);
            // Both queries are read into the same BatteryEnergy model, so callers get one shape
            // whichever query was asked.
            return USBDiskAPI.GetOutput<BatteryEnergy>(json);
        }

        /// <summary>
        /// The charged time has one query, so secondQuery changes nothing.
        /// </summary>
        public static ChangedTimesMins ReadDeviceChargedTimeMins(string volumePath, bool secondQuery)
        {
            return USBDiskAPI.GetOutput<ChangedTimesMins>(usbHelper.ReadDeviceChargedTimeMins(volumePath));
        }

        public static SCSICommandResponse SendStartGatherFlashCommand(string volumePath)
        {
            return USBDiskAPI.GetOutput<SCSICommandResponse>(usbHelper.GatherStartedFlashCommand(volumePath));
        }

        public static SCSICommandResponse SendStopGatherFlashCommand(string volumePath)
        {
            return USBDiskAPI.GetOutput<SCSICommandResponse>(usbHelper.GatherFinishedFlashCommand(volumePath));
        }

        public static SCSICommandResponse SendGatherExceptionCommand(string volumePath)
        {
            return USBDiskAPI.GetOutput<SCSICommandResponse>(usbHelper.GatherExceptionFlashCommand(volumePath));
        }

        /// <summary>
        /// taskType: 1 push, 2 gather, 3 firmware.
        /// </summary>
        public static SCSICommandResponse SendGatherProgressCommand(string volumePath, int taskType, int percent)
        {
            // taskType and percent go to the helper as given, and the reply carries only a status.
            return USBDiskAPI.GetOutput<SCSICommandResponse>(usbHelper.GatherProgress(volumePath, taskType, percent));
        }

        public static SCSICommandResponse SendRebootCommand(string volumePath)
        {
            return USBDiskAPI.GetOutput<SCSICommandResponse>(usbHelper.Reboot(volumePath));
        }

        public static SCSICommandResponse SendPowerOffCommand(string volumePath)
        {
            return USBDiskAPI.GetOutput<SCSICommandResponse>(usbHelper.PowerOff(volumePath));
        }

        public static SCSICommandResponse SwitchDiskModeToSettingMode(string volumePath)
        {
            return USBDiskAPI.GetOutput<SCSICommandResponse>(usbHelper.SwitchDiskModeToSettingModeCommand(volumePath));
        }

        public static SCSICommandResponse SendHeartbeatCommand(string volumePath, ulong seqNumber)
        {
            // seqNumber goes through as given; this class keeps no heartbeat counter, so the
            // caller supplies each number.
            return USBDiskAPI.GetOutput<SCSICommandResponse>(usbHelper.Heartbeat(volumePath, seqNumber));
        }

        public static SCSICommandResponse SendStopHeartbeatCommand(string volumePath)
        {
            return USBDiskAPI.GetOutput<SCSICommandResponse>(usbHelper.StopHeartbeat(volumePath));
        }
    }
}
