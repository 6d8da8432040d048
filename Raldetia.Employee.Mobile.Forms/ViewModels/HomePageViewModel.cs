/*
 * Drives the home page: a grouped list of favourite and popular content elements, a search over
 * elements, toggling of favourites, and launching of element links. Country, persona and favourite
 * names are read from the settings service on each call, not cached. Toggling a favourite writes
 * the new name list back to settings, then recolours the search results, reloads the favourites
 * and rebuilds GroupedList, in that order, so the groups hold the newly built collections. Search
 * results mark favourites by colour, using Color values from the application resources.
 */
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Toolbox.Portable.Infrastructure;
using Raldetia.Employee.Mobile.Forms.Extensions;
using Raldetia.Employee.Mobile.Common.Models;
using Toolbox.Portable.Services;
using Xamarin.Forms;

namespace Raldetia.Employee.Mobile.Forms.ViewModels
{
    public partial class HomePageViewModel : BasePageViewModel
    {
        private readonly ISettingsService _settingsService;
        private readonly ILaunchAppService _launchAppService;
        private readonly IContentCategoryElementService _contentCategoryElementService;
        
        private string _searchText;
        private bool _isSyncing;
        /// <summary>
        /// Search sets this to true for a non-empty term and to false for an empty or null one.
        /// </summary>
        private bool _searchMode;
        
        public string Country { get; }
        public string Personae { get; }
        public string BackgroundImage { get; }

        #region Bound Properties

        public bool IsSyncing
        {
            get { return _isSyncing; }
            set { RaiseAndUpdate(ref _isSyncing, value); }
        }

        public bool SearchMode
        {
            get { return _searchMode; }
            set { RaiseAndUpdate(ref _searchMode, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { RaiseAndUpdate(ref _searchText, value); }
        }
        
        #endregion
        
        #region Command
        
        public ICommand ClearSearchCommand
        {
            get
            {
                return new Command(async () => await ClearSearch());
            }
        }
        
         /// <summary>
         /// The command parameter is the element name to toggle in the favourites list.
         /// </summary>
         public Command FavouriteCommand
        {
            get { return new Command<string>(Favourite); }
        }
        
        public Command RefreshCommand
        {
            get { return new Command(async () => await OnRefresh()); }
        }
        
        #endregion
        
        public ObservableCollection<ContentCategoryElementRequest> FavouriteRequests
        {
            get { return _favouriteRequests; }
            set { RaiseAndUpdate(ref _favouriteRequests, value); }
        }
                
        public ObservableCollection<ContentCategoryElementRequest> SearchRequests
        {
            get { return _searchRequests; }
            set { RaiseAndUpdate(ref _searchRequests, value); }
        }
        
        public ObservableCollection<ContentCategoryElementRequest> PopularRequests
        {
            get { return _popularRequests; }
            set { RaiseAndUpdate(ref _popularRequests, value); }
        }
        
        public override Task InitAsync()
        {
            return LoadDataAsync();
        }
        
        private async Task OnRefresh()
        {
            // A refresh is dropped while one runs, and finally resets IsBusy even if loading
            // throws.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                await LoadDataAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }
        
        /// <summary>
        /// Both collections are built before grouping, because AddFavouritesAndPopularToGroupList
        /// reads FavouriteRequests and PopularRequests as they stand.
        /// </summary>
        private async Task LoadDataAsync()
        {
            // Load all favourites
            var favourites = _settingsService.Favourites;
            
            FavouriteRequests = 
                new ObservableCollection<ContentCategoryElementRequest>(
                    _contentCategoryElementService
                        .GetContentCategoryElementsByNamesAsync(favourites, _settingsService.Country, _settingsService.Persona)
                        .Select(c => new ContentCategoryElementRequest() { ContentCategoryElement = c })
                );

            // Load all popular
            PopularRequests = 
                new ObservableCollection<ContentCategoryElementRequest>(
                    _contentCategoryElementService
                        .GetPopularElementsAsync(_settingsService.Country, _settingsService.Persona)
                        .Select(c => new ContentCategoryElementRequest() { ContentCategoryElement = c })
                );
            
            AddFavouritesAndPopularToGroupList();
        }
        
        /// <summary>
        /// Returns an empty title when no country is set, "country - persona" when both are set,
        /// and otherwise just the country. For example, "UK" with "Staff" gives "UK - Staff", "UK"
        /// with no persona gives "UK", and no country gives "" whatever the persona.
        /// </summary>
        public string GetTitle()
        {
            var country = _settingsService.Country;
            var persona = _settingsService.Persona;

            if (string.IsNullOrEmpty(country))
            {
                return "";
            }
            
            if (!string.IsNullOrEmpty(persona))
            {
                return $"{country} - {persona}";
            }

            return $"{country}";
        }

        public async Task<bool> LaunchApp(string uri, string appUri = null)
        {
            // Tries appUri first when it is given, then falls back to launching uri with no app
            // URI if that fails or appUri is null. A failing appUri therefore costs two calls.
            bool result = false;
            //Checks if AppUri shceme is registered to another app
            if (appUri != null)
            {
                result = await _launchAppService.LaunchApp(uri, appUri);
            }
            //If not registered launches url within your application
            if (!result)
            {
                result = await _launchAppService.LaunchApp(uri, null);
            }

            return result;
        }
        
        public void Search(string searchTerm)
        {
            var favourites = _settingsService.Favourites;
            
            // The empty check runs on the untrimmed term, so a term of only spaces passes it and
            // is searched as an empty string after Trim.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                SearchMode = true;

                // Favourites are shown in the HeadingTextColor resource and all other results in
                // DarkGrayColor. Names are matched against the list read at the start of this
                // call.
                SearchRequests = 
                    new ObservableCollection<ContentCategoryElementRequest>(
                    _contentCategoryElementService
                        .Search(searchTerm.Trim(), _settingsService.Country, _settingsService.Persona)
                        .Select(
                            c => new ContentCategoryElementRequest()
                            {
                                ContentCategoryElement = c,
                                ContentCategoryElementColor = 
                                    favourites.Contains(c.Name) ? 
                                        (Color)Application.Current.Resources["HeadingTextColor"] : 
                                        (Color)Application.Current.Resources["DarkGrayColor"]
                            }
                        )
                    );
            }
            else
            {
                // Only SearchMode changes here, and the previous SearchRequests stay in place.
                SearchMode = false;
            }
        }

        private async Task ClearSearch()
        {
            // Only empties the bound text and leaves SearchMode and SearchRequests unchanged.
            SearchText = "";
        }
        
        private void Favourite(string contentName)
        {
            // Removes the name if it is present and adds it otherwise, so two calls with the same
            // name restore the list.
            var favourites = _settingsService.Favourites;
            
            if (_settingsService.Favourites.Contains(contentName))
            {
                favourites.Remove(contentName);
            }
            else
            {
                favourites.Add(contentName);
            }
            
            // The list is assigned back through the Favourites setter so settings receive the
            // change. The three updates that follow read it from there.
            _settingsService.Favourites = favourites;
            UpdateSearchRequests();
            UpdateFavouriteRequests();
            AddFavouritesAndPopularToGroupList();
        }
        
        private void UpdateSearchRequests()
        {
            // Keeps the current search results and their order, and only recomputes each colour
            // from the updated favourites.
            var favourites = _settingsService.Favourites;
            
            SearchRequests = 
                new ObservableCollection<ContentCategoryElementRequest>(
                    SearchRequests
                        .Select(
                            c => new ContentCategoryElementRequest()
                                {
                                    ContentCategoryElement = c.ContentCategoryElement,
                                    ContentCategoryElementColor =
                                        favourites.Contains(c.ContentCategoryElement.Name) ?
                                            (Color)Application.Current.Resources["HeadingTextColor"]:
                                            (Color)Application.Current.Resources["DarkGrayColor"]
                                }
                        )
                );
        }
        
        private void UpdateFavouriteRequests()
        {
            var favourites = _settingsService.Favourites;
                
            // Reloads favourites by name from the service instead of editing the old collection,
            // so FavouriteRequests becomes a new instance.
            FavouriteRequests = 
                new ObservableCollection<ContentCategoryElementRequest>(
                    _contentCategoryElementService
                        .GetContentCategoryElementsByNamesAsync(favourites, _settingsService.Country, _settingsService.Persona)
                        .Select(c => new ContentCategoryElementRequest() { ContentCategoryElement = c })
                );
        }
        
        private void AddFavouritesAndPopularToGroupList()
        {
            // Cleared first so repeated calls from refresh or favourite toggling do not stack
            // duplicate groups. Favourites is always added before Popular.
            GroupedList.Clear();
            
            // Each group gets a translated title, a glyph string, and the collection instance that
            // is current at this moment.
            GroupedList.Add(
                new Grouping(
                    "Favourites".Translate(),
                    "\uF004",
                    FavouriteRequests
                )
            );
            
            GroupedList.Add(
                new Grouping(
                    "Popular".Translate(),
                    "\uF005",
                    PopularRequests
                )
            );
        }
    }
}
