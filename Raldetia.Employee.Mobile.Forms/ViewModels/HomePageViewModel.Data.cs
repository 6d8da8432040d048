/*
 * Builds the home page's view model from shared services. The constructor resolves the settings,
 * app-launch and content-category services from ServiceContainer, so they must be registered
 * before a HomePageViewModel is constructed. It then copies country, persona and background image
 * out of settings. The three request collections and the get-only GroupedList start empty, one of
 * each per instance.
 */
using System.Collections.ObjectModel;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Forms.ViewModels
{
    public partial class HomePageViewModel
    {
        private ObservableCollection<ContentCategoryElementRequest> _favouriteRequests = new ObservableCollection<ContentCategoryElementRequest>();
        private ObservableCollection<ContentCategoryElementRequest> _searchRequests = new ObservableCollection<ContentCategoryElementRequest>();
        private ObservableCollection<ContentCategoryElementRequest> _popularRequests = new ObservableCollection<ContentCategoryElementRequest>();

        /// <summary>
        /// The Favourites and Popular groups that the home list shows.
        /// </summary>
        public ObservableCollection<Grouping> GroupedList { get; } = new ObservableCollection<Grouping>();

        public HomePageViewModel()
        {
            _settingsService = ServiceContainer.Resolve<ISettingsService>();
            _launchAppService = ServiceContainer.Resolve<ILaunchAppService>();
            _contentCategoryElementService = ServiceContainer.Resolve<IContentCategoryElementService>();
            // These values are read once, here; a later change in settings reaches these
            // properties only if they are set again.
            Country = _settingsService.Country;
            Personae = _settingsService.Persona;
            BackgroundImage = _settingsService.BackgroundImage;
        }
    }
}
