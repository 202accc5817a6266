namespace JALREVAN.Plug.RecorderSetting.UI.Behaviors
{
    /// <summary>
    /// A view model that ValidationExceptionBehavior reports the validity of the bound fields to:
    /// the APN parameters and the other fields are counted apart.
    /// </summary>
    public interface IValidationExceptionHandler
    {
        /// <summary>
        /// True when no field outside the APN group has a validation error.
        /// </summary>
        bool IsValid { get; set; }

        /// <summary>
        /// True when no APN parameter has a validation error.
        /// </summary>
        bool IsValidAPN { get; set; }

        /// <summary>
        /// The last error message of any field, or an empty string.
        /// </summary>
        string ValidErrorMessage { get; set; }

        /// <summary>
        /// The first error message of a field outside the APN group, or an empty string.
        /// </summary>
        string ValidErrorMessageWithoutApn { get; set; }
    }
}
