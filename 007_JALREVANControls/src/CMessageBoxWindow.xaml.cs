/*
 * Shows a modal message with a caption, a text, an optional system icon and one or two buttons,
 * and reports the user's choice through Result. The constructor fills in the view, labels the
 * buttons through the language resources and presets Result to the answer for closing without the
 * first button. okButton_Click then overwrites Result and closes the window, so Result is read
 * after the window has closed.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JALREVAN.Controls
{
    /// <summary>
    /// The dialog window behind <see cref="CMessageBox"/>.
    /// </summary>
    public partial class CMessageBoxWindow : Window
    {
        private readonly CMessageBoxButton _button;

        public CMessageBoxWindow(string messageBoxText, string caption, CMessageBoxButton button, CMessageBoxImage icon)
        {
            InitializeComponent();
            _button = button;
            Title = caption;
            messageText.Text = messageBoxText;
            iconImage.Source = GetIconSource(icon);
            // GetIconSource returns null for any value without a system icon, and collapsing the
            // image then keeps an empty space out of the layout.
            iconImage.Visibility = iconImage.Source == null ? Visibility.Collapsed : Visibility.Visible;

            bool yesNo = button == CMessageBoxButton.YesNo;
            // Button texts come from the loaded language resources; the key itself stands in when
            // no language is loaded.
            okButton.Content = GetText(yesNo ? "Yes" : "OK");
            cancelButton.Content = GetText(yesNo ? "No" : "Cancel");
            // Only the OK set hides the second button; any other set shows both buttons.
            cancelButton.Visibility = button == CMessageBoxButton.OK ? Visibility.Collapsed : Visibility.Visible;

            // The result when the window is closed without the first button.
            if (button == CMessageBoxButton.OK)
            {
                Result = CMessageBoxResult.OK;
            }
            else
            {
                Result = yesNo ? CMessageBoxResult.No : CMessageBoxResult.Cancel;
            }
        }

        /// <summary>
        /// The button the user chose.
        /// </summary>
        public CMessageBoxResult Result { get; private set; }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // For example, YesNo gives Yes, and any other set gives OK.
            Result = _button == CMessageBoxButton.YesNo ? CMessageBoxResult.Yes : CMessageBoxResult.OK;
            Close();
        }

        private string GetText(string key)
        {
            // A missing resource or one that is not a string leaves the key itself, e.g. "Cancel",
            // as the button text.
            return TryFindResource(key) as string ?? key;
        }

        private static ImageSource GetIconSource(CMessageBoxImage icon)
        {
            Icon systemIcon;
            switch (icon)
            {
                case CMessageBoxImage.Info:
                    systemIcon = SystemIcons.Information;
                    break;
                case CMessageBoxImage.Question:
                    systemIcon = SystemIcons.Question;
                    break;
                case CMessageBoxImage.Warning:
                    systemIcon = SystemIcons.Warning;
                    break;
                case CMessageBoxImage.Error:
                    systemIcon = SystemIcons.Error;
                    break;
                default:
                    return null;
            }
            // Int32Rect.Empty takes the whole icon, turning the Win32 icon handle into a WPF
            // bitmap.
            return Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
