using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JALREVAN.Common;
using JALREVAN.Controls;
using JALREVAN.Language.LanguageHelper;

namespace BWC
{
    /// <summary>
    /// Signs in as Admin or User: the password must be the one stored for that account
    /// (AuthorityManager.SysPassword), which then opens the recorders.
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow(string language)
        {
            InitializeComponent();
            languageBox.SelectedItem = languageBox.Items.Cast<ComboBoxItem>().FirstOrDefault(i => (string)i.Tag == language);
        }

        /// <summary>
        /// The culture name chosen, e.g. "zh-CN".
        /// </summary>
        public string CultureName
        {
            get { return (string)((ComboBoxItem)languageBox.SelectedItem).Tag; }
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            AuthorityManager.Instance.CurrentSysAccount = (string)((ComboBoxItem)accountBox.SelectedItem).Tag;
            if (passwordBox.Password != AuthorityManager.Instance.SysPassword)
            {
                CMessageBox.Show(LanguageReader.GetValue("LoginPasswordError"), LanguageReader.GetValue("Tip"), CMessageBoxImage.Error);
                return;
            }
            DialogResult = true;
        }
    }
}
