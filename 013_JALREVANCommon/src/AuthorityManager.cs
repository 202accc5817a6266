using JALREVAN.Config;

namespace JALREVAN.Common
{
    /// <summary>
    /// The workstation account signed in and its password.
    /// </summary>
    public class AuthorityManager
    {
        private static readonly AuthorityManager instance = new AuthorityManager();

        public static AuthorityManager Instance
        {
            get { return instance; }
        }

        private AuthorityManager()
        {
            CurrentSysAccount = string.Empty;
        }

        /// <summary>
        /// "Admin" or "User", set by the shell when the user signs in; empty before that.
        /// </summary>
        public string CurrentSysAccount { get; set; }

        /// <summary>
        /// The current account's password, kept in the program's config file under the key
        /// "&lt;account&gt;Password" (AdminPassword, UserPassword), so a changed password is the one
        /// the next start signs in with. Empty when none is stored.
        /// </summary>
        public string SysPassword
        {
            get
            {
                return AppConfigManager.GetValue(PasswordKey);
            }
            set
            {
                // Remove then add works whether or not the key is there yet.
                AppConfigManager.RemoveValue(PasswordKey);
                AppConfigManager.AddValue(PasswordKey, value ?? string.Empty);
            }
        }

        private string PasswordKey
        {
            get { return CurrentSysAccount + "Password"; }
        }
    }
}
