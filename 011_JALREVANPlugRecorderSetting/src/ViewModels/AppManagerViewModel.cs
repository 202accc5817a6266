/*
 * Lists, installs and uninstalls APK packages on the device that is currently selected in the
 * recorder settings view model, and exposes them to a view through commands and a bound
 * collection. Each action first looks up that device through the service locator and then awaits
 * the device's install, uninstall or list method. Install and uninstall both finish by reloading
 * the list, and the reload recomputes the paging counters at five items per page. A messenger
 * handler on token 528 lets other code ask for a reload, and Cleanup removes it.
 */
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.ServiceLocation;
using JALREVAN.Common;
using JALREVAN.Common.Models.RecorderData;
using JALREVAN.Controls;
using JALREVAN.Language.LanguageHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace JALREVAN.Plug.RecorderSetting.ViewModels
{
    public class AppManagerViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Set while an uninstall is running. CanUnInstall and the early return in
        /// OnUnInstallAppCommandAsync both read it, so a second request cannot start a parallel
        /// uninstall.
        /// </summary>
        private bool bUninstalling = false;
        public System.Collections.ObjectModel.ObservableCollection<JALREVAN.Common.Models.RecorderData.APKInfo> ApkList { get; set; }

        private int _currentPage = 1;
        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    RaisePropertyChanged("CurrentPage");
                }
            }
        }

        private int _totalPage = 1;
        public int TotalPage
        {
            get { return _totalPage; }
            set
            {
                if (_totalPage != value)
                {
                    _totalPage = value;
                    RaisePropertyChanged("TotalPage");
                }
            }
        }

        private int _totalCount = 1;
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    RaisePropertyChanged("TotalCount");
                }
            }
        }

        private int _showPageListCount = 5;
        public int ShowPageListCount
        {
            get { return _showPageListCount; }
            set
            {
                if (_showPageListCount != value)
                {
                    _showPageListCount = value;
                    RaisePropertyChanged("ShowPageListCount");
                }
            }
        }

        public RelayCommand InstallAppCommand { get; private set; }
        public RelayCommand LoadAppCommand { get; private set; }
        public RelayCommand<object> UnInstallCommand { get; private set; }

        public AppManagerViewModel()
        {
            ApkList = new System.Collections.ObjectModel.ObservableCollection<JALREVAN.Common.Models.RecorderData.APKInfo>();
            this.InstallAppCommand = new RelayCommand(async () => await this.OnInstallAppCommandAsync());
            this.LoadAppCommand = new RelayCommand(async () => await OnLoadAppCommandAsync());
            this.UnInstallCommand = new RelayCommand<object>(async (obj) => await OnUnInstallAppCommandAsync(obj), CanUnInstall);
            // Any string sent on token 528 triggers a reload. The message content itself is
            // ignored.
            Messenger.Default.Register<string>(this, 528, async (e) => await OnLoadAppCommandAsync());
        }

        private async System.Threading.Tasks.Task OnInstallAppCommandAsync()
        {
            JALREVAN.Common.Models.RecorderData.DeviceModel deviceModel = GetCurrentDeviceModel();
            // With no selected device the command does nothing and shows no message.
            if (deviceModel == null)
            {
                return;
            }
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = LanguageReader.GetValue("ChooseFile");
                dialog.Filter = "File(.apk)|*.apk";
                string filePath = string.Empty;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    filePath = dialog.FileName;
                }
                else
                {
                    // Cancelling the dialog returns before the busy messages on token 513 are
                    // sent.
                    return;
                }

                try
                {
                    // Sends true on token 513 before the install and false in the finally block,
                    // so listeners always receive the matching pair, even when the install throws.
                    Messenger.Default.Send(true, 513);
                    int installApkResult = await deviceModel.InstallApkAsync(filePath);
                    // Reloads before showing the result box, so the list shows the device's state
                    // whether the install succeeded or failed.
                    await OnLoadAppCommandAsync();
                    // Only a result of 0 counts as success. For any other value the text is chosen
                    // from the device's OperationStatus, and any status not listed falls back to
                    // the generic failure text.
                    if (installApkResult == 0)
                    {
                        CMessageBox.Show(LanguageReader.GetValue("InstallSuccess"), LanguageReader.GetValue("Tip"), CMessageBoxImage.Information);
                    }
                    else
                    {
                        string message;

                        switch (deviceModel.OperationStatus)
                        {
                            case OperationStatus.InstallFailedConflictBtwHHSAndPoC:
                                message = LanguageReader.GetValue("InstallFailedConflictBtwHHSAndPoC");
                                break;
                            case OperationStatus.InstallFailedConflictBtwPoCAndHHS:
                                message = LanguageReader.GetValue("InstallFailedConflictBtwPoCAndHHS");
                                break;
                            case OperationStatus.InstallFailedConflictBtwHHSAndRecord:
                                message = LanguageReader.GetValue("InstallFailedConflictBtwHHSAndRecord");
                                break;
                            case OperationStatus.InstallFailedConflictBtwRecordAndHHS:
                                message = LanguageReader.GetValue("InstallFailedConflictBtwRecordAndHHS");
                                break;
                            default:
                                message = LanguageReader.GetValue("InstallFailed");
                                break;
                        }

                        CMessageBox.Show(message, LanguageReader.GetValue("Tip"), CMessageBoxImage.Warning);
                        LogHelper.Error(string.Format("application {0} install failed, error code ={1} message={2}", filePath, installApkResult, message));
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Error(e.ToString());
                    CMessageBox.Show(LanguageReader.GetValue("InstallFailed"), LanguageReader.GetValue("Tip"), CMessageBoxImage.Warning);
                }
                finally
                {
                    Messenger.Default.Send(false, 513);
                }
            }
        }

        private async System.Threading.Tasks.Task OnUnInstallAppCommandAsync(object obj)
        {
            if (obj == null || bUninstalling)
            {
                return;
            }
            // Set before the cast and device checks, so each early return below has to clear it
            // again or uninstalling would stay blocked.
            bUninstalling = true;
            JALREVAN.Common.Models.RecorderData.APKInfo apk = obj as JALREVAN.Common.Models.RecorderData.APKInfo;
            if (apk == null)
            {
                bUninstalling = false;
                return;
            }
            JALREVAN.Common.Models.RecorderData.DeviceModel deviceModel = GetCurrentDeviceModel();
            if (deviceModel == null)
            {
                bUninstalling = false;
                return;
            }

            // The confirmation is shown outside the try block. Answering No skips the uninstall,
            // and the finally block still clears the flag.
            CMessageBoxResult messageBoxResult = CMessageBox.Show(string.Format(LanguageReader.GetValue("UninstallApkConfirmation"), apk.ApkName), LanguageReader.GetValue("Tip"), CMessageBoxButton.YesNo, CMessageBoxImage.None);
            try
            {
                if (messageBoxResult == CMessageBoxResult.Yes)
                {
                    // The returned flag is not used. The reload that follows is what shows whether
                    // the package is gone.
                    bool result = await deviceModel.UnInstallApkAsync(apk);
                    await OnLoadAppCommandAsync();
                }
            }
            catch (Exception e)
            {
                // Errors are only logged. Unlike install, no message box is shown.
                LogHelper.Error(e.ToString());
            }
            finally
            {
                bUninstalling = false;
            }
        }

        private bool CanUnInstall(object arg)
        {
            return !bUninstalling;
        }

        private async System.Threading.Tasks.Task OnLoadAppCommandAsync()
        {
            JALREVAN.Common.Models.RecorderData.DeviceModel deviceModel = GetCurrentDeviceModel();
            if (deviceModel == null)
            {
                return;
            }
            // A SeqNum of 0 makes the method return before the clear, so the current list and
            // counters stay as they were.
            if (deviceModel.SeqNum == 0)
            {
                return;
            }
            // Cleared before the await, so the bound list is empty while the device query runs.
            ApkList.Clear();
            IList<APKInfo> apkList = await deviceModel.GetApkListAsync();
            // A null result leaves the list empty and sets every counter to 0.
            if (apkList == null)
            {
                CurrentPage = 0;
                TotalCount = 0;
                TotalPage = 0;

                return;
            }
            apkList.ToList().ForEach(this.ApkList.Add);
            // The setters only raise a change when the value differs. Setting the counters to 0
            // first forces notifications even when the reload produces the same numbers; for
            // example, reloading 12 items raises 12→0→12.
            CurrentPage = 0;
            TotalCount = 0;
            TotalPage = 0;

            CurrentPage = 1;
            TotalCount = ApkList.Count;
            // Ceiling division with a page size of 5: 12 items give 2 + 1 = 3 pages, 10 items give
            // 2, and 0 items give 0.
            TotalPage = TotalCount / 5 + (TotalCount % 5 == 0 ? 0 : 1);
        }

        private JALREVAN.Common.Models.RecorderData.DeviceModel GetCurrentDeviceModel()
        {
            // Relies on RecorderSettingViewModel being registered with the service locator. A null
            // instance is reported to the callers as no device.
            RecorderSettingViewModel vm = ServiceLocator.Current.GetInstance<RecorderSettingViewModel>();
            if (vm == null)
            {
                return null;
            }
            return vm.CurrentDeviceModel;
        }

        #region ViewModel 管理
        public override void Cleanup()
        {
            base.Cleanup();
            // Removes the token 528 handler, so an instance that has been cleaned up no longer
            // reloads when that message is sent.
            Messenger.Default.Unregister<string>(this, 528);
        }
        #endregion
    }
}
