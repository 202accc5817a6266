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
    }
}
