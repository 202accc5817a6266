/*
 * Shows a localized device status tip. A token-525 message carries a status code, which is
 * remembered and turned into tip text. A token-4 message ignores its payload and rebuilds the text
 * from the remembered status, reading the language strings again. Both handlers set the text
 * through the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using JALREVAN.Language;
using LanguageReader = JALREVAN.Language.LanguageHelper.LanguageReader;

namespace JALREVAN.Plug.RecorderSetting.UI.Views.TipViews
{
    /// <summary>
    /// DeviceStatusTipView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceStatusTipView : UserControl
    {
        /// <summary>
        /// Holds the last status received. The empty starting value falls to the default branch in
        /// the refresh handler.
        /// </summary>
        string currentDeviceStatus = string.Empty;
        public DeviceStatusTipView()
        {
            InitializeComponent();
            Messenger.Default.Register<string>(this, 525, (str) =>
                                {
                                    string tipStr = string.Empty;
                                    // Unknown codes, including null, show the no-device tip and
                                    // store "NoDevices".
                                    switch (str)
                                    {
                                        case "DiskMode":
                                            tipStr = LanguageReader.GetValue("JALREVANConnotProgramTip");
                                            this.currentDeviceStatus = "DiskMode";
                                            break;
                                        case "ReadFaild":
                                            tipStr = LanguageReader.GetValue("ReadDataFailed");
                                            this.currentDeviceStatus = "ReadFaild";
                                            break;
                                        case "NoDevices":
                                            tipStr = LanguageReader.GetValue("NoJALREVANTip");
                                            // The value stored here is "NoDevice". In the refresh
                                            // handler it matches no case and falls to the default
                                            // branch, which yields the same tip text.
                                            this.currentDeviceStatus = "NoDevice";
                                            break;
                                        case "CheckFaild":
                                            tipStr = LanguageReader.GetValue("CheckPwdError");
                                            this.currentDeviceStatus = "CheckFaild";
                                            break;
                                        case "NoSupportConfigVersion":
                                            tipStr = LanguageReader.GetValue("NoSupportConfigVersion");
                                            this.currentDeviceStatus = "NoSupportConfigVersion";
                                            break;
                                        default:
                                            tipStr = LanguageReader.GetValue("NoJALREVANTip");
                                            this.currentDeviceStatus = "NoDevices";
                                            break;
                                    }
                                    // BeginInvoke queues the text update on the UI thread without
                                    // blocking the sender, since the message may arrive from
                                    // another thread.
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        this.txt_statusTip.Text = tipStr;
                                    }), null);
                                });

            // The payload is ignored. Only currentDeviceStatus decides the text, and the stored
            // status is left unchanged.
            Messenger.Default.Register<string>(this, 4, (str) =>
                                {
                                    string tipStr = string.Empty;
                                    switch (this.currentDeviceStatus)
                                    {
                                        case "DiskMode":
                                            tipStr = LanguageReader.GetValue("JALREVANConnotProgramTip");
                                            break;
                                        case "ReadFaild":
                                            tipStr = LanguageReader.GetValue("ReadDataFailed");
                                            break;
                                        case "NoDevices":
                                            tipStr = LanguageReader.GetValue("NoJALREVANTip");
                                            break;
                                        case "CheckFaild":
                                            tipStr = LanguageReader.GetValue("CheckPwdError");
                                            break;
                                        case "NoSupportConfigVersion":
                                            tipStr = LanguageReader.GetValue("NoSupportConfigVersion");
                                            break;
                                        default:
                                            tipStr = LanguageReader.GetValue("NoJALREVANTip");
                                            break;
                                    }
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        this.txt_statusTip.Text = tipStr;
                                    }), null);
                                });
        }
    }
}
