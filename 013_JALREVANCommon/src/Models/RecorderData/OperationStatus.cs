namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// Outcome of the last operation on a recorder. The plug-ins name some outcomes two ways; the
    /// names of one outcome share one value.
    /// </summary>
    public enum OperationStatus
    {
        None = 0,

        CheckFailed,
        Fail_Check = CheckFailed,

        ReadSucceeded,
        Success = ReadSucceeded,

        ReadFailed,
        Fail_Read = ReadFailed,

        /// <summary>
        /// The recorder's config version has no template here.
        /// </summary>
        NoSupportedConfigVersion,

        FactoryDefaultsSucceeded,
        FactoryDefaultsFailed,

        InstallFailedConflictBtwHHSAndPoC,
        InstallFailedConflictBtwPoCAndHHS,
        InstallFailedConflictBtwHHSAndRecord,
        InstallFailedConflictBtwRecordAndHHS
    }
}
