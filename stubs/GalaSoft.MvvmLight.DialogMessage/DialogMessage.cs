// Stand-in for GalaSoft.MvvmLight.Messaging.DialogMessage of MVVM Light (absent from the net45 build of
// MvvmLightLibs 5.4.1.1 that net48 projects get), with the members the Recorder Setting plug-in calls:
// a text for a message box, its icon, and a callback that receives the button the user chose.
using System;
using System.Windows;

namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// Asks whoever registered for it to show a message box with Content; a receiver that asks a
    /// question passes the user's answer to ProcessCallback.
    /// </summary>
    public class DialogMessage : GenericMessage<string>
    {
        /// <summary>
        /// Called with the user's answer; null when the sender awaits none.
        /// </summary>
        private readonly Action<MessageBoxResult> _callback;

        public DialogMessage(string content, Action<MessageBoxResult> callback)
            : base(content)
        {
            _callback = callback;
        }

        /// <summary>
        /// The icon to show, which also tells a plain tip (Information, Warning, Error) from a
        /// question.
        /// </summary>
        public MessageBoxImage Icon { get; set; }

        /// <summary>
        /// Hands the user's answer to the sender's callback, if it gave one.
        /// </summary>
        public void ProcessCallback(MessageBoxResult result)
        {
            if (_callback != null)
            {
                _callback(result);
            }
        }
    }
}
