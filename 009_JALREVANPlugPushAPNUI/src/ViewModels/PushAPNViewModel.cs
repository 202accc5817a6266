/*
 * Keeps a list of APN settings and the connected recorder devices, and pushes the selected
 * settings to every listed device. APN entries are loaded at construction from a JSON backup in
 * the application's data folder. That backup is rewritten after a delete, or when a true message
 * arrives on the registered token. Devices enter and leave APNDeviceList through USB plug events
 * and an initial device scan. A push turns the selected entries into APNDetailModel objects and
 * writes them to a timestamped XML file for each device. It then hands each file path to
 * RecorderOperation, records per-device success and trims old XML files, while the shared
 * isPushing flag holds back the add and push commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using JALREVAN.Common;
using JALREVAN.Common.Helpers;
using JALREVAN.Common.Models.RecorderData;
using JALREVAN.Controls;
using JALREVAN.Language.LanguageHelper;
using JALREVAN.Plug.PushAPN.UI.Model;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Messaging;

namespace JALREVAN.Plug.PushAPN.UI.ViewModels
{
    public class PushAPNViewModel : ViewModelBase
    {
        /// <summary>
        /// Cached backup path, built on first use from ApnConfigFilePath so the data folder exists
        /// before the path is handed out.
        /// </summary>
        private string _apnInfoBackupFilePath;
        private string ApnInfoBackupFilePath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_apnInfoBackupFilePath))
                {
                    // The file keeps an .xml name but holds the JSON text written by
                    // StoreApnInfoBackup. Its name has no "APN_" part, so ClearBackupFiles never
                    // deletes it.
                    _apnInfoBackupFilePath = Path.Combine(ApnConfigFilePath, "apn_backup.xml");
                }
                return _apnInfoBackupFilePath;
            }
        }
        private string ApnConfigFilePath
        {
            get
            {
                // Recomputed on every access, so a deleted data folder is created again the next
                // time any path here is needed.
                string sApnConfigFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
                if (!Directory.Exists(sApnConfigFilePath))
                {
                    Directory.CreateDirectory(sApnConfigFilePath);
                }
                return sApnConfigFilePath;
            }
        }
        private ApnInfoViewModel _selectedAPNInfo;
        #region main view

        public ObservableCollection<ApnInfoViewModel> APNInfoList { get; private set; }
        public ObservableCollection<APNDeviceViewModel> APNDeviceList { get; private set; }
        public ApnInfoViewModel SelectedAPNInfo
        {
            get
            {
                return _selectedAPNInfo;
            }
            set
            {
                // Reference comparison, so assigning the same instance again raises no change
                // notification.
                if (_selectedAPNInfo != value)
                {
                    _selectedAPNInfo = value;
                    RaisePropertyChanged("SelectedAPNInfo");
                }
            }
        }
        private APNDeviceViewModel _selectedAPNDevice;
        public APNDeviceViewModel SelectedAPNDevice
        {
            get
            {
                return _selectedAPNDevice;
            }
            set
            {
                if (_selectedAPNDevice != value)
                {
                    _selectedAPNDevice = value;
                    RaisePropertyChanged("SelectedAPNDevice");
                }
            }
        }
        public RelayCommand AddNewAPNCommand { get; private set; }
        public RelayCommand PushAPNCommand { get; private set; }
        #endregion

        #region command
        public RelayCommand<object> EditAPNInfoCommand { get; private set; }
        public RelayCommand<object> ShowMoreCommand { get; private set; }
        public RelayCommand<object> DeleteCommand { get; private set; }
        #endregion

        public RelayCommand BackToMainViewCommand { get; private set; }

        public PushAPNViewModel()
        {
            APNInfoList = new ObservableCollection<ApnInfoViewModel>();
            APNDeviceList = new ObservableCollection<APNDeviceViewModel>();
            // The CanExecute callbacks read isPushing and the two lists. Views refresh their
            // enabled state through the REFRESH_SELECTEDBUTTONS message sent when a push ends.
            AddNewAPNCommand = new RelayCommand(OnAddNewAPN, CanAddNewAPN);
            PushAPNCommand = new RelayCommand(OnPushAPN, CanPushAPN);
            EditAPNInfoCommand = new RelayCommand<object>(OnEditAPNInfo);
            ShowMoreCommand = new RelayCommand<object>(OnShowMore);
            DeleteCommand = new RelayCommand<object>(OnDelete);
            BackToMainViewCommand = new RelayCommand(OnBackToMainView);
            // The handler subscribes before the initial scan so a device plugged in meanwhile is
            // not missed. A device reported by both the event and the scan is added only once,
            // because OnDeviceLinked skips serial numbers already listed.
            RecorderOperation.Instance.UsbLinked += new EventHandler<UsbLinkedEventArgs>(OnUsbLinkChanged);
            LoadCurrentDevices();
            // A true payload on this token saves the whole APN list to the backup; false is
            // ignored.
            Messenger.Default.Register<bool>(this, 8, (e) =>
            {
                if (e) StoreApnInfoBackup();
            });
            // The backup loads last, after commands and device lists exist, so restored entries
            // appear in a fully built view model.
            LoadAPNInfoBackup();
        }

        private void OnBackToMainView()
        {
            try
            {
                // Asks the listener on MODEL_CHANGE to switch to the "RecorderSetting" view.
                // Unlike the other handlers, a failure here logs the stack trace rather than the
                // message.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("RecorderSetting", Token.Key.MODEL_CHANGE);
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0} - {1}  error message:{2}", GetType(),MethodBase.GetCurrentMethod().Name,ex.StackTrace));
            }
        }

        private void OnUsbLinkChanged(object sender, UsbLinkedEventArgs e)
        {
            // Statuses other than Plugged and UnPlugged are ignored.
            switch (e.DeviceLinkStatus)
            {
                case DeviceLinkStatus.Plugged:
                    OnDeviceLinked(new DeviceModel { SN = e.SN, ModelName = e.ModelName, ModelNumber=e.ModelNumber });
                    break;
                case DeviceLinkStatus.UnPlugged:
                    OnDeviceUnLinked(e.SN);
                    break;
            }
        }

        private void LoadCurrentDevices()
        {
            // Each known device goes through the same checks as a plug event, including the
            // empty-field and duplicate tests.
            foreach (var device in RecorderOperation.Instance.GetDeviceModels())
            {
                OnDeviceLinked(device);
            }
        }

        private void LoadAPNInfoBackup()
        {
            try
            {
                // A missing, blank or null-deserialized backup leaves the list empty without
                // logging anything.
                if (!File.Exists(ApnInfoBackupFilePath)) return;
                var content = File.ReadAllText(ApnInfoBackupFilePath);
                if (string.IsNullOrWhiteSpace(content)) return;
                // The backup must be a JSON array of APNDetailModel. Null elements are skipped.
                var detailList = JsonHelper.Deserialize<List<APNDetailModel>>(content);
                if (detailList == null) return;
                foreach (var detail in detailList)
                {
                    if (detail==null)
                    {
                        continue;
                    }
                    // Enum.Parse accepts both names and numeric strings. So authtype, saved as an
                    // integer string such as "1", and protocol, saved as an enum name, both
                    // round-trip. A missing or unknown value throws. Loading then stops at that
                    // entry, earlier entries stay in the list, and the error is logged.
                    var newApnInfo = new ApnInfoViewModel
                    {
                        ApnDisplayName = detail.name,
                        Apn = detail.apn,
                        MCC = detail.mcc,
                        MNC = detail.mnc,
                        Proxy = detail.proxy,
                        Port = detail.port,
                        User = detail.user,
                        Password = detail.password,
                        Server = detail.server,
                        MMSC = detail.mmsc,
                        MMSProxy = detail.mmsproxy,
                        MMSPort = detail.mmsport,
                        AuthTypeValue = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), detail.authtype),
                        APNType = string.IsNullOrWhiteSpace(detail.type)?"default":detail.type,
                        APNProtocolValue = (NetProtocol)Enum.Parse(typeof(NetProtocol),detail.protocol),
                        RoamingProtocolValue = (NetProtocol)Enum.Parse(typeof(NetProtocol),detail.roaming_protocol),
                        CarrierEnabled = detail.carrier_enabled == "true" || detail.carrier_enabled == "1",
                        MVNOTypeValue = (MVNOType)Enum.Parse(typeof(MVNOType),detail.mvno_type),
                        MVNOMatchData = detail.mvno_match_data,
                    };
                    // bearer bitmask
                    newApnInfo.SetBearerBitmask(detail.bearer_bitmask);
                    // The enum and flag fields are set in the object initializer before the bearer
                    // bitmask is applied, so each entry is fully populated before it is shown.
                    APNInfoList.Add(newApnInfo);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0} - {1}  error message:{2}", GetType(), MethodBase.GetCurrentMethod().Name, ex.Message));
            }
        }
        #region add new APN

        private void OnAddNewAPN()
        {
            // Naming example: with 3 entries already listed, the new one is called "APN4".
            // Deletions can make this name repeat an existing one.
            var count = APNInfoList.Count();
            var newApnInfo = new ApnInfoViewModel
            {
                ApnDisplayName = "APN" + (count+1),
                MCC = "460",
            };
            // The entry is added to the list before the edit dialog opens, so the dialog edits an
            // item that is already visible. IsEnabled true opens it in editable mode.
            APNInfoList.Add(newApnInfo);
            newApnInfo.IsEnabled = true;
            WindowHelper.Show("EditApnDialog", newApnInfo, LanguageReader.GetValue("Edit"), true);
        }
        #endregion

        #region Push APN
        /// <summary>
        /// Async void because it is a command handler. All exceptions are caught here so none
        /// escape to the dispatcher.
        /// </summary>
        private async void OnPushAPN()
        {
            // Set before the await so CanAddNewAPN and CanPushAPN report false for the whole push.
            // The finally block clears it even when the push throws.
            isPushing = true;
            try
            {
                // Only APN entries with IsSelected are sent, and they go to every device currently
                // listed, not only SelectedAPNDevice.
                await SendAPNInfo(GetApnDetails(true), GetDevices());
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0} - {1}  error message:{2}", GetType(), MethodBase.GetCurrentMethod().Name, ex.Message));
            }
            finally
            {
                isPushing = false;
                Messenger.Default.Send(true, Token.Key.REFRESH_SELECTEDBUTTONS);
            }
        }

        private List<Tuple<string, string>> GetDevices()
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            foreach (var device in APNDeviceList)
            {
                // Snapshot of (serial number, model name) pairs taken before any await. Devices
                // plugged or unplugged during the push do not change the set being pushed.
                result.Add(new Tuple<string, string>(device.SerialNumber, device.Model));
            }
            return result;
        }

        private async Task SendAPNInfo(List<APNDetailModel> info, List<Tuple<string, string>> tupleList)
        {
            // Devices are pushed one after another: each push and its status update finish before
            // the next starts.
            foreach (var tuple in tupleList)
            {
                await PushAPNInfoToTerminal(info, tuple);
            }
        }

        private async Task PushAPNInfoToTerminal(List<APNDetailModel> APNDetails, Tuple<string, string> tuple)
        {
            // Set img name and path. One per each SN
            string imgName = string.Format("APN_{0}.xml", DateTime.Now.ToString("yyyyMMddhhmmssfff"));
            // The file name uses the current time to the millisecond, so each device normally gets
            // its own file even for identical content.
            string imgPath = Path.Combine(ApnConfigFilePath, imgName);
            // If the XML cannot be written, the device push is skipped and the device is marked
            // failed.
            bool isCreated = ConstructAPNInfoToXml(imgPath, APNDetails);
            if (isCreated)
            {
                // The result of RecorderOperation.PushApn replaces isCreated, so the status
                // reflects the device transfer and not just the file write.
                isCreated = await RecorderOperation.Instance.PushApn(tuple.Item1, imgPath);
            }
            UpdatePushStatus(tuple.Item1, isCreated);
            // Runs after every device, not once per push, so the file count stays bounded during
            // long pushes.
            ClearBackupFiles();
        }

        private void ClearBackupFiles()
        {
            if (!Directory.Exists(ApnConfigFilePath))
            {
                return;
            }
            DirectoryInfo backupFileDir = new DirectoryInfo(ApnConfigFilePath);
            // Newest first by last write time, so the counter below keeps the most recent files.
            var files = backupFileDir.GetFiles("*.xml", SearchOption.TopDirectoryOnly).OrderByDescending((t) => t.LastWriteTime);
            int i = 0;
            foreach (var fInPath in files)
            {
                // Only names containing "APN_" (case-sensitive) count. Example: with 13 such
                // files, the 10 newest are skipped and the 3 oldest are deleted.
                if (!fInPath.Name.Contains("APN_")) continue;
                if (i++ < 10) continue;
                FileHelper.DeleteFile(fInPath.FullName);
            }
        }

        private bool ConstructAPNInfoToXml(string filePath, List<APNDetailModel> detailList)
        {
            try
            {
                // A null list returns false, but an empty list still writes a file with an empty
                // apns root and returns true.
                if (detailList == null) return false;
                string APNS_NODE = "apns";         //根节点名称
                string APN_NODE = "apn";          //子节点名称
                XDocument xdoc = new XDocument();   //定义一个XDocument
                //定义根节点
                XElement rootElement = new XElement(APNS_NODE);
                XElement apnElement;
                foreach (var info in detailList)                     //添加多个功能结点
                {
                    apnElement = new XElement(APN_NODE);
                    #region

                    // Attribute names come from the APNDetailModel property names through
                    // GetPropertyName, so renaming a property renames the XML attribute sent to
                    // the device. Null values add no attribute, because SetAttributeValue removes
                    // or skips attributes with a null value.
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.name), info.name);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.apn), info.apn);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.proxy), info.proxy);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.port), info.port);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.user), info.user);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.password), info.password);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.server), info.server);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.mmsc), info.mmsc);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.mmsproxy), info.mmsproxy);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.mmsport), info.mmsport);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.mcc), info.mcc);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.mnc), info.mnc);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.authtype), info.authtype);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.type), info.type);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.protocol), info.protocol);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.roaming_protocol), info.roaming_protocol);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.carrier_enabled), info.carrier_enabled);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.bearer_bitmask), info.bearer_bitmask);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.mvno_type), info.mvno_type);
                    apnElement.SetAttributeValue(GetPropertyName<APNDetailModel>(u => u.mvno_match_data), info.mvno_match_data);
                    #endregion
                    rootElement.Add(apnElement);
                }
                xdoc.Add(rootElement);  //添加根节点
                // Save overwrites any file already at filePath. Any exception, including I/O
                // errors, is logged and turned into a false result.
                xdoc.Save(filePath);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0} - {1}  error message:{2}", GetType(), MethodBase.GetCurrentMethod().Name, ex.Message));
            }
            return false;
        }

        /// <summary>
        /// The lambda body must be a direct member access such as u =&gt; u.name. Any other
        /// expression makes the cast throw InvalidCastException. Example: u =&gt;
        /// u.roaming_protocol yields "roaming_protocol".
        /// </summary>
        public string GetPropertyName<T>(System.Linq.Expressions.Expression<Func<T, string>> expr)
        {
            var member = (System.Linq.Expressions.MemberExpression)expr.Body;
            var property = member.Member;
            return property.Name;
        }
        #endregion
        #region
        private void UpdatePushStatus(string sn, bool bSuccess)
        {
            // Matches by serial number. A device unplugged before its push finished is no longer
            // listed, so its status is silently dropped.
            var device = APNDeviceList.FirstOrDefault((d) => d.SerialNumber == sn);
            if (device == null) return;
            device.IsPushSuccess = bSuccess;
        }
        #endregion

        #region edit APN Info
        private void OnEditAPNInfo(object obj)
        {
            // The command parameter must be an ApnInfoViewModel; anything else is ignored. Editing
            // changes the item in place, and the list is not saved here.
            if (obj == null) return;
            ApnInfoViewModel vo = obj as ApnInfoViewModel;
            if (vo == null) return;
            vo.IsEnabled = true;
            WindowHelper.Show("EditApnDialog", vo, LanguageReader.GetValue("Edit"), true);
        }
        #endregion

        private void OnShowMore(object obj)
        {
            if (obj == null) return;
            ApnInfoViewModel vo = obj as ApnInfoViewModel;
            if (vo == null) return;
            // The same dialog in read-only mode: IsEnabled false and the final argument false.
            vo.IsEnabled = false;
            WindowHelper.Show("EditApnDialog", vo, LanguageReader.GetValue("ShowDetail"), false);
        }

        private void OnDelete(object obj)
        {
            if (obj == null) return;
            ApnInfoViewModel vo = obj as ApnInfoViewModel;
            if (vo == null) return;
            // Nothing is removed or saved unless the user confirms.
            if (CMessageBox.Show(LanguageReader.GetValue("IsDelete"), LanguageReader.GetValue("Delete"), CMessageBoxButton.OKCancel) == CMessageBoxResult.Cancel) return;
            // Matches by reference, so the chosen entry is the one removed even when Apn values
            // are duplicated.
            var toDelete = APNInfoList.FirstOrDefault(d => ReferenceEquals(d, vo));
            if (toDelete != null)
            {
                APNInfoList.Remove(toDelete);
            }
            // Saves even when no matching entry was found. The backup is rewritten with every
            // remaining entry, selected or not.
            StoreApnInfoBackup();
        }

        private void StoreApnInfoBackup()
        {
            try
            {
                // false means every entry is saved, not only the ones selected for pushing.
                var info = GetApnDetails(false);
                if (!Directory.Exists(ApnConfigFilePath))
                {
                    Directory.CreateDirectory(ApnConfigFilePath);
                }
                // The JSON is fully written to a temp file before being copied over the backup. A
                // failure while serializing or writing leaves the previous backup unchanged.
                var tempFilePath = Path.GetTempFileName();
                var result = JsonHelper.Serialize<List<APNDetailModel>>(info);
                File.WriteAllText(tempFilePath, result);
                if (File.Exists(tempFilePath))
                {
                    // The copy overwrites the existing backup. The temp file is deleted only after
                    // the copy succeeds.
                    File.Copy(tempFilePath, ApnInfoBackupFilePath, true);
                    File.Delete(tempFilePath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("{0} - {1}  error message:{2}", GetType(), MethodBase.GetCurrentMethod().Name, ex.Message));
            }
        }

        private List<APNDetailModel> GetApnDetails(bool onlySelected)
        {
            List<APNDetailModel> result = new List<APNDetailModel>();
            foreach (var item in APNInfoList)
            {
                // Filter shared by push (true) and backup (false).
                if (onlySelected && !item.IsSelected) continue;
                result.Add(new APNDetailModel
                {
                    name = item.ApnDisplayName,
                    apn = item.Apn,
                    mcc = item.MCC,
                    mnc = item.MNC,
                    proxy = item.Proxy,
                    port = item.Port,
                    user = item.User,
                    password = item.Password,
                    server = item.Server,
                    mmsc = item.MMSC,
                    mmsproxy = item.MMSProxy,
                    mmsport = item.MMSPort,
                    authtype = ((int)item.AuthTypeValue).ToString(),
                    type = string.IsNullOrWhiteSpace(item.APNType)?"default":item.APNType,
                    protocol = item.APNProtocolValue.ToString(),
                    roaming_protocol = item.RoamingProtocolValue.ToString(),
                    carrier_enabled = item.CarrierEnabled.ToString().ToLower(),
                    bearer_bitmask = item.CombineBearerBitmask(),
                    mvno_type = item.MVNOTypeValue.ToString(), 
                    mvno_match_data = item.MVNOMatchData
                }
                );
            }
            return result;
        }

        #region recorder message event handler
        private void OnDeviceLinked(DeviceModel device)
        {
            // A device missing its serial, model name or model number is never listed, so it can
            // never receive a push.
            if (string.IsNullOrWhiteSpace(device.SN) ||
                string.IsNullOrWhiteSpace(device.ModelName) ||
                string.IsNullOrWhiteSpace(device.ModelNumber))
            {
                return;
            }
            if (!isSupportDevice(device.ModelNumber)) return;
            // The duplicate check runs before the dispatcher call. The Add itself is marshalled
            // synchronously to the UI thread, because the collection is bound to the view and the
            // plug event may arrive on another thread.
            var foundItem = APNDeviceList.FirstOrDefault(t => t.SerialNumber == device.SN);
            if (foundItem != null) return;
            Application.Current.Dispatcher.Invoke(() =>
            {
                APNDeviceList.Add(new APNDeviceViewModel
                {
                    SerialNumber = device.SN,
                    Model = device.ModelName
                });
            });
        }

        private bool isSupportDevice(string modelName)
        {
            return true;
        }

        /// <summary>
        /// Removal is queued with BeginInvoke, so the device may remain listed briefly after this
        /// method returns.
        /// </summary>
        private void OnDeviceUnLinked(string sn)
        {
            var model = APNDeviceList.FirstOrDefault(d => d.SerialNumber == sn);
            if (model != null)
                Application.Current.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        APNDeviceList.Remove(model);
                    })
                );
        }
        #endregion

        #region mediaplayer button status changed
        /// <summary>
        /// Set only by OnPushAPN for the duration of a push, and read by both command guards.
        /// </summary>
        private bool isPushing;
        private bool CanAddNewAPN()
        {
            return !isPushing;
        }
        private bool CanPushAPN()
        {
            // Pushing needs at least one listed device and at least one selected APN entry, and no
            // push already running.
            if (APNDeviceList.Count > 0
                && APNInfoList.FirstOrDefault(t => t.IsSelected) != null)
            {
                return !isPushing;
            }
            return false;
        }
        #endregion

        private int ConvertEnumStringToInt<T>(string strValue)
        {
            try
            {
                return Convert.ToInt32((T)Enum.Parse(typeof(T), strValue));
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
