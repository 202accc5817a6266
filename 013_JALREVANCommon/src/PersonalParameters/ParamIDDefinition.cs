namespace JALREVAN.Common
{
    /// <summary>
    /// Recorder parameter ids of the officer's own settings, the keys of the data that
    /// RecorderOperation.WritePersonalData writes. The templates carry these ids.
    /// </summary>
    public static class ParamIDDefinition
    {
        public const int UserTitle = 4042;
        public const int UserLevel = 4043;
        public const int POC_USER_NAME = 4044;
        public const int POC_USER_PSW = 4045;
        public const int POC_DOMAIN = 4046;
        public const int DEM_USER_NAME = 4047;
        public const int DEM_USER_PSW = 4048;
        public const int DEM_DOMAIN = 4049;

        /// <summary>
        /// The officer's identity, read and written with the recorder's officer-info commands
        /// (not through the template): the ids of the user settings DeviceModel shows.
        /// </summary>
        public const int USER_NO = 4001;
        public const int USER_NAME = 4002;
        public const int UNIT_NO = 4003;
        public const int UNIT_NAME = 4004;

        /// <summary>
        /// The recorder's own Wi-Fi hotspot (template ids), set from a batch user's hotspot.
        /// </summary>
        public const int WLAN_NAME = 4037;
        public const int WLAN_PSW = 4038;
    }
}
