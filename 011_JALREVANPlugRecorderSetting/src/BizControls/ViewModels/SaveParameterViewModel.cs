using System;
using System.IO;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using JALREVAN.Language.LanguageHelper;
using JALREVAN.Plug.RecorderSetting.Msg;

namespace JALREVAN.BizControls.ViewModels
{
    /// <summary>
    /// View model of the save-template dialog: the file to save the shown parameters to. Saving
    /// sends the path on MessengerToken.SaveTemplate, where the Recorder Setting view model writes
    /// the template, and closes the dialog.
    /// </summary>
    public class SaveParameterViewModel : ViewModelBase
    {
        private string _filePath = string.Empty;

        public SaveParameterViewModel()
        {
            BrowseCommand = new RelayCommand(OnBrowseCommand);
            SaveCommand = new RelayCommand<Window>(OnSaveCommand, window => !string.IsNullOrWhiteSpace(FilePath));
        }

        /// <summary>
        /// Path of the .tpl file to write.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    RaisePropertyChanged("FilePath");
                    SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Chooses the file, starting in plug\Template.
        /// </summary>
        public RelayCommand BrowseCommand { get; private set; }

        /// <summary>
        /// Sends FilePath to be saved; the parameter is the dialog to close.
        /// </summary>
        public RelayCommand<Window> SaveCommand { get; private set; }

        private void OnBrowseCommand()
        {
            using (var dialog = new System.Windows.Forms.SaveFileDialog())
            {
                dialog.Title = LanguageReader.GetValue("SaveParameterTemplate");
                dialog.Filter = "File(.tpl)|*.tpl";
                dialog.InitialDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plug\\Template");
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    FilePath = dialog.FileName;
                }
            }
        }

        private void OnSaveCommand(Window window)
        {
            Messenger.Default.Send<string>(FilePath, MessengerToken.SaveTemplate);
            if (window != null)
            {
                window.DialogResult = true;
            }
        }
    }
}
