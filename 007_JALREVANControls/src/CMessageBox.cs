using System.Windows;

namespace JALREVAN.Controls
{
    /// <summary>
    /// The buttons a <see cref="CMessageBox"/> shows.
    /// </summary>
    public enum CMessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        OkCancel = OKCancel,
        YesNo = 2
    }

    /// <summary>
    /// The button the user chose in a <see cref="CMessageBox"/>.
    /// </summary>
    public enum CMessageBoxResult
    {
        OK = 0,
        Cancel = 1,
        Yes = 2,
        No = 3
    }

    /// <summary>
    /// The icon a <see cref="CMessageBox"/> shows beside its text.
    /// </summary>
    public enum CMessageBoxImage
    {
        None = 0,
        Info = 1,
        Information = Info,
        Question = 2,
        Warning = 3,
        Error = 4
    }

    /// <summary>
    /// Modal message box of the application, shown over the main window.
    /// </summary>
    public static class CMessageBox
    {
        /// <summary>
        /// Shows a message with an OK button.
        /// </summary>
        public static CMessageBoxResult Show(string messageBoxText, string caption, CMessageBoxImage icon)
        {
            return Show(messageBoxText, caption, CMessageBoxButton.OK, icon);
        }

        /// <summary>
        /// Shows a message with the given buttons and no icon.
        /// </summary>
        public static CMessageBoxResult Show(string messageBoxText, string caption, CMessageBoxButton button)
        {
            return Show(messageBoxText, caption, button, CMessageBoxImage.None);
        }

        /// <summary>
        /// Shows a message with the given buttons and icon and returns the button chosen. Closing
        /// the box without a button gives Cancel (No for YesNo, OK when OK is the only button).
        /// </summary>
        public static CMessageBoxResult Show(string messageBoxText, string caption, CMessageBoxButton button, CMessageBoxImage icon)
        {
            Application app = Application.Current;
            // A window belongs to the UI thread; callers on a worker thread are handed over to it.
            if (app != null && !app.Dispatcher.CheckAccess())
            {
                return app.Dispatcher.Invoke(() => Show(messageBoxText, caption, button, icon));
            }

            var window = new CMessageBoxWindow(messageBoxText, caption, button, icon);
            Window owner = app != null ? app.MainWindow : null;
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            window.ShowDialog();
            return window.Result;
        }
    }
}
