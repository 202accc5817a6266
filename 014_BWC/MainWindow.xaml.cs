using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using JALREVAN.Common;
using JALREVAN.Controls;
using JALREVAN.Language.LanguageHelper;
using SolvaLia.PlugFrame;

namespace BWC
{
    /// <summary>
    /// Shows one plug-in at a time, by menu name: Recorder Setting first, then whichever a
    /// plug-in asks for on Token.Key.MODEL_CHANGE. Each plug-in's view is created once and kept,
    /// so its registrations stay alive while another is shown. Message boxes on Token.MessageBox
    /// are shown by RecorderSettingView itself, so the shell does not register that token.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Opens the change-password dialog (Recorder Setting's view models register it).
        /// </summary>
        private const int ModifyPasswordToken = 514;

        /// <summary>
        /// The language changed: the culture name is sent after LanguageReader.Load.
        /// </summary>
        private const int LanguageToken = 4;

        private const string FirstMenuName = "RecorderSetting";

        private readonly Dictionary<string, FrameworkElement> views = new Dictionary<string, FrameworkElement>();

        public MainWindow()
        {
            InitializeComponent();
            // "PushAPN"/"PushWriteFrequency" from Recorder Setting, "RecorderSetting" from the
            // other two: all are sent on this one token.
            Messenger.Default.Register<string>(this, Token.Key.MODEL_CHANGE, ShowPlug);

            PlugCollector collector = PlugCollector._Instance;
            if (collector.Exception != null)
            {
                CMessageBox.Show(collector.Exception.Message, LanguageReader.GetValue("Tip"), CMessageBoxImage.Error);
            }
            ShowPlug(FirstMenuName);
        }

        private void ShowPlug(string menuName)
        {
            IMenuPlug plug = PlugCollector._Instance.MenuPlugs.FirstOrDefault(p => p.MenuName == menuName);
            if (plug == null)
            {
                return;
            }

            FrameworkElement view;
            if (!views.TryGetValue(menuName, out view))
            {
                view = (FrameworkElement)Activator.CreateInstance(plug.FrmType);
                views.Add(menuName, view);
            }
            plugHost.Content = view;
            plugImage.Source = new BitmapImage(new Uri("pack://application:,,," + plug.MenuImage));
            plugName.SetResourceReference(TextBlock.TextProperty, plug.MenuName);
        }

        private void OnModifyPassword(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<bool>(true, ModifyPasswordToken);
        }

        private void OnLanguage(object sender, RoutedEventArgs e)
        {
            string culture = (string)((MenuItem)sender).Tag;
            LanguageReader.Load(culture);
            // The recorders' parameter names follow the current culture, as at the start.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            Messenger.Default.Send<string>(culture, LanguageToken);
        }
    }
}
