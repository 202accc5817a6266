namespace JALREVAN.Common
{
    /// <summary>
    /// Messenger tokens shared by the plug-ins and the shell. Messenger matches a token with
    /// Equals, so a token sent here reaches only registrations made with an equal value of the same
    /// type: the int ones equal the bare ints the views register.
    /// </summary>
    public static class Token
    {
        /// <summary>
        /// A tip for the Recorder Setting view to show: a string, or a DialogMessage whose callback
        /// gets the answer. The view registers both on 516.
        /// </summary>
        public const int MessageBox = 516;

        public static class Key
        {
            /// <summary>
            /// Asks the shell to show the plug-in whose menu name is the string sent, e.g.
            /// "RecorderSetting". Push Write Frequency sends its back message on the same value.
            /// </summary>
            public const UIMessageTypes MODEL_CHANGE = (UIMessageTypes)RecorderSettingsWindowTabIndex.RtcToolWindowTabIndex;

            /// <summary>
            /// Tells the Push APN view to re-query its commands' CanExecute (it registers 19).
            /// </summary>
            public const int REFRESH_SELECTEDBUTTONS = 19;
        }
    }
}
