/*
 * Shows the elements of one content category as a list and opens whichever element the user taps.
 * The constructor builds the country-specific sync folder from the documents path and the country
 * setting, then loads the category background image from that folder. The first OnAppearing
 * creates the view model, starts loading it with the category, and binds the list to it. A tap
 * records telemetry, then either hands the element's link to the view model to launch or pushes a
 * WebPage for it.
 */
using System.IO;
using Raldetia.Employee.Mobile.Common.Configs;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Raldetia.Employee.Mobile.Forms.Converters;
using Raldetia.Employee.Mobile.Forms.ViewModels;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Raldetia.Employee.Mobile.Forms.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriesPage : ContentPage {
        /// <summary>
        /// Both services are resolved as field initializers, so they exist before the constructor
        /// body uses them to build the paths.
        /// </summary>
        private readonly ISettingsService _settingsService = ServiceContainer.Resolve<ISettingsService>(false);
        private readonly IBaseUrl _baseUrlService = ServiceContainer.Resolve<IBaseUrl>(false);

        private readonly string _syncPath;
        private readonly string _imageSyncPath;

        private ContentCategoryElementRequestDataTemplateSelector ContentCategoryElementRequestDataTemplateSelector {
            get;
            set;
        }

        private ContentCategoryElementViewModel ViewModel {
            get;
            set;
        }

        private ContentCategory ContentCategory {
            get;
            set;
        }

        public CategoriesPage(ContentCategory contentCategory = null) {
            InitializeComponent();
            ContentCategory = contentCategory;
            // For example, country "DE" gives the documents path, then the sync data folder, then
            // "DE".
            _syncPath = Path.Combine(_baseUrlService.DocumentsPath(), AppConstants.SyncDataFolder, _settingsService.Country);
            _imageSyncPath = Path.Combine(_syncPath, AppConstants.ImagesFolder);

            if (ContentCategory != null) {
                // Only a page with a category gets a background; the image file name comes from
                // BackgroundImage.ToString().
                ContentcategoryBackGround.Source = Path.Combine(_imageSyncPath, ContentCategory.BackgroundImage.ToString());
            }
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            // Once the view model is set, later appearances (such as returning from a pushed
            // WebPage) keep the existing view model and bindings.
            if (BindingContext is ContentCategoryElementViewModel) {
                return;
            }

            ContentCategoryElementRequestDataTemplateSelector = new ContentCategoryElementRequestDataTemplateSelector(this);
            ViewModel = new ContentCategoryElementViewModel();
            ViewModel.InitAsync(ContentCategory);

            BindingContext = ViewModel;

            // Without a category the page still gets the view model, but the list is never bound.
            if (ContentCategory != null) {
                categoriesPage.Title = ContentCategory.Name;
                contentcategoryelementlistView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "ContentCategoryElementRequests");
                contentcategoryelementlistView.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
                // OneWay: IsBusy drives the refresh spinner, and the spinner never writes back to
                // IsBusy.
                contentcategoryelementlistView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
                contentcategoryelementlistView.ItemTemplate = ContentCategoryElementRequestDataTemplateSelector;
            }
        }

        private async void contentcategoryelementlistView_OnItemTapped(object sender, ItemTappedEventArgs e) {
            // The tapped item must be a ContentCategoryElementRequest; otherwise the next line
            // dereferences null.
            var contentCategoryElementRequest = e.Item as ContentCategoryElementRequest;
            var contentCategoryElement = contentCategoryElementRequest.ContentCategoryElement;

            Telemetry.Track(contentCategoryElement, ViewModel.Country, ViewModel.Personae);

            switch (contentCategoryElement.LinkType) {
                case "ExternalLink":
                    await ViewModel.LaunchApp(contentCategoryElement.Link, null);
                    break;
                case "ExternalAppLink":
                    await ViewModel.LaunchApp(contentCategoryElement.Link, contentCategoryElement.AppLink);
                    break;
                // Any other LinkType, including null, opens the element in a WebPage, animated per
                // the page transition setting.
                default:
                    await Navigation.PushAsync(new WebPage(contentCategoryElementRequest.ContentCategoryElement), _settingsService.AnimationPageTransitions);
                    break;
            }
        }
    }
}
