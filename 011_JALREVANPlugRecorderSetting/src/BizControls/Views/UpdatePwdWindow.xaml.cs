using System.Windows;
using JALREVAN.Controls;
using JALREVAN.Language.LanguageHelper;
using JALREVAN.Plug.RecorderSetting.UI.ViewModels;

namespace JALREVAN.BizControls.Views
{
    /// <summary>
    /// The change-password dialog. OK runs ModifyPasswordViewModel.EnterOperation: success closes
    /// the dialog with true, a failure shows its message and keeps the dialog open.
    /// </summary>
    public partial class UpdatePwdWindow : Window
    {
        public UpdatePwdWindow()
        {
            InitializeComponent();
        }

        public void SetDataContext(ModifyPasswordViewModel viewModel)
        {
            DataContext = viewModel;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ModifyPasswordViewModel;
            if (viewModel == null)
            {
                return;
            }
            ModifyPasswordViewModel.ModifyResult result = viewModel.EnterOperation();
            if (result == ModifyPasswordViewModel.ModifyResult.ModifySucces)
            {
                DialogResult = true;
                return;
            }
            // GetErrorMsg gives an empty text where nothing is to be shown (a cancelled question,
            // or the field errors already shown at the inputs).
            string message = ModifyPasswordViewModel.GetErrorMsg(result);
            if (!string.IsNullOrEmpty(message))
            {
                CMessageBox.Show(message, LanguageReader.GetValue("Tip"), CMessageBoxImage.Error);
            }
        }

        private void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ModifyPasswordViewModel;
            if (viewModel != null)
            {
                viewModel.LostFocusOperation();
            }
        }
    }
}
