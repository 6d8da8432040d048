/*
 * Runs a master-detail shell: a drawer list of content categories bound to a view model, Home and
 * Settings buttons, and a detail area showing either the settings page or the home page. Each tap
 * or click creates a fresh nested NavigationHelper. The helper builds the target page by
 * reflection and picks a navigation path from the type of the application's current main page:
 * push onto a navigation stack, swap the master-detail Detail, or replace the main page outright.
 * The actual navigation is queued onto the main thread, and header bar colours come either from
 * the category or from application resources.
 */
using System;
using System.Threading.Tasks;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Forms.Converters;
using Raldetia.Employee.Mobile.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Raldetia.Employee.Mobile.Forms.Views
{
    public partial class MainPage : MasterDetailPage
    {
        private class NavigationHelper
        {
            /// <summary>
            /// Home and Settings take no category, so their header bar falls back to the
            /// HeadingTextColor resource.
            /// </summary>
            public Task NavigateToHomeAsync()
            {
                var page = (Page)Activator.CreateInstance(typeof(HomeDetailsPage));
                return InternalNavigateToAsync(page, contentCategory: null, modal: false);
            }

            public Task NavigateToSettingsAsync()
            {
                var page = (Page)Activator.CreateInstance(typeof(SettingsPage));
                return InternalNavigateToAsync(page, contentCategory: null, modal: false);
            }

            public Task NavigateToCategoryAsync(ContentCategory category)
            {
                // The category is passed as the CategoriesPage constructor argument and is also
                // used to colour the header bar.
                var page = (Page)Activator.CreateInstance(typeof(CategoriesPage), category);
                return InternalNavigateToAsync(page, category, modal: false);
            }

            /// <summary>
            /// Every branch only queues work with Device.BeginInvokeOnMainThread and nothing is
            /// awaited here, so the returned task finishes before the navigation itself runs. With
            /// a NavigationPage as main page, the page is pushed onto it. With a MasterDetailPage,
            /// modal pushes onto the Detail's stack and then closes the drawer, while non-modal
            /// replaces the Detail. For any other main page, Action replaces the main page.
            /// </summary>
            private async Task InternalNavigateToAsync(Page page, ContentCategory contentCategory, bool modal, bool animated = true)
            {
                // A MasterDetailPage becomes the main page as is; any other page is wrapped in a
                // new NavigationPage so it gets a coloured header bar.
                void Action()
                {
                    if (page is MasterDetailPage)
                    {
                        Application.Current.MainPage = page;
                    }
                    else
                    {
                        var navigation = new NavigationPage(page);
                        SetHeaderBarColor(navigation, contentCategory);

                        Application.Current.MainPage = navigation;
                    }
                }

                Page current = Application.Current.MainPage;
                if (current is NavigationPage navigation)
                {
                    SetHeaderBarColor(navigation, contentCategory);

                    Device.BeginInvokeOnMainThread(async () => { await navigation.PushAsync(page, animated); });
                }
                else if (current is MasterDetailPage master)
                {
                    if (modal)
                    {
                        var detail = master.Detail as NavigationPage;
                        SetHeaderBarColor(detail, contentCategory);

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await detail.PushAsync(page, animated);
                            master.IsPresented = false;
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() => SwapMasterDetailPage(master, page, contentCategory));
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(Action);
                }
            }

            /// <summary>
            /// The Appearing handler closes the drawer each time the new detail appears. It
            /// unsubscribes from whatever the Detail is at that moment once that Detail's
            /// navigation stack holds at least one page.
            /// </summary>
            private void SwapMasterDetailPage(MasterDetailPage masterPage, Page nextPage, ContentCategory contentCategory)
            {
                void HideMasterDetailPage(object o, EventArgs args)
                {
                    masterPage.IsPresented = false;

                    var stack = masterPage.Detail.Navigation.NavigationStack;
                    if (stack != null && stack.Count > 0)
                    {
                        masterPage.Detail.Appearing -= HideMasterDetailPage;
                    }
                }

                var detailPageNav = new NavigationPage(nextPage);
                SetHeaderBarColor(detailPageNav, contentCategory);

                detailPageNav.Appearing += HideMasterDetailPage;

                masterPage.Detail = detailPageNav;
            }

            /// <summary>
            /// HeaderBackgroundColour is parsed as a hex string by Color.FromHex; bar text is
            /// always the WhiteColor resource.
            /// </summary>
            private void SetHeaderBarColor(NavigationPage page, ContentCategory contentCategory = null)
            {
                page.BarBackgroundColor = contentCategory != null ? Color.FromHex(contentCategory.HeaderBackgroundColour) : (Color)Application.Current.Resources["HeadingTextColor"];
                page.BarTextColor = (Color)Application.Current.Resources["WhiteColor"];
            }
        }

        private ContentCategoryRequestDataTemplateSelector ContentCategoryRequestDataTemplateSelector { get; set; }
        private ContentCategoryListViewModel ViewModel { get; }
        public MainPage()
        {
            InitializeComponent();

            ContentCategoryRequestDataTemplateSelector = new ContentCategoryRequestDataTemplateSelector();

            ViewModel = new ContentCategoryListViewModel();
            // InitAsync is not awaited, so the constructor carries on and reads Country while
            // initialisation may still be running.
            ViewModel.InitAsync();

            // Turns off the swipe gesture on iOS, so the drawer can't be opened by swiping there.
            if (Device.RuntimePlatform == "iOS")
            {
                IsGestureEnabled = false;
            }

            // Without a country only the settings page is shown; the binding context, drawer
            // bindings, template selector and button handlers are not set up in this branch.
            if (string.IsNullOrEmpty(ViewModel.Country))
            {
                Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(SettingsPage))) { BarBackgroundColor = (Color)Application.Current.Resources["HeadingTextColor"], BarTextColor = (Color)Application.Current.Resources["WhiteColor"] };
            }
            else
            {
                BindingContext = ViewModel;

                // Both bindings resolve by property name against the view model set as
                // BindingContext just above.
                NavigationDrawerList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(ContentCategoryListViewModel.ContentCategoryRequests));
                NavigationDrawerList.SetBinding(ListView.RefreshCommandProperty, nameof(ContentCategoryListViewModel.RefreshCommand));

                SettingsButton.Clicked += SettingsButton_Clicked;
                HomeButton.Clicked += HomeButton_Clicked;

                // The selector picks the cell template for each ContentCategoryRequest item in the
                // drawer.
                NavigationDrawerList.ItemTemplate = ContentCategoryRequestDataTemplateSelector;

                Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(HomeDetailsPage))) { BarBackgroundColor = (Color)Application.Current.Resources["HeadingTextColor"], BarTextColor = (Color)Application.Current.Resources["WhiteColor"] };
            }

            // Both branches start with the drawer closed.
            IsPresented = false;
        }

        private void SettingsButton_Clicked(object sender, EventArgs e)
        {
            new NavigationHelper().NavigateToSettingsAsync();
        }

        private void HomeButton_Clicked(object sender, EventArgs e)
        {
            new NavigationHelper().NavigateToHomeAsync();
        }
        private void NavigationDrawerList_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped item's ContentCategory decides both the page argument and the header
            // colour.
            var listItemTapped = e.Item as ContentCategoryRequest;

            new NavigationHelper().NavigateToCategoryAsync(listItemTapped.ContentCategory);
        }

        ~MainPage()
        {
            // Detaches the drawer's tap handler when the page is finalized.
            NavigationDrawerList.ItemTapped -= NavigationDrawerList_OnItemTapped;
        }
    }
}
