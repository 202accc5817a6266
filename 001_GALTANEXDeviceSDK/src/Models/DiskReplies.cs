namespace GALTANEX.DeviceSDK.Models
{
    /// <summary>
    /// The JSON reply of a disk-mode vendor command, {"status":1} when it was carried out.
    /// </summary>
    public class SCSICommandResponse
    {
        public int status { get; set; }
    }

    /// <summary>
    /// The JSON reply of the disk-mode battery query: battery in percent (255: no valid reading)
    /// and the serial numbers the recorder reports.
    /// </summary>
    public class BatteryEnergy
    {
        public int bc { get; set; }

        public string ds { get; set; }

        public string sn { get; set; }
    }

    /// <summary>
    /// The JSON reply of the disk-mode charged-time query: minutes charged.
    /// </summary>
    public class ChangedTimesMins
    {
        public int value { get; set; }

        public string ds { get; set; }

        public string sn { get; set; }
    }
}
