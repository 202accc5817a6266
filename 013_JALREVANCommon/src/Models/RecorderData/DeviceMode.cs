namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// Mode a recorder is linked in.
    /// </summary>
    public enum DeviceMode
    {
        /// <summary>
        /// Setting mode: parameters, passwords and apps can be read and written.
        /// </summary>
        JALREVAN222 = 0,

        /// <summary>
        /// Disk (mass-storage) mode.
        /// </summary>
        DiskMode = 1
    }
}
