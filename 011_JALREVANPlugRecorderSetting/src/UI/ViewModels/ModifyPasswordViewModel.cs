/*
 * Drives a password-change form for a "User" and an "Admin" system account and applies the change
 * to recorder devices. One bound model, PasswordInfo, holds the visible entries, and two private
 * buffers keep the entries of the account not on screen. The mode commands swap the entries
 * between the model and the buffers. EnterOperation validates the model and routes to the admin or
 * the normal-user routine according to the logged-in account and IsEnable. Results come back as
 * ModifyResult values, and GetErrorMsg turns them into localized text; some failures also post a
 * dialog through Messenger with token 516.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using JALREVAN.Common;
using JALREVAN.Common.Models.RecorderData;
using JALREVAN.Language.LanguageHelper;
using System;
using System.Linq;
using System.Windows;

namespace JALREVAN.Plug.RecorderSetting.UI.ViewModels
{
    /// <summary>
    /// 修改密码ViewModel
    /// </summary>
    public sealed class ModifyPasswordViewModel : ViewModelBase
    {
        /// <summary>
        /// SetModifyResult用结果类型
        /// </summary>
        public enum ModifyResult
        {
            /// <summary>
            /// 修改密码成功
            /// </summary>
            ModifySucces,
            /// <summary>
            /// 修改密码失败
            /// </summary>
            ModifyFailed,
            /// <summary>
            /// 验证超级用户密码失败
            /// </summary>
            ModifyVerifySupPsFailed,
            /// <summary>
            /// 验证设备用户密码失败
            /// </summary>
            ModifyVerifyPsFailed,
            /// <summary>
            /// 设置超级用户密码失败
            /// </summary>
            ModifySupPsFailed,
            /// <summary>
            /// 设置设备用户密码失败
            /// </summary>
            ModifyPsFailed,
            /// <summary>
            /// 未选择设备
            /// </summary>
            ModifyNoSelectedDevice,
            /// <summary>
            /// 没有设备
            /// </summary>
            ModifyNoDevice,

            /// <summary>
            /// 取消操作
            /// </summary>
            CancelOperation,
        }

        /// <summary>
        /// 密码信息
        /// </summary>
        private ModifyPasswordModel _passwordInfo = new ModifyPasswordModel();
        /// <summary>
        /// Replacing this object drops the link to what the mode commands swap. They always read
        /// and write the current instance, so the buffers keep only what was stashed from earlier
        /// instances.
        /// </summary>
        public ModifyPasswordModel PasswordInfo
        {
            get
            {
                return _passwordInfo;
            }
            set
            {
                _passwordInfo = value;
                RaisePropertyChanged("PasswordInfo");
            }
        }

        /// <summary>
        /// 是否用户修改界面
        /// </summary>
        public bool IsUserSet;
        /// <summary>
        /// System状态界面
        /// </summary>
        public bool IsAdminSet;

        /// <summary>
        /// 普通用户密码信息
        /// </summary>
        private ModifyPasswordModel userPasswordInfo = new ModifyPasswordModel() { UserName = "User" };
        /// <summary>
        /// 高级用户密码信息
        /// </summary>
        private ModifyPasswordModel supPasswordInfo = new ModifyPasswordModel() { UserName = "Admin" };

        /// <summary>
        /// 高级用户密码修改命令
        /// </summary>
        public RelayCommand SupModeCommand { get; private set; }
        /// <summary>
        /// 普通用户密码修改命令
        /// </summary>
        public RelayCommand NormalModeCommand { get; private set; }
        /// <summary>
        /// 执行初始化命令
        /// </summary>
        public RelayCommand LoadCommand { get; private set; }

        /// <summary>
        /// 是否允许切换用户的参数修改状态
        /// </summary>
        private bool _isAdmin = true;
        public bool IsAdmin
        {
            get
            {
                return _isAdmin;
            }
            set
            {
                _isAdmin = value;
                RaisePropertyChanged("IsAdmin");
            }
        }

        /// <summary>
        /// 当前用户的参数是否允许修改
        /// </summary>
        private bool _isEnable = true;
        /// <summary>
        /// The mode commands set this: true while the Admin entries are shown, false for User.
        /// EnterOperation reads it to tell an admin editing the User password from one editing
        /// their own.
        /// </summary>
        public bool IsEnable
        {
            get
            {
                return _isEnable;
            }
            set
            {
                _isEnable = value;
                RaisePropertyChanged("IsEnable");
            }
        }

        /// <summary>
        /// 是否允许切换用户
        /// </summary>
        private bool isSwitchUserEnable = true;
        public bool IsSwitchUserEnable
        {
            get { return isSwitchUserEnable; }
            set
            {
                isSwitchUserEnable = value;
                RaisePropertyChanged("IsSwitchUserEnable");
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ModifyPasswordViewModel()
        {
            // The current entries are stashed in the User buffer only when the model currently
            // shows "User", so clicking Admin twice does not overwrite the User buffer with Admin
            // data.
            SupModeCommand =
                new RelayCommand(() =>
                    {
                        if (PasswordInfo.UserName.Equals("User"))
                        {
                            userPasswordInfo.UserName = PasswordInfo.UserName;
                            userPasswordInfo.OldPassword = PasswordInfo.OldPassword;
                            userPasswordInfo.NewPassword = PasswordInfo.NewPassword;
                            userPasswordInfo.AffirmPassword = PasswordInfo.AffirmPassword;
                        }

                        // Errors are cleared before the fields are loaded, so messages from the
                        // other account do not stay on screen; revalidation happens only when
                        // IsAdminSet is true.
                        PasswordInfo.ClearError();
                        PasswordInfo.UserName = supPasswordInfo.UserName;
                        PasswordInfo.OldPassword = supPasswordInfo.OldPassword;
                        PasswordInfo.NewPassword = supPasswordInfo.NewPassword;
                        PasswordInfo.AffirmPassword = supPasswordInfo.AffirmPassword;

                        IsEnable = true;
                        if (IsAdminSet)
                        {
                            PasswordInfo.Validate();
                        }
                    });

            // Mirror of SupModeCommand: it stashes the Admin entries only if Admin is showing,
            // then loads the User buffer.
            NormalModeCommand =
                new RelayCommand(() =>
                    {
                        if (PasswordInfo.UserName.Equals("Admin"))
                        {
                            supPasswordInfo.UserName = PasswordInfo.UserName;
                            supPasswordInfo.OldPassword = PasswordInfo.OldPassword;
                            supPasswordInfo.NewPassword = PasswordInfo.NewPassword;
                            supPasswordInfo.AffirmPassword = PasswordInfo.AffirmPassword;
                        }

                        PasswordInfo.ClearError();
                        PasswordInfo.UserName = userPasswordInfo.UserName;
                        // Unlike the other fields, the old password is not restored from the
                        // buffer; each switch to User reloads it from the stored system password.
                        PasswordInfo.OldPassword = JALREVAN.Common.AuthorityManager.Instance.SysPassword; //特殊处理，普通用户逻辑将页面显示旧密码和实际密码强制保持一致.
                        PasswordInfo.NewPassword = userPasswordInfo.NewPassword;
                        PasswordInfo.AffirmPassword = userPasswordInfo.AffirmPassword;

                        // Marks the User view as not editable here; EnterOperation then treats an
                        // admin submit as a direct User password set without old-password
                        // verification.
                        IsEnable = false;
                        if (IsUserSet)
                        {
                            PasswordInfo.Validate();
                        }
                    });

            LoadCommand = new RelayCommand(ExcuteLoadCommand);
        }

        /// <summary>
        /// 确定修改操作
        /// </summary>
        /// <returns>True - 修改密码成功</returns>
        public ModifyResult EnterOperation()
        {
            // A model that fails validation never reaches a device; the result is ModifyFailed,
            // which GetErrorMsg maps to an empty message.
            if (!PasswordInfo.Validate())
            {
                return ModifyResult.ModifyFailed;
            }

            // Logged in as Admin with the User view showing (IsEnable false) gives
            // ModifyNormalUserPassword(false); Admin with the Admin view gives the admin routine;
            // any other account gives ModifyNormalUserPassword(true).
            if (IsAdminUser())
            {
                if (!IsEnable)
                {
                    return ModifyNormalUserPassword(false);
                }

                return ModifySupUserPassword();
            }

            return ModifyNormalUserPassword(true);
        }

        /// <summary>
        /// 输入栏失焦操作
        /// </summary>
        /// <returns>true - 校验成功</returns>
        public bool LostFocusOperation()
        {
            return PasswordInfo.Validate();
        }

        /// <summary>
        /// 根据结果显示提示消息
        /// </summary>
        /// <param name="result">结果</param>
        /// <returns>提示消息</returns>
        public static string GetErrorMsg(ModifyResult result)
        {
            // Only device-related results have text. ModifySucces, ModifyFailed and
            // CancelOperation fall through to an empty string, which the callers below treat as
            // "show no dialog".
            switch (result)
            {
                case ModifyResult.ModifyNoSelectedDevice:
                    return LanguageReader.GetValue("PleaseSelectJALREVAN");

                case ModifyResult.ModifyVerifyPsFailed:
                case ModifyResult.ModifyVerifySupPsFailed:
                    return LanguageReader.GetValue("OldPasswordVerifFail");

                case ModifyResult.ModifyPsFailed:
                case ModifyResult.ModifySupPsFailed:
                    return LanguageReader.GetValue("PasswordModifFail");

                case ModifyResult.ModifyNoDevice:
                    return LanguageReader.GetValue("NoJALREVANTip");
            }

            return string.Empty;
        }

        /// <summary>
        /// 执行加载命令
        /// </summary>
        private void ExcuteLoadCommand()
        {
            // IsAdmin is only ever cleared here and never set back to true. Any account other than
            // "User", including an unknown one, keeps the default true.
            if ("User" == AuthorityManager.Instance.CurrentSysAccount)
            {
                IsAdmin = false;
            }

            // Seeding UserName with the logged-in account decides which buffer the first mode
            // switch stashes into.
            PasswordInfo.UserName = AuthorityManager.Instance.CurrentSysAccount;
        }

        /// <summary>
        /// 是否是System管理员
        /// </summary>
        public bool IsAdminUser()
        {
            // An exact, case-sensitive match against "Admin"; any other account string counts as
            // not admin.
            return "Admin" == AuthorityManager.Instance.CurrentSysAccount;
        }

        /// <summary>
        /// 修改高级用户密码
        /// </summary>
        /// <returns></returns>
        private ModifyResult ModifySupUserPassword()
        {
            #region 异常判断

            // With no devices at all the dialog shown uses the no-device text, but the value
            // returned is ModifySupPsFailed, not ModifyNoDevice.
            if (RecorderOperation.Instance.GetDevicesCount() == 0)
            {
                ModifyResult result =  ModifyResult.ModifyNoDevice;
                string msg = GetErrorMsg(result);
                if (!string.IsNullOrEmpty(msg))
                {
                    var dialog = new DialogMessage(msg, null) { Icon = MessageBoxImage.Hand };
                    Messenger.Default.Send<DialogMessage>(dialog, 516);
                }

                return ModifyResult.ModifySupPsFailed;
            }

            // changepw is read right after Send returns, so only a callback that has already run
            // with OK by then lets the change go ahead. Otherwise the result is CancelOperation.
            bool changepw = false;
            if (IsAdminUser())
            {
                var msg = LanguageReader.GetValue("ChangeAllPW");
                var question = new DialogMessage(msg, t =>
                {
                    if (t == MessageBoxResult.OK)
                    {
                        changepw = true;
                    }
                }) { Icon = MessageBoxImage.Question };
                Messenger.Default.Send<DialogMessage>(question, 516);
            }

            if (!changepw)
            {
                return ModifyResult.CancelOperation;
            }
            #endregion

            bool operationResult = true;
            // Only devices that passed their check are used; a null or empty list returns
            // ModifyNoDevice before any device is contacted.
            var deviceList = RecorderOperation.Instance.GetCheckSuccessDeviceModels();
            if (null == deviceList || deviceList.Count <= 0)
            {
                return ModifyResult.ModifyNoDevice;
            }

            #region 验证超级用户密码是否正确

            // Every JALREVAN222 device is verified before any password is changed, so a wrong old
            // password on one device leaves all devices unchanged. Other device modes are skipped
            // in both loops.
            foreach (DeviceModel device in deviceList)
            {
                if (DeviceMode.JALREVAN222 != device.DeviceMode)
                {
                    continue;
                }

                // The loop stops at the first JALREVAN222 device that rejects the old password.
                // For example, with devices A and B, if A rejects it then B is never checked and
                // nothing is changed.
                if (!device.CheckSupPassword(PasswordInfo.OldPassword))
                {
                    operationResult = false;
                }

                if (!operationResult)
                {
                    break;
                }
            }

            if (!operationResult)
            {
                return ModifyResult.ModifyVerifySupPsFailed;
            }

            #endregion

            #region 修改当前登录用户ADMIN密码

            // The change runs device by device and stops at the first failure. Devices earlier in
            // the list have already been sent the new password when a later one fails.
            foreach (DeviceModel device in deviceList)
            {
                if (DeviceMode.JALREVAN222 != device.DeviceMode)
                {
                    continue;
                }

                // The device receives AffirmPassword, while the local copy below stores
                // NewPassword.
                if (!device.ChangeSupPassword(PasswordInfo.AffirmPassword))
                {
                    operationResult = false;
                }

                if (!operationResult)
                {
                    break;
                }
            }

            // The local system password is updated only after every JALREVAN222 device accepted
            // the change.
            if (!operationResult)
            {
                return ModifyResult.ModifySupPsFailed;
            }


			//新需求，修改在本机配置文件中同时存一份.
			JALREVAN.Common.AuthorityManager.Instance.SysPassword = PasswordInfo.NewPassword;
			#endregion

            return ModifyResult.ModifySucces;
        }

        /// <summary>
        /// 修改普通用户密码
        /// </summary>
        /// <param name="isNeedLoad">是否需要先登录</param>
        /// <returns></returns>
        private ModifyResult ModifyNormalUserPassword(bool isNeedLoad)
        {
            // Same guard as the admin routine: no devices shows the no-device dialog but returns
            // ModifySupPsFailed.
            if (RecorderOperation.Instance.GetDevicesCount() == 0)
            {
                ModifyResult result = ModifyResult.ModifyNoDevice;
                string msg = GetErrorMsg(result);
                if (!string.IsNullOrEmpty(msg))
                {
                    var dialog = new DialogMessage(msg, null) { Icon = MessageBoxImage.Hand };
                    Messenger.Default.Send<DialogMessage>(dialog, 516);
                }

                return ModifyResult.ModifySupPsFailed;
            }

            var deviceList = RecorderOperation.Instance.GetCheckSuccessDeviceModels();
            if (null == deviceList || deviceList.Count <= 0)
            {
                // An empty check-success list is reported as a password failure when the selected
                // device failed its check with PasswordError; any other cause is reported as no
                // device.
                if (null != RecorderOperation.Instance.CurrentSelectDevice
                    && CheckStatus.PasswordError == RecorderOperation.Instance.CurrentSelectDevice.CheckStatus)
                {
                    return ModifyResult.ModifyPsFailed;
                }

                return ModifyResult.ModifyNoDevice;
            }

            // A sequence number of 0 is treated the same as no selection.
            if (null == RecorderOperation.Instance.CurrentSelectDevice
                || 0 == RecorderOperation.Instance.CurrentSelectDevice.SeqNum)
            {
                return ModifyResult.ModifyNoSelectedDevice;
            }

            // The normal user path proves the old password on the selected device first. A
            // verification failure returns ModifyVerifyPsFailed and a failed change returns
            // ModifyPsFailed. The local system password is saved only after both succeed.
            if (isNeedLoad)
            {
                if (RecorderOperation.Instance.CurrentSelectDevice.CheckUserPassword(PasswordInfo.OldPassword))
                {
                    if (!RecorderOperation.Instance.CurrentSelectDevice.ChangeUserPassword(PasswordInfo.AffirmPassword))
                    {
                        return ModifyResult.ModifyPsFailed;
                    }
                }
                else
                {
                    return ModifyResult.ModifyVerifyPsFailed;
                }

				//新需求，修改在本机配置文件中同时存一份.
				JALREVAN.Common.AuthorityManager.Instance.SysPassword = PasswordInfo.NewPassword;
			}
            else
            {
                // The admin path sets the User password through RecorderOperation by the device
                // serial number, with no old-password check. The local system password is left as
                // it is.
                if (!RecorderOperation.Instance.ChangeUserPassword(RecorderOperation.Instance.CurrentSelectDevice.SN,
                    PasswordInfo.AffirmPassword))
                {
                    return ModifyResult.ModifyPsFailed;
                }
            }

            return ModifyResult.ModifySucces;
        }
    }
}
