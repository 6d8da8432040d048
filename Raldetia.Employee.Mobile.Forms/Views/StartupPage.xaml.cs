/*
 * Startup page that, once it appears, downloads the sync file from the configured URL when the
 * device is online, then replaces the application's main page with MainPage.
 */
using Raldetia.Employee.Mobile.Common.Configs;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Toolbox.Portable.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Raldetia.Employee.Mobile.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartupPage : ContentPage
    {
        private readonly IFileDownloadService _fileDownloadService;

        public StartupPage()
        {
            InitializeComponent();

            _fileDownloadService = ServiceContainer.Resolve<IFileDownloadService>();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (CrossConnectivity.Current.IsConnected)
            {
                await _fileDownloadService.FileDownload(AppConstants.AppSyncUrl);
            }
            else
            {
                // When offline, the download is skipped and only a short pause is awaited before
                // switching pages.
                await Task.Delay(200);
            }

            // Runs only after the download or the delay has finished, so the main page is shown
            // once sync has completed or been skipped.
            Application.Current.MainPage = new MainPage();
        }
    }
}
