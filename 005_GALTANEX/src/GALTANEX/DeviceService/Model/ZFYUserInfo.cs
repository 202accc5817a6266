namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// Basic information about user.
    /// </summary>
    public class ZFYUserInfo
    {
        /// <summary>
        /// Number of the user.
        /// </summary>
        public string UserNo { get; set; }

        /// <summary>
        /// Name of the user.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Number of the unit which the user belongs to.
        /// </summary>
        public string UnitNo { get; set; }

        /// <summary>
        /// Name of the unit which the user belongs to.
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// POC user name.
        /// </summary>
        public string PocUserName { get; set; }

        /// <summary>
        /// POC password.
        /// </summary>
        public string PocPassword { get; set; }

        /// <summary>
        /// DEM user name.
        /// </summary>
        public string DemUserName { get; set; }

        /// <summary>
        /// DEM password.
        /// </summary>
        public string DemPassword { get; set; }

        /// <summary>
        /// DEM domain.
        /// </summary>
        public string DemDomain { get; set; }

        /// <summary>
        /// Title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Level.
        /// </summary>
        public string Level { get; set; }
    }
}
