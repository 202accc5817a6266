namespace JALREVAN.Common
{
    /// <summary>
    /// Type of the shell's UI messenger tokens; Token.Key.MODEL_CHANGE is the one the plug-ins
    /// send.
    /// </summary>
    public enum UIMessageTypes
    {
    }

    /// <summary>
    /// Tab indexes of the shell's main window.
    /// </summary>
    public enum RecorderSettingsWindowTabIndex
    {
        /// <summary>
        /// The Recorder Setting screen, which the other plug-ins go back to.
        /// </summary>
        RtcToolWindowTabIndex = 0
    }
}
