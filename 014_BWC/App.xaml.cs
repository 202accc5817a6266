using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using JALREVAN.Common;
using JALREVAN.Language.LanguageHelper;
using log4net.Config;

namespace BWC
{
    /// <summary>
    /// The program's start: sign-in, language, the recorders, then the main window with the
    /// plug-ins.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // log4net.config (the device service's logger) lies beside the program; BWC.exe.config
            // adds the plug-ins' logger.
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            XmlConfigurator.Configure();

            // Closing the sign-in window must not end the program.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // The first use of LanguageReader merges the embedded English texts into this
            // Application's resources (it needs Application.Current), so the sign-in window shows
            // them.
            LoginWindow login = new LoginWindow(LanguageReader.CurrentLanguage);
            if (login.ShowDialog() != true)
            {
                Shutdown();
                return;
            }

            LanguageReader.Load(login.CultureName);
            // The recorders' parameter names follow the current culture, as after a language
            // switch from the menu.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(login.CultureName);

            // The first use starts the device service with the signed-in account and its password.
            // It happens here, on the UI thread, so the recorder list and UsbLinked follow this
            // dispatcher.
            RecorderOperation operation = RecorderOperation.Instance;

            MainWindow = new MainWindow();
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow.Show();
        }
    }
}
