namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// Outcome of checking a recorder with the signed-in password.
    /// </summary>
    public enum CheckStatus
    {
        /// <summary>
        /// Not checked yet.
        /// </summary>
        None = 0,
        Checked,
        CheckFailed,

        /// <summary>
        /// The check failed because the recorder refused the password.
        /// </summary>
        PasswordError
    }
}
