/*
 * Shows one content item in a full-page WebView, picking one of three sources: the item's inline
 * HTML wrapped in a styled page, its absolute link, or a fixed error page. The constructor creates
 * and binds the view model first, because the HTML branch, the image rewrite and the favourite
 * button all read services or properties from it. A toolbar button takes its icon from the view
 * model's FavouriteIcon, and its command hands the item back to the view model. Failed navigations
 * are only logged.
 */
using System;
using System.Windows.Input;
using Raldetia.Employee.Mobile.Common.Configs;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Forms.ViewModels;
using Toolbox.Portable.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Raldetia.Employee.Mobile.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        ContentCategoryElement ContentCategoryElement { get; set; }

        private WebView webView;
        WebPageViewModel ViewModel { get; }

        ICommand UpdateFavourites { get; set; }

        private HtmlWebViewSource _errorSource;
        
        public WebPage(ContentCategoryElement contentCategoryElement)
        {
            _errorSource = new HtmlWebViewSource
            { 
                Html = @"<html><body>
                            <h1>Error</h1>
                            <p>Unavailable at this time</p>
                            </body></html>"
            };

            ViewModel = new WebPageViewModel(contentCategoryElement);
            ViewModel.InitAsync();

            BindingContext = ViewModel;

            UpdateFavourites = new Command(favourite_OnItemSelected);

            ContentCategoryElement = contentCategoryElement;

            webView = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            //if contentCategoryElement has html content, display it, else - display url
            if (ContentCategoryElement.Content != null && !ContentCategoryElement.IsLink)
            {
                // Inline HTML wins only when Content is non-null and the item is not marked as a
                // link. Otherwise the link is tried, even if Content is present.
                var htmlContent = ReplaceContentImagesUrlToLocalImagesPath();

                // BaseUrl lets the relative stylesheet links resolve.
                webView.Source = new HtmlWebViewSource { Html =
                            $"<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">" +
                            $"<link rel=\"stylesheet\" href=\"froala_style.min.css\" />" +
                            $"<link rel=\"stylesheet\" href=\"app_style.min.css\" />" +
                            $"</head>" +
                            $"<body><div class=\"fr-view\">{htmlContent}</div> </body></html>",
                    BaseUrl = ViewModel._baseUrlService.Get() };
            }
            else if (Uri.IsWellFormedUriString(ContentCategoryElement.Link, UriKind.Absolute))
            {
                // The string converts implicitly to a URL source. The absolute-URI check keeps
                // relative or empty links out and sends them to the error page instead.
                webView.Source = ContentCategoryElement.Link;
            }
            else
            {
                webView.Source = _errorSource;
            }


            //Add favourite button
            ToolbarItems.Add(new ToolbarItem { Command = UpdateFavourites });
            // Index 0 is the button added on the line above. The icon binds to FavouriteIcon on
            // the BindingContext, which is the view model set earlier.
            ToolbarItems[0].SetBinding(MenuItem.IconProperty, "FavouriteIcon");

            try
            {
                webView.Navigated += webview_OnNavigated;
                Content = new StackLayout { Children = { webView } };
            }
            catch (Exception e)
            {
                Logger.Error("Webpage Exception for " + ContentCategoryElement.Link);
                Logger.Error(e.Message);
                webView.Source = _errorSource;
            }
        }

        private string ReplaceContentImagesUrlToLocalImagesPath()
        {
            // Builds the device folder where synced data for the configured country is stored, so
            // rewritten image links point at local copies.
            var path = System.IO.Path.Combine(ViewModel._baseUrlService.DocumentsPath(), AppConstants.SyncDataFolder, ViewModel._settingsService.Country);
            // FileRoot's value is joined to the path with no separator, and a slash is added at
            // the end. This lets the file names that followed the remote prefix append cleanly.
            var shortenedPath = $"{ViewModel._baseUrlService.FileRoot()}{path}/";

            // Replace swaps every occurrence of the fixed remote prefix. Content without that
            // prefix comes back unchanged.
            return ContentCategoryElement.Content.Replace("https://contentstore.example/container/", shortenedPath);
        }

        private void webview_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Successful and cancelled navigations are ignored. Even on failure the page keeps
            // whatever it shows and does not switch to the error source.
            if (e.Result != WebNavigationResult.Failure) return;

            Logger.Error("Webpage display failure for " + ContentCategoryElement.Link);
        }

        void favourite_OnItemSelected()
        {
            ViewModel.UpdateFavourite(ContentCategoryElement);
        }
    }
}
