/*
 * Loads the content categories for the user's country and persona and exposes each one, wrapped in
 * a ContentCategoryRequest, as a bound collection. Country and persona are copied from settings in
 * the constructor and used by every load. InitAsync and RefreshCommand both go through
 * LoadDataAsync.
 */
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using Raldetia.Employee.Mobile.Forms.Extensions;
using Toolbox.Portable.Mvvm;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Forms.ViewModels
{
    public class ContentCategoryListViewModel : BasePageViewModel
    {
        /// <summary>
        /// These are resolved in field initializers, which run before the constructor body, so the
        /// settings service is ready when the constructor reads from it.
        /// </summary>
        private IContentCategoryService _contentCategoryService = ServiceContainer.Resolve<IContentCategoryService>();
        private ISettingsService _settingsService = ServiceContainer.Resolve<ISettingsService>();

        /// <summary>
        /// Public fields filled once at construction, so a settings change is not picked up by an
        /// existing instance.
        /// </summary>
        public string Country;
        public string Personae;
        
        private ObservableCollection<ContentCategoryRequest>
            _contentCategoryRequests = new ObservableCollection<ContentCategoryRequest>();
        
        public Command RefreshCommand
        {
            get { return new Command(async () => await OnRefresh()); }
        }
        
        public ContentCategoryListViewModel()
        {
            Country = _settingsService.Country;
            Personae = _settingsService.Persona;
        }
        
        #region Bound Properties
        
        public ObservableCollection<ContentCategoryRequest> ContentCategoryRequests
        {
            get { return _contentCategoryRequests; }
            set { RaiseAndUpdate(ref _contentCategoryRequests, value); }
        }
        
        #endregion
        
        public override Task InitAsync()
        {
            return LoadDataAsync();
        }
        
        private async Task OnRefresh()
        {
            // A refresh is dropped while one is running, and finally clears IsBusy even when
            // loading throws.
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
        
        private async Task LoadDataAsync()
        {

            // Load all content categories
            ContentCategoryRequests = 
                new ObservableCollection<ContentCategoryRequest>(
                    (await _contentCategoryService.GetContentCategoriesAsync(Country, Personae))
                        .Select(c => new ContentCategoryRequest(){ ContentCategory =  c })
                );
            
            // Clears IsBusy when the load finishes, including on the InitAsync path, which never
            // set it.
            IsBusy = false;
        }
    }
}
