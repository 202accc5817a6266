/*
 * Decides whether a USB ID pair belongs to a known device or disk by exact, case-sensitive
 * comparison with fixed hex strings. The device check accepts one PID/VID pair, and the disk check
 * accepts two. Null or empty input gives false.
 */
namespace GALTANEX.DeviceService.Extensions.DeviceDriver
{
    public class GlobalDeviceIdentifier
    {
        public const string AmbarellaDevicePID = "0001";
        public const string AmbarellaDeviceVID = "4255";
        public const string AmbarellaDiskPID = "4026";
        public const string AmbarellaDiskVID = "070A";
        public const string AITDiskPID = "8200";
        public const string AITDiskVID = "114D";

        /// <summary>
        /// Takes the PID first, then the VID. A lowercase value such as "070a" does not match.
        /// </summary>
        public static bool IsJALREVANDevice(string pid, string vid)
        {
            if (string.IsNullOrEmpty(pid) || string.IsNullOrEmpty(vid))
            {
                return false;
            }

            if (pid.Equals(GlobalDeviceIdentifier.AmbarellaDevicePID) && vid.Equals(GlobalDeviceIdentifier.AmbarellaDeviceVID))
            {
                return true;
            }

            return false;

        }

        public static bool IsJALREVANDisk(string pid, string vid)
        {
            if (string.IsNullOrEmpty(pid) || string.IsNullOrEmpty(vid))
            {
                return false;
            }

            // && binds tighter than ||, so the check is true when either complete PID/VID pair
            // matches.
            if ((pid.Equals(GlobalDeviceIdentifier.AmbarellaDiskPID) && vid.Equals(GlobalDeviceIdentifier.AmbarellaDiskVID)) ||
                pid.Equals(GlobalDeviceIdentifier.AITDiskPID) && vid.Equals(GlobalDeviceIdentifier.AITDiskVID))
            {
                return true;
            }

            return false;

        }
    }
}
