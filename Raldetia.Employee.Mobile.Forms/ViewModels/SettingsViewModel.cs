/*
 * View model for the settings page, where the user picks a location (country) and a persona before
 * entering the main page. InitAsync runs a data sync first if no country is stored yet, then loads
 * the countries and the personae for the stored country and preselects both by name. DoneCommand
 * validates the choices, syncs again and reloads personae when the country changed, saves the
 * persona, refreshes the side menu's view model and replaces the main page. The download progress
 * events update the progress properties on the main thread.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Raldetia.Employee.Mobile.Common.Configs;
using Raldetia.Employee.Mobile.Common.Extension;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Impl;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Raldetia.Employee.Mobile.Forms.Extensions;
using Raldetia.Employee.Mobile.Forms.Views;
using Plugin.Connectivity;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Mvvm;
using Xamarin.Forms;

namespace Raldetia.Employee.Mobile.Forms.ViewModels
{
    public class SettingsViewModel : BasePageViewModel
    {
        /// <summary>
        /// These services are resolved from the ServiceContainer when the view model is
        /// constructed, so they must be registered before then.
        /// </summary>
        private readonly ICountryService _countryService =
            ServiceContainer.Resolve<ICountryService>();

        private readonly IPersonaService _personaService =
            ServiceContainer.Resolve<IPersonaService>();

        private readonly ISettingsService _settingsService =
            ServiceContainer.Resolve<ISettingsService>();

        private readonly IFileDownloadService _fileDownloadService =
            ServiceContainer.Resolve<IFileDownloadService>();

        private bool _displayProgressCounter;
        private bool _isFileDownloading;

        /// <summary>
        /// The initial text is translated once, at construction. The later progress texts are set
        /// untranslated.
        /// </summary>
        private string _progressText = "Update Content".Translate();

        private string _progressCounterText;

        private ObservableCollection<Persona> _personae = new ObservableCollection<Persona>();

        private Persona _personaSelected;

        private ObservableCollection<Country> _countries = new ObservableCollection<Country>();

        private Country _countrySelected;

        public bool IsFileDownloading
        {
            get { return _isFileDownloading; }
            set { RaiseAndUpdate(ref _isFileDownloading, value); }
        }

        public bool DisplayProgressCounter
        {
            get { return _displayProgressCounter; }
            set { RaiseAndUpdate(ref _displayProgressCounter, value); }
        }

        public string ProgressText
        {
            get { return _progressText; }
            set { RaiseAndUpdate(ref _progressText, value); }
        }
        
        public string ProgressCounterText
        {
            get { return _progressCounterText; }
            set { RaiseAndUpdate(ref _progressCounterText, value); }
        }

        public ICommand DoneCommand
        {
            // Each read of this property builds a new command around Done.
            get { return new Toolbox.Portable.Mvvm.Command(async () => await Done()); }
        }

        public ObservableCollection<Persona> Personae
        {
            get { return _personae; }
            set { RaiseAndUpdate(ref _personae, value); }
        }
        
        public ObservableCollection<Country> Countries
        {
            get { return _countries; }
            set { RaiseAndUpdate(ref _countries, value); }
        }

        public Persona PersonaSelected
        {
            get { return _personaSelected; }
            set { RaiseAndUpdate(ref _personaSelected, value); }
        }
        
        public Country CountrySelected
        {
            get { return _countrySelected; }
            set { RaiseAndUpdate(ref _countrySelected, value); }
        }

        /// <summary>
        /// The countries and personae are fetched synchronously, despite the method names. A stored
        /// name with no match leaves its selection null.
        /// </summary>
        public override async Task InitAsync()
        {         
            // With no stored country the app has not been set up yet, so data is synced before the
            // lists are read.
            if (string.IsNullOrEmpty(_settingsService.Country))
            {
                await DownloadAndSyncData();
            }
            
            Countries = new ObservableCollection<Country>(_countryService.GetCountriesAsync());
            CountrySelected = Countries.FirstOrDefault(country => country.Name == _settingsService.Country);
            Personae = new ObservableCollection<Persona>(_personaService.GetPersonasAsync(_settingsService.Country));
            PersonaSelected = Personae.FirstOrDefault(personae => personae.Name == _settingsService.Persona);
        }

        private bool IsCountryAvailableOffline(string countryName)
        {
            // The match is by name against the offline country list only.
            return _countryService.GetOfflineCountriesAsync().Any(country => country.Name == countryName);
        }

        /// <summary>
        /// The order of the checks matters: a location must be selected, it must be available
        /// offline if there is no connection, it is synced and its personae are loaded if it
        /// changed, and then a persona is required. The new location is saved before the persona
        /// check, so a failed persona check still leaves the new location stored.
        /// </summary>
        private async Task Done()
        {
            if (CountrySelected == null)
            {
                await Application.Current.MainPage.DisplayAlert("Select Location", "You must select a location from the list", "OK");
                return;
            }

            // An offline device can proceed only with a country whose data is already on the
            // device.
            if (!CrossConnectivity.Current.IsConnected && !IsCountryAvailableOffline(CountrySelected.Name))
            {
                await Application.Current.MainPage.DisplayAlert("No Local Data", "Location is not available offline", "OK");
                return;
            }
                        
            if (CountrySelected.Name != _settingsService.Country)
            {
                _settingsService.Country = CountrySelected.Name;
                // The DataUpdated flag is cleared before the sync, so it stays false if the sync
                // does not run or does not complete.
                _settingsService.DataUpdated = false;
                await DownloadAndSyncData();
                // The personae are the new location's, and the selection is kept only by name
                var personaName = PersonaSelected?.Name;
                Personae = new ObservableCollection<Persona>(_personaService.GetPersonasAsync(_settingsService.Country));
                PersonaSelected = Personae.FirstOrDefault(personae => personae.Name == personaName);
            }

            if (PersonaSelected == null)
            {
                await Application.Current.MainPage.DisplayAlert("Select Persona", "You must select a persona from the list", "OK");
                return;
            }

            // The persona is saved only after every check has passed.
            _settingsService.Persona = PersonaSelected.Name;
            
            // This only queues the refresh. The lambda reads Application.Current.MainPage when it
            // runs, which may already be the page created on the next line.
            UpdateMainPageSideMenu();
            
            Application.Current.MainPage = new MainPage();
        }

        /// <summary>
        /// Nothing is downloaded offline. Online, the progress handler is attached only for the
        /// duration of the download; if FileDownload throws, the handler stays attached and both
        /// flags stay true.
        /// </summary>
        private async Task DownloadAndSyncData()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                IsFileDownloading = true;
                DisplayProgressCounter = true;
                ProgressText = "Syncing Data";
                _fileDownloadService.OnProgressChanged += OnProgressChanged;
                await _fileDownloadService.FileDownload(AppConstants.AppSyncUrl);
                _fileDownloadService.OnProgressChanged -= OnProgressChanged;
                IsFileDownloading = false;
                DisplayProgressCounter = false;
                return;
            }

            // This checks the loaded country list. On the first InitAsync it is still the empty
            // initial collection, so an offline first run shows "No Connection".
            if (NoDataExists)
            {
                ProgressText = "No Connection";
            }
        }

        /// <summary>
        /// This reads the backing field, so it reflects the last list assigned to Countries.
        /// </summary>
        private bool NoDataExists
        {
            get { return _countries.Count == 0; }
        }

        private void UpdateMainPageSideMenu()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // A main page without a binding context is skipped.
                if (Application.Current.MainPage.BindingContext == null)
                {
                    return;
                }

                // The direct cast throws if the main page's binding context is some other type.
                // InitAsync is started but not awaited.
                var listViewModel = (ContentCategoryListViewModel)Application.Current.MainPage.BindingContext;
                listViewModel.Country = _settingsService.Country;
                listViewModel.Personae = _settingsService.Persona;
                listViewModel.InitAsync();
            });
        }

        /// <summary>
        /// The event can arrive off the UI thread, so the property updates are posted to the main
        /// thread.
        /// </summary>
        private void OnProgressChanged(object sender, FileDownloadService.ProgressEventArgs progress)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // A Count of -1 hides the counter and clears its text. Any other count shows
                // "count / total", with each value passed through FormatSize.
                DisplayProgressCounter = progress.Count != -1;
                ProgressText = progress.Message;
                ProgressCounterText = progress.Count != -1 ? $"{progress.Count.FormatSize()} / {progress.Total.FormatSize()}" : "";
            });
        }
    }
}
