/*
 * Code-behind for the APN edit window. Confirm runs the field checks, and a check box switches
 * between masked and plain password boxes. The window is resized to fit the collapsed or expanded
 * detail section. When a window opened in edit mode closes, it sends true on messenger token 8.
 */
using System;
using System.Windows;
using JALREVAN.Controls;
using JALREVAN.Language.LanguageHelper;
using GalaSoft.MvvmLight.Messaging;
using System.Text.RegularExpressions;

namespace JALREVAN.Plug.PushAPN.UI.Views
{
    /// <summary>
    /// EditApnDialog.xaml 的交互逻辑
    /// </summary>
    public partial class EditApnDialog : Window
    {
        /// <summary>
        /// Only recipients registered with this same token value receive the message.
        /// </summary>
        private const int AutoSelectCurrentItemToken = 8;

        public EditApnDialog()
        {
            InitializeComponent();
            this.Closed += EditApnDialog_Closed;
        }

        private void EditApnDialog_Closed(object sender, EventArgs e)
        {
            // The Tag comes from WindowHelper.Show. Closed fires for Confirm, Cancel and the
            // title-bar close alike, so an edit window sends the message however it was closed.
            if (this.Tag != null && this.Tag.ToString().ToLower() == "edit")
            {
                Messenger.Default.Send(true, AutoSelectCurrentItemToken);
            }
        }

        /// <summary>
        /// Matches exactly three digits, or a string made only of form-feed, newline,
        /// carriage-return or vertical-tab characters, including the empty string. For example,
        /// "460" passes and "46" fails.
        /// </summary>
        private const string MCCMatchPatten = "^(\\d{3})$|^([\\f\\n\\r\\v]){0,}$";
        /// <summary>
        /// Matches two or three digits, so "01" and "001" pass and "1" fails. It also accepts the
        /// same blank strings as the MCC pattern.
        /// </summary>
        private const string MNCMatchPatten = "^(\\d{2,3})$|^([\\f\\n\\r\\v]){0,}$";

        /// <summary>
        /// Checks run in order: the name, APN, MCC and MNC must be non-empty, then the MCC and MNC
        /// formats are tested. Because of &amp;&amp;, a message box appears only when a check
        /// fails. Cancel focuses that field and stops. OK moves on to the next check, so the window
        /// closes once every failed check has been answered with OK.
        /// </summary>
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            //检查各控件的内容
            if (string.IsNullOrWhiteSpace(this.tbxApnDisplayName.Text) && CMessageBox.Show(string.Format(LanguageReader.GetValue("ValueCannotBeEmpty"), LanguageReader.GetValue("ApnDisplayName")), LanguageReader.GetValue("Tip"), CMessageBoxButton.OKCancel) == CMessageBoxResult.Cancel)
            {
                this.tbxApnDisplayName.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(this.tbxApn.Text) && CMessageBox.Show(string.Format(LanguageReader.GetValue("ValueCannotBeEmpty"), LanguageReader.GetValue("Apn")), LanguageReader.GetValue("Tip"), CMessageBoxButton.OKCancel) == CMessageBoxResult.Cancel)
            {
                this.tbxApn.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(this.tbxMCC.Text) && CMessageBox.Show(string.Format(LanguageReader.GetValue("ValueCannotBeEmpty"), LanguageReader.GetValue("MCC")), LanguageReader.GetValue("Tip"), CMessageBoxButton.OKCancel) == CMessageBoxResult.Cancel)
            {
                this.tbxMCC.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(this.tbxMNC.Text) && CMessageBox.Show(string.Format(LanguageReader.GetValue("ValueCannotBeEmpty"), LanguageReader.GetValue("MNC")), LanguageReader.GetValue("Tip"), CMessageBoxButton.OKCancel) == CMessageBoxResult.Cancel)
            {
                this.tbxMNC.Focus();
                return;
            }

            // An empty MCC reaches this point only after OK was chosen above. The pattern's blank
            // alternative then lets it pass without a second prompt.
            if (!Regex.IsMatch(this.tbxMCC.Text, MCCMatchPatten) && CMessageBox.Show(LanguageReader.GetValue("MCCIncorrectformat"), LanguageReader.GetValue("Tip"), CMessageBoxButton.OKCancel) == CMessageBoxResult.Cancel)
            {
                this.tbxMCC.Focus();
                return;
            }
            if (!Regex.IsMatch(this.tbxMNC.Text, MNCMatchPatten) && CMessageBox.Show(LanguageReader.GetValue("MNCIncorrectformat"), LanguageReader.GetValue("Tip"), CMessageBoxButton.OKCancel) == CMessageBoxResult.Cancel)
            {
                this.tbxMNC.Focus();
                return;
            }
            
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Remembers which password box was chosen, so ChangeWindowSize can restore it when the
        /// detail section is expanded again.
        /// </summary>
        private bool passwordChecked { get; set; } = false;
        private void CheckedEvent(object sender, RoutedEventArgs e)
        {
            passwordChecked = true;
            // Only one of the two password controls is visible at a time; the checked state shows
            // tbxPassword.
            this.pbxPassword.Visibility = Visibility.Collapsed;
            this.tbxPassword.Visibility = Visibility.Visible; 
        }

        private void UnCheckedEvent(object sender, RoutedEventArgs e)
        {
            passwordChecked = false;
            this.pbxPassword.Visibility = Visibility.Visible;
            this.tbxPassword.Visibility = Visibility.Collapsed;
        }

        private void ToggleButton_ShowMore_Click(object sender, RoutedEventArgs e)
        {
            ChangeWindowSize();
        }

        /// <summary>
        /// Running on Activated applies the toggle's current state when the window first appears
        /// and each time it regains focus.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            ChangeWindowSize();
        }

        /// <summary>
        /// 根据“显示更多信息”控件的状态改变窗口的大小
        /// </summary>
        private void ChangeWindowSize()
        {
            // 未选中则收起
            if (toggleButton_ShowMore.IsChecked == false)
            {
                // At the collapsed height of 460 both password controls are hidden. A null
                // IsChecked is not equal to false, so it takes the expanded branch at 750.
                this.Height = 460;
                // 密码控件额外判断
                pbxPassword.Visibility = Visibility.Collapsed;
                tbxPassword.Visibility = Visibility.Collapsed;
            }
            else // 展开
            {
                this.Height = 750;
                // 密码控件额外判断
                pbxPassword.Visibility = passwordChecked ? Visibility.Collapsed : Visibility.Visible;
                tbxPassword.Visibility = passwordChecked ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
