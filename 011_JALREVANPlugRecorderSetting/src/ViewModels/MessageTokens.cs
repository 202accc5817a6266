using JALREVAN.Common;
using JALREVAN.Plug.RecorderSetting.Msg;

namespace JALREVAN.Plug.RecorderSetting.ViewModels
{
    /// <summary>
    /// The tokens BatchUserSettingViewModel registers and sends; each is the MessengerToken that
    /// RecorderSettingViewModel uses for the same meaning.
    /// </summary>
    public static class MessageTokens
    {
        public const int ChangeLanguage = MessengerToken.Language;

        public const int ShowMessageBox = Token.MessageBox;

        /// <summary>
        /// A user's write status changed (RecorderSettingViewModel's BatchWritingUser).
        /// </summary>
        public const int UpdateWriteUserStatus = MessengerToken.BatchWritingUser;

        /// <summary>
        /// A user was written and joins the written list (BatchWritedUser).
        /// </summary>
        public const int UserReadyToWrite = MessengerToken.BatchWritedUser;

        /// <summary>
        /// The user number sent leaves the unwritten list (RefreshUsersAndReloadWrited).
        /// </summary>
        public const int DeleteUser = MessengerToken.RefreshUsersAndReloadWrited;
    }
}
