using System;
using System.IO;
using Plugin.Settings;
using Raldetia.Employee.Mobile.Common;
using Raldetia.Employee.Mobile.Common.Services.Impl;
using Raldetia.Employee.Mobile.Forms;
using Stubs.HeadlessPlatform;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Host
{
    /// <summary>
    /// The start: what a phone head (Android activity, iOS app delegate) does, on the headless
    /// platform. RALDETIA_DATA_DIR sets the data folder that holds the documents and the settings.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Start();
            Touch.ReadFrom(Console.In);
            Platform.Join();
        }

        /// <summary>
        /// Registers the platform services, begins the app, shows its MainPage and starts it, with
        /// the main loop running. Returns the App.
        /// </summary>
        public static App Start()
        {
            var dataFolder = Environment.GetEnvironmentVariable("RALDETIA_DATA_DIR") ??
                             Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RaldetiaEmployeeMobile");
            Platform.Init();
            return Platform.Invoke(() =>
            {
                Begin(dataFolder);
                var app = new App();
                app.SendStart();
                return app;
            });
        }

        /// <summary>
        /// Keeps the settings in the data folder and hands the platform services to Bootstrap.
        /// </summary>
        public static void Begin(string dataFolder)
        {
            CrossSettings.Current = new FileSettings(Path.Combine(dataFolder, "Settings.json"));
            Bootstrap.Begin(() => new LocationService(),
                            () => new BaseUrl(Path.Combine(dataFolder, "Documents")),
                            () => new AlertService(),
                            () => new LocalizeService(),
                            () => new FileZipService(),
                            () => new FileDownloadService(),
                            () => new FileStorageService(),
                            () => new LaunchAppService(),
                            () => ServiceContainer.Register<ILoggingService>(new LoggingService()));
        }
    }
}
