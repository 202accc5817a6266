using JALREVAN.Common;

namespace JALREVAN.Plug.RecorderSetting.Msg
{
    /// <summary>
    /// Messenger tokens of the Recorder Setting screen. Messenger matches a token with Equals, so
    /// each one is the value (and type) its receiver registers: the views register bare ints, 010
    /// sends RcChangedTypes and the shell awaits Token.Key.MODEL_CHANGE.
    /// </summary>
    public static class MessengerToken
    {
        /// <summary>
        /// The language changed (the culture name, e.g. "zh-CN", is sent); the shell sends it.
        /// </summary>
        public const int Language = 4;

        /// <summary>
        /// Shows (true) or hides (false) the loading overlay of RecorderSettingView.
        /// </summary>
        public const int IsProgmaming = 513;

        /// <summary>
        /// Opens the change-password dialog (true is sent); the shell's menu sends it.
        /// </summary>
        public const int ModifyPassword = 514;

        /// <summary>
        /// The path chosen in the save-template dialog.
        /// </summary>
        public const int SaveTemplate = 515;

        /// <summary>
        /// Shows the batch user view (true) in place of the recorder's user parameters (false).
        /// </summary>
        public const int EnableBulkPush = 518;

        /// <summary>
        /// A batch user is being written (its WriteStatus is Writing).
        /// </summary>
        public const int BatchWritingUser = 519;

        /// <summary>
        /// A batch user was written to a recorder: it joins the written list.
        /// </summary>
        public const int BatchWritedUser = 520;

        /// <summary>
        /// Clears the recorder list's selection (true) or selects its first entry (false).
        /// </summary>
        public const int NotificationSelectAll = 521;

        /// <summary>
        /// The recorder list's selection changed; RecorderSettingView sends it.
        /// </summary>
        public const int DeviceSelected = 522;

        /// <summary>
        /// The recorder a batch user was written to was unplugged: the user number is sent and the
        /// user leaves the unwritten list.
        /// </summary>
        public const int RefreshUsersAndReloadWrited = 523;

        /// <summary>
        /// The status tip to show: "DiskMode", "ReadFaild", "NoDevices", "CheckFaild" or
        /// "NoSupportConfigVersion".
        /// </summary>
        public const int TipInfoHandle = 525;

        /// <summary>
        /// The selected recorder's apps may have changed: the app manager reloads its list.
        /// </summary>
        public const int AppInfoChanged = 528;

        /// <summary>
        /// The officer info of the recorder whose serial number is sent was written (010 sends it).
        /// </summary>
        public const RcChangedTypes RefreshUserModel = RcChangedTypes.RC_USER_INFO_CHANGED;

        /// <summary>
        /// Asks the shell to show the plug-in whose menu name is sent.
        /// </summary>
        public const UIMessageTypes SwitchToPush = Token.Key.MODEL_CHANGE;
    }
}
