/*
 * Code-behind for the main recorder settings view, driven mostly by messenger traffic. The
 * constructor subscribes to integer tokens that show or hide a loading overlay, show tips and
 * confirmation dialogs, swap between the recorder panel and the user panel, and clear or reset the
 * recorder list's selection. Each handler marshals its UI work onto the dispatcher. Wheel input
 * over the recorder content is forwarded to an outer scroll viewer. A selection change in the
 * recorder list is announced on token 522, and two buttons open and close a popup.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using JALREVAN.BizControls.RecorderBizControls;
using JALREVAN.Controls;
using JALREVAN.Language;
using JALREVAN.Plug.RecorderSetting.ViewModels;
using JALREVAN.BizControls;
using LanguageReader = JALREVAN.Language.LanguageHelper.LanguageReader;

namespace JALREVAN.Plug.RecorderSetting.UI.Views
{
    /// <summary>
    /// RecorderSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class RecorderSettingView : UserControl
    {
        public RecorderSettingView()
        {
            this.InitializeComponent();
            this.recorderContent.PreviewMouseWheel += new MouseWheelEventHandler(RecorderSettingView_PreviewMouseWheel);
            // Each registration uses this view as recipient, and senders must use the same token
            // and message type. Token 516 is registered twice, once for string and once for
            // DialogMessage, and the messenger matches on type as well, so each message type
            // reaches only its own handler.
            Messenger.Default.Register<bool>(this, 513, e =>
            {
                this.OnShowLoadingMessage(e);
            });

            Messenger.Default.Register<string>(this, 516, e =>
            {
                this.ShowStringTipsMessage(e);
            });
            Messenger.Default.Register<DialogMessage>(this, 516, dialogMessage =>
            {
                this.OnShowDialogTipsMessage(dialogMessage);
            });

            Messenger.Default.Register<bool>(this, 518, e =>
            {
                this.OnSwitchUserViewMessage(e);
            });

            Messenger.Default.Register<bool>(this, 521, e =>
            {
                this.OnClearRecorderSelectedItemMessage(e);
            });

        }

        void OnShowLoadingMessage(bool e)
        {
            bool isShowLoading = e;
            // Invoke runs the change on the UI thread and blocks the sending thread until it
            // completes, so messages may come from worker threads.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (isShowLoading)
                {
                    this.loading.Visibility = Visibility.Visible;
                }
                else
                {
                    this.loading.Visibility = Visibility.Collapsed;
                }
            }));
        }
        void ShowStringTipsMessage(string e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // A plain string message is always shown with the warning icon, and the box's
                // result is not used.
                var returnValue=CMessageBox.Show(e, LanguageReader.GetValue("Tip"), CMessageBoxImage.Warning);
            }));
        }

        void OnShowDialogTipsMessage(DialogMessage dialogMessage)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Only these four icon values produce a box; any other value, such as None, shows
                // nothing. Enum aliases like Hand or Exclamation share values with these cases and
                // match them.
                switch (dialogMessage.Icon)
                {
                    case MessageBoxImage.Information:
                        CMessageBox.Show(dialogMessage.Content, LanguageReader.GetValue("Tip"), CMessageBoxImage.Information);
                        break;
                    case MessageBoxImage.Warning:
                        CMessageBox.Show(dialogMessage.Content, LanguageReader.GetValue("Tip"), CMessageBoxImage.Warning);
                        break;
                    case MessageBoxImage.Error:
                        CMessageBox.Show(dialogMessage.Content, LanguageReader.GetValue("Tip"), CMessageBoxImage.Error);
                        break;
                    case MessageBoxImage.Question:
                        {
                            // Only the Question case waits for an answer. Its callback runs only
                            // for OK or Cancel, so any other result skips it.
                            CMessageBoxResult result = CMessageBox.Show(dialogMessage.Content, LanguageReader.GetValue("Tip"), CMessageBoxButton.OKCancel);
                            switch (result)
                            {
                                case CMessageBoxResult.OK:
                                    dialogMessage.ProcessCallback(MessageBoxResult.OK);
                                    break;
                                case CMessageBoxResult.Cancel:
                                    dialogMessage.ProcessCallback(MessageBoxResult.Cancel);
                                    break;
                            }
                        }
                        break;
                }
            }));
        }

        void OnSwitchUserViewMessage(bool e)
        {
            if (e)
            {
                // true shows the user view in place of the recorder control; false restores the
                // recorder control.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.recorderUserControl.Visibility = Visibility.Collapsed;
                    this.userView.Visibility = Visibility.Visible;
                })); ;
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.recorderUserControl.Visibility = Visibility.Visible;
                    this.userView.Visibility = Visibility.Collapsed;
                })); ;
            }
        }

        void OnClearRecorderSelectedItemMessage(bool e)
        {
            // BeginInvoke queues the change without blocking the sender. If the index actually
            // changes, recorderList_SelectionChanged runs and sends token 522.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e)
                {
                    this.recorderList.SelectedIndex = -1;
                }
                else
                {
                    this.recorderList.SelectedIndex = 0;
                }
            }), null);
        }

        private void RecorderSettingView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = this.scrollViewer;
            if (scrollViewer == null)
            {
                return;
            }
            // The delta is halved as an integer before the cast. A notch of 120 moves the offset
            // by 60: an offset of 100 goes to 40, and an offset of 30 is clamped to 0.
            double num = Math.Abs((double)(e.Delta / 2));
            double num2 = 0;
            if (e.Delta > 0)
            {
                num2 = Math.Max(0, (double)(scrollViewer.VerticalOffset - num));
            }
            else
            {
                num2 = Math.Min((double)(scrollViewer.ScrollableHeight), (double)(scrollViewer.VerticalOffset + num));
            }

            // The event is marked handled only when the offset really moves. At the top or bottom
            // edge, the inner controls still receive the wheel input.
            if ((num2 != scrollViewer.VerticalOffset))
            {
                scrollViewer.ScrollToVerticalOffset(num2);
                e.Handled = true;
            }
        }

        private void recorderList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //右键单击时拦击事件;
            if (e.RightButton == MouseButtonState.Pressed)
            {
                // Handling the preview event stops the list's items from receiving a right-button
                // press.
                e.Handled = true;
            }
        }

        private void recorderList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so marking it handled keeps enclosing selectors from
            // reacting. The empty string carries no data and only signals the change on token 522.
            e.Handled = true;
            Messenger.Default.Send<string>(string.Empty, 522);
        }


        private void PopBotton_Click(object sender, RoutedEventArgs e)
        {
            OpenPopup();
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ClosePopup();
        }

        /// <summary>
        /// The popup's IsOpen flag controls whether it shows; both buttons only toggle that flag.
        /// </summary>
        private void OpenPopup()
        {
            this.pushWritePopup.IsOpen = true;
        }

        private void ClosePopup()
        {
            this.pushWritePopup.IsOpen = false;
        }

    }
}
