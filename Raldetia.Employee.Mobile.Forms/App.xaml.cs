/*
 * Builds the app's first screen and starts App Center monitoring. The constructor loads the XAML
 * resources, resets the DataUpdated setting through the ISettingsService taken from
 * ServiceContainer, and only then creates the main page. OnStart then turns on App Center
 * analytics and crash reporting.
 */
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Toolbox.Portable.Infrastructure;
using Xamarin.Forms.Xaml;

namespace Raldetia.Employee.Mobile.Forms
{
    public partial class App : Xamarin.Forms.Application
    {
        public App()
        {
            InitializeComponent();

            // Runs before MainPage is built, so anything the page reads while it is being created
            // already sees DataUpdated as false.
            this.SetDataNotSynchronisedFlag();

            this.MainPage = new Raldetia.Employee.Mobile.Forms.Views.MainPage();
        }

        protected override void OnStart()
        {
            #region App Center
            // One string carries a separate key for iOS and for Android, and App Center picks the
            // key that matches the running platform.
            AppCenter.Start("ios={ios-app-secret};" + "android={android-app-secret}", typeof(Analytics), typeof(Crashes));
            #endregion
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        private void SetDataNotSynchronisedFlag()
        {
            var settingsService = ServiceContainer.Resolve<ISettingsService>(false);

            settingsService.DataUpdated = false;
        }
    }
}
