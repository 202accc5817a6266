namespace JALREVAN.WsJalrevanG10.Commom
{
    /// <summary>
    /// Order matters: members take implicit values from zero, so Successed is zero and the default.
    /// </summary>
    public enum GatherFileState
    {
        /// <summary>
        /// Gather file action successed.<br />
        /// </summary>
        Successed,
        /// <summary>
        /// The reference volume of file not exists.<br />
        /// </summary>
        VolumeNotExists,
        /// <summary>
        /// The target volume is full.<br />
        /// </summary>
        DiskFull,
        /// <summary>
        /// Access to the file is denied.<br />
        /// Maybe the file is in use by another process.
        /// </summary>
        FileAccessDenied,
        /// <summary>
        /// The referenced file not exists.<br />
        /// </summary>
        FileNotExists,
        /// <summary>
        /// The referenced file info not exists.<br />
        /// </summary>
        GatherFileInfoIsEmpty,
        /// <summary>
        /// The referenced path not exists.<br />
        /// </summary>
        PathNotExists,
        /// <summary>
        /// The referenced device volume is not ready.<br/>
        /// </summary>
        ErrorWrongDisk,
        /// <summary>
        /// No summary of its own; it is set apart from ErrorWrongDisk, which covers a volume not
        /// ready.
        /// </summary>
        ErrorIODevice,
        /// <summary>
        /// The referenced file is invalid.<br />
        /// Usually, it is a directory, or a path of a new file.
        /// </summary>
        ErrorFileInvalid,
        /// <summary>
        /// The file copied is empty.<br />
        /// </summary>
        FileCopiedIsEmpty,

        /// <summary>
        /// The file copied is corrupted.<br />
        /// </summary>
        FileCorrupted,
        /// <summary>
        /// The file copied is in sharing violation.<br />
        /// </summary>
        FileSharingViolation,
        /// <summary>
        /// The file copied is in lock violation.<br />
        /// </summary>
        FileLockViolation,
        /// <summary>
        /// The hash of file copied and backuped are not the same.<br />
        /// </summary>
        FileVerificationFailed,
        /// <summary>
        /// Copy file failed.<br />
        /// </summary>
        FileCopyFailed,
        /// <summary>
        /// Copy file failed, system retur IOException.<br />
        /// </summary>
        FileCopyFailedIOException,
        /// <summary>
        /// Delete file failed.<br />
        /// </summary>
        FileDeleteFailed,
        /// <summary>
        /// The file copied and dest file is the same file, no hash comparation.
        /// </summary>
        FileCopiedIsTheSameAsDestFile,
        /// <summary>
        /// The file copied is less than dest file, no hash comparation.
        /// </summary>
        FileCopiedIsLessThanDestFile,
        /// <summary>
        /// The file copied try to replace the dest file.
        /// </summary>
        FileTryReplaceDestFileSuccess,
        /// <summary>
        /// The file copied try to replace the dest file but failed.
        /// </summary>
        FileTryReplaceDestFileFailed,
        /// <summary>
        /// The file copied try to replace the dest file, first backup the dest file but failed.
        /// </summary>
        FileTryBackupDestFileFailed,
        /// <summary>
        /// Report file info to ids failed.
        /// </summary>
        ReportToIDSFailed,
        /// <summary>
        /// The file metas data store at separate directory, try to backup the file, but failed.
        /// </summary>
        FileTryBackupMetasDataFailed,
        /// <summary>
        /// Copy the file metas data file failed.
        /// </summary>
        FileTryCopyMetasDataFailed
    }
}
