/*
 * Loads the elements of one content category for the user's country and persona, wraps each in a
 * ContentCategoryElementRequest, exposes them as a bound collection, and opens element links. The
 * country and persona are read from settings once, in the constructor, and passed to every load.
 * InitAsync loads from its argument, but RefreshCommand reloads from the ContentCategory property,
 * so that property must be set before a refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Mvvm;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Forms.ViewModels
{
    public class ContentCategoryElementViewModel : BasePageViewModel
    {
        private IContentCategoryElementService _contentCategoryElementService;
        private ISettingsService _settingsService;
        private readonly ILaunchAppService _launchAppService;
        private ObservableCollection<ContentCategoryElementRequest> _contentCategoryElementRequests;
        
        #region Bound Properties
        
        public ContentCategory ContentCategory { get; set; }
        public string Country { get; }
        public string Personae { get; }

        public Command RefreshCommand
        {
            get { return new Command(async () => await OnRefresh()); }
        }

        public ObservableCollection<ContentCategoryElementRequest> ContentCategoryElementRequests
        {
            get { return _contentCategoryElementRequests; }
            set { RaiseAndUpdate(ref _contentCategoryElementRequests, value); }
        }
        
        #endregion
            
        public ContentCategoryElementViewModel()
        {
            _contentCategoryElementService = ServiceContainer.Resolve<IContentCategoryElementService>();
            _settingsService = ServiceContainer.Resolve<ISettingsService>();
            _launchAppService = ServiceContainer.Resolve<ILaunchAppService>();
            _contentCategoryElementRequests = new ObservableCollection<ContentCategoryElementRequest>();
            // These values are captured once here, so later changes to the settings are not seen
            // by this instance.
            Country = _settingsService.Country;
            Personae = _settingsService.Persona;
        }

        public Task InitAsync(ContentCategory contentCategory) 
        {
            return LoadDataAsync(contentCategory);
        }
        
        private async Task OnRefresh()
        {
            // A refresh that arrives while a load is running is dropped. The finally block clears
            // IsBusy even if the load throws, so refresh is never left blocked.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                await LoadDataAsync(ContentCategory);
            }
            finally
            {
                IsBusy = false;
            }
        }
        
        /// <summary>
        /// Replaces the whole collection instead of editing it, so the setter raises a change and
        /// the view binds to the new list.
        /// </summary>
        public async Task LoadDataAsync(ContentCategory contentCategory)
        {
            // Load all content category elements
            ContentCategoryElementRequests = 
                new ObservableCollection<ContentCategoryElementRequest>(
                    _contentCategoryElementService
                        .GetContentCategoryElementsAsync(
                            contentCategory, 
                            Country, 
                                Personae)
                        .Select(c => new ContentCategoryElementRequest() { ContentCategoryElement = c })
                );
        }

        public async Task<bool> LaunchApp(string uri, string appUri = null)
        {
            // A given appUri is tried first. If that returns false, or appUri is null, uri is
            // launched with no app URI. A null appUri gives one call, and an appUri that fails
            // gives two.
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
    }
}
