namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// Common definition in API.
    /// </summary>
    public class ResultCodes
    {
        /// <summary>
        /// Normal.
        /// </summary>
        public static readonly int Normal = 0;

        /// <summary>
        /// Communication failure.
        /// </summary>
        public static readonly int CommunicationFailure = 1;

        /// <summary>
        /// An unexpected error encountered on the system.
        /// </summary>
        public static readonly int SystemError = 2;

        /// <summary>
        /// Parameter null.
        /// </summary>
        public static readonly int ParameterNull = 3;

        /// <summary>
        /// Parameter null or empty.
        /// </summary>
        public static readonly int ParameterNullOrEmpty = 4;

        /// <summary>
        /// Parameter validation failure.
        /// </summary>
        public static readonly int ParameterValidationFailure = 5;

        /// <summary>
        /// Token null or empty.
        /// </summary>
        public static readonly int TokenNull = 6;

        /// <summary>
        /// Token mismatch.
        /// </summary>
        public static readonly int TokenMismatch = 7;

        /// <summary>
        /// User name exists.
        /// </summary>
        public static readonly int UserNameExists = 8;

        /// <summary>
        /// User mail exists.
        /// </summary>
        public static readonly int UserMailExists = 9;

        /// <summary>
        /// User name validation failure.
        /// </summary>
        public static readonly int UserNameValidationFailure = 10;

        /// <summary>
        /// User mail validation failure.
        /// </summary>
        public static readonly int UserMailValidationFailure = 11;

        /// <summary>
        /// User name or password validation failure.
        /// </summary>
        public static readonly int UserNameOrPasswordValidationFailure = 12;

        /// <summary>
        /// User validation failure.
        /// </summary>
        public static readonly int UserValidationFailure = 13;

        /// <summary>
        /// User exists.
        /// </summary>
        public static readonly int UserExists = 14;

        /// <summary>
        /// User is not actived.
        /// </summary>
        public static readonly int UserIsNotActived = 15;

        /// <summary>
        /// User is disabled.
        /// </summary>
        public static readonly int UserIsDisabled = 16;

        /// <summary>
        /// User is deleted.
        /// </summary>
        public static readonly int UserIsDeleted = 17;

        /// <summary>
        /// User not found.
        /// </summary>
        public static readonly int UserNotFound = 18;

        /// <summary>
        /// User does not has any role..
        /// </summary>
        public static readonly int UserNotHasInfo = 19;

        /// <summary>
        /// User password validation failure.
        /// </summary>
        public static readonly int PasswordValidationFailure = 20;

        /// <summary>
        /// Role out of range.
        /// </summary>
        public static readonly int RoleOutofRange = 21;

        /// <summary>
        /// No role selected.
        /// </summary>
        public static readonly int NoRoleSelected = 22;

        /// <summary>
        /// Application validation failure.
        /// </summary>
        public static readonly int ApplicationValidationFailure = 23;

        /// <summary>
        /// Unknown sits at int.MaxValue so it never collides with the sequential codes above.
        /// </summary>
        public static readonly int Unknown = int.MaxValue;

        /// <summary>
        /// Private constructor: the class only holds constants.
        /// </summary>
        private ResultCodes()
        {
        }
    }
}
