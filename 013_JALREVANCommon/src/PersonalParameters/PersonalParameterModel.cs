namespace JALREVAN.Common
{
    /// <summary>
    /// One officer row of the imported Excel file: the recorder's serial number and what is
    /// written to that recorder.
    /// </summary>
    public class PersonalParameterModel
    {
        /// <summary>
        /// Place of the row among the officers read, from 1.
        /// </summary>
        public int Index { get; set; }

        public string SerialNumber { get; set; }

        public string UserNumber { get; set; }

        public string UserName { get; set; }

        public string GroupCode { get; set; }

        public string GroupName { get; set; }

        public string Title { get; set; }

        public string Level { get; set; }

        public string PocUserName { get; set; }

        public string PocUserPassword { get; set; }

        public string PocDomain { get; set; }

        public string DEMUserName { get; set; }

        public string DEMUserPassword { get; set; }

        public string DEMDomain { get; set; }
    }
}
