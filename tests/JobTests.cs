/*
 * Drives the whole app from Program.Start through its pages as a user would. TestApp runs each
 * action and read on the platform's main loop, and the tests wait for pages, lists or written
 * output instead of sleeping for a fixed time. Each test starts either on an empty data folder,
 * which opens SettingsPage, or with Ireland and Employee already chosen, which opens Home. The
 * helpers find named controls, read list rows by their ToString text and tap rows as a list
 * renderer reports them.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Raldetia.Employee.Mobile.Forms.ViewModels;
using Raldetia.Employee.Mobile.Forms.Views;
using Toolbox.Portable.Infrastructure;
using Xamarin.Forms;
using Xunit;

namespace Raldetia.Employee.Mobile.Tests
{
    /// <summary>
    /// Each job of the app, started through the start and driven as a user would.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Selects a country and a persona by name and presses Done. A name that matches nothing,
        /// including a null persona, leaves that list's selection null, and that is how the tests
        /// reach the validation alerts.
        /// </summary>
        private static void Choose(SettingsPage page, string country, string persona)
        {
            // The country list fills only after the metadata sync, so a selection made earlier
            // would find nothing.
            TestApp.Until(() => page.ViewModel.Countries.Count > 0, "the countries");
            TestApp.Do(() => page.FindByName<CollectionView>("LocationList").SelectedItem = page.ViewModel.Countries.FirstOrDefault(c => c.Name == country));
            TestApp.Do(() => page.FindByName<CollectionView>("PersonaList").SelectedItem = page.ViewModel.Personae.FirstOrDefault(p => p.Name == persona));
            TestApp.Do(() => page.ToolbarItems.Single(t => t.Text == "Done").Command.Execute(null));
        }

        private static T Named<T>(Element page, string name) => TestApp.Read(() => page.FindByName<T>(name));

        /// <summary>
        /// Rows are compared by their ToString text, so these tests expect list items to print as
        /// their names.
        /// </summary>
        private static string[] Names(IEnumerable items) => TestApp.Read(() => items.Cast<object>().Select(i => i.ToString()).ToArray());

        /// <summary>
        /// Taps the row that shows the named item, as the list's renderer does.
        /// </summary>
        private static void Tap(ListView list, string name) => TestApp.Do(() =>
        {
            // A grouped list's ItemsSource is a list of groups, each of them enumerable. A flat
            // list is wrapped as a single group, so both kinds take the same path.
            var groups = list.IsGroupingEnabled ? list.ItemsSource.Cast<IEnumerable>().ToList() : new[] { list.ItemsSource }.ToList();
            var group = groups.FindIndex(g => Names(g).Contains(name));
            // NotifyRowTapped takes the group index and the row within that group. If no group
            // holds the name, FindIndex gives -1 and indexing groups throws, so no row is tapped.
            list.NotifyRowTapped(group, Array.IndexOf(Names(groups[group]), name), null);
        });

        private static MainPage Menu(TestApp app) => TestApp.Read(() => (MainPage)app.App.MainPage);

        private static ISettingsService Settings => ServiceContainer.Resolve<ISettingsService>();

        [Fact]
        public void FirstRunSyncsMetadataThenTheChosenCountryAndShowsHome()
        {
            // A fresh data folder has no stored settings, so the app opens on SettingsPage.
            var app = new TestApp().Start();
            var settings = TestApp.Read(() => (SettingsPage)app.Shown);

            Choose(settings, "Ireland", "Employee");

            // Home's title is the country and persona joined by a dash. By the time it shows,
            // Ireland's archive is expected to be extracted.
            TestApp.Until(() => app.Shown is HomeDetailsPage home && home.Title == "Ireland - Employee", "Home");
            Assert.True(File.Exists(Path.Combine(TestContent.SyncData(app.DataFolder), "Ireland", "Categories.json")));
            Assert.Equal(("Ireland", "Employee"), (Settings.Country, Settings.Persona));
            Assert.Equal(new[] { "News", "Human Resources" }, Names(Named<ListView>(Menu(app), "NavigationDrawerList").ItemsSource));
        }

        [Fact]
        public void SetupChecksLocationOfflineDataAndPersonaInOrder()
        {
            var app = new TestApp().Start();
            var settings = TestApp.Read(() => (SettingsPage)app.Shown);
            TestApp.Until(() => settings.ViewModel.Countries.Count > 0, "the countries");

            // Done is the first toolbar item. Pressing it with nothing selected raises the
            // location alert.
            TestApp.Do(() => settings.ToolbarItems[0].Command.Execute(null));
            app.UntilWritten("Alert: Select Location: You must select a location from the list");

            // With RALDETIA_OFFLINE set during the test, the app treats itself as offline, and
            // Spain has never been synced into this folder.
            Environment.SetEnvironmentVariable("RALDETIA_OFFLINE", "1");
            Choose(settings, "Spain", "Employee");
            app.UntilWritten("Alert: No Local Data: Location is not available offline");

            Environment.SetEnvironmentVariable("RALDETIA_OFFLINE", null);
            // Once back online, a country without a persona is refused. The country is already
            // stored by then, while the persona stays empty.
            Choose(settings, "Ireland", null);
            app.UntilWritten("Alert: Select Persona: You must select a persona from the list");
            Assert.Equal(("Ireland", ""), (Settings.Country, Settings.Persona));
            Assert.Same(settings, app.Shown);
        }

        [Fact]
        public void OfflineWithNothingSyncedSaysNoConnection()
        {
            // Offline on an empty data folder there is no metadata to sync, so the settings page
            // keeps its progress overlay up with this message.
            var app = new TestApp().Start(offline: true);
            var settings = TestApp.Read(() => (SettingsPage)app.Shown);

            TestApp.Until(() => Named<Label>(settings, "ProgressLabel").Text == "No Connection", "No Connection");
            Assert.True(Named<AbsoluteLayout>(settings, "ProgressLayout").IsVisible);
        }

        [Fact]
        public void SettingsFromTheMenuShowsTheChoicesAndChangesCountry()
        {
            var app = new TestApp().StartChosen();

            TestApp.Do(() => Named<Button>(Menu(app), "SettingsButton").SendClicked());
            // Waits until the page has restored the stored persona, not just until the page is
            // shown.
            TestApp.Until(() => app.Shown is SettingsPage page && page.ViewModel.PersonaSelected != null, "Settings");
            var settings = TestApp.Read(() => (SettingsPage)app.Shown);
            Assert.Equal(("Ireland", "Employee"), TestApp.Read(() => (settings.ViewModel.CountrySelected.Name, settings.ViewModel.PersonaSelected.Name)));

            // Ireland's Manager is no persona of Spain
            Choose(settings, "Spain", "Manager");
            // Selecting Spain reloads the persona list with Employee alone, so the Manager lookup
            // in Choose finds nothing and the persona alert follows.
            app.UntilWritten("Alert: Select Persona: You must select a persona from the list");
            // The change of country is saved already, and the earlier persona, Employee, is kept.
            Assert.Equal(("Spain", "Employee"), (Settings.Country, Settings.Persona));
            Assert.Equal(new[] { "Employee" }, TestApp.Read(() => settings.ViewModel.Personae.Select(p => p.Name).ToArray()));

            Choose(settings, "Spain", "Employee");

            TestApp.Until(() => app.Shown is HomeDetailsPage home && home.Title == "Spain - Employee", "Home for Spain");
            // Spain's only active element is Fiesta under news, so its menu has News alone.
            TestApp.Until(() => Names(Named<ListView>(Menu(app), "NavigationDrawerList").ItemsSource).SequenceEqual(new[] { "News" }), "the menu for Spain");
            Assert.True(File.Exists(Path.Combine(TestContent.SyncData(app.DataFolder), "Spain", "ContentElement.json")));
        }

        [Fact]
        public void MenuOpensCategoriesUnderTheirColourAndHome()
        {
            var app = new TestApp().StartChosen();
            var menu = Named<ListView>(Menu(app), "NavigationDrawerList");
            // Each menu row holds one BoxView in its category's HeaderBackgroundColour: green for
            // News and red for Human Resources, in menu order.
            Assert.Equal(new[] { Color.FromHex("#00AA00"), Color.FromHex("#FF0000") },
                TestApp.Read(() => menu.TemplatedItems.Select(c => ((ViewCell)c).View.Descendants().OfType<BoxView>().Single().Color).ToArray()));

            Tap(menu, "Human Resources");

            TestApp.Until(() => app.Shown is CategoriesPage page && page.Title == "Human Resources", "the category page");
            // The detail navigation bar takes the colour of the opened category.
            Assert.Equal(Color.FromHex("#FF0000"), TestApp.Read(() => ((NavigationPage)Menu(app).Detail).BarBackgroundColor));

            TestApp.Do(() => Named<Button>(Menu(app), "HomeButton").SendClicked());
            TestApp.Until(() => app.Shown is HomeDetailsPage, "Home");
        }

        [Fact]
        public void HomeSyncsBehindTheOverlayAndShowsFavouritesAndPopular()
        {
            var app = new TestApp().StartChosen();
            var home = TestApp.Read(() => (HomeDetailsPage)app.Shown);
            var model = TestApp.Read(() => (HomePageViewModel)home.BindingContext);

            // After the sync hides the overlay, it keeps the last progress message, Extracting
            // Files.
            Assert.Equal("Extracting Files", Named<Label>(home, "ProgressLabel").Text);
            Assert.False(Named<AbsoluteLayout>(home, "ProgressLayout").IsVisible);
            Assert.True(Settings.DataUpdated);
            // GroupedList holds Favourites first and Popular second. Popular holds the active
            // popular elements, Chat and then Holidays.
            Assert.Equal(new[] { "Favourites", "Popular" }, TestApp.Read(() => model.GroupedList.Select(g => g.Name).ToArray()));
            Assert.Equal(new[] { "Chat", "Holidays" }, Names(model.GroupedList[1]));
            Assert.Empty(model.GroupedList[0]);

            // The favourites are set directly in the settings, and Home reads them again only
            // after the pull-to-refresh.
            Settings.Favourites = new[] { "Payroll" }.ToList();
            TestApp.Do(() => Named<ListView>(home, "FavouritesList").BeginRefresh());

            TestApp.Until(() => Names(model.GroupedList[0]).SequenceEqual(new[] { "Payroll" }), "the refreshed favourites");
        }
    
        [Fact]
        public void SearchListsMatchesWithHeartsThatToggleFavourites()
        {
            var app = new TestApp().StartChosen();
            var home = TestApp.Read(() => (HomeDetailsPage)app.Shown);
            var model = TestApp.Read(() => (HomePageViewModel)home.BindingContext);
            var results = Named<ListView>(home, "SearchList");

            // The next assertions read without waiting, so the results are expected as soon as the
            // text is set.
            TestApp.Do(() => Named<Entry>(home, "SearchEntry").Text = "LEAVE");

            Assert.Equal(new[] { "Holidays" }, Names(results.ItemsSource));
            Assert.True(TestApp.Read(() => results.IsVisible && !Named<ListView>(home, "FavouritesList").IsVisible));
            // The heart of an element that is not a favourite is drawn in DarkGrayColor, and that
            // of a favourite in HeadingTextColor.
            Assert.Equal((Color)Application.Current.Resources["DarkGrayColor"], TestApp.Read(() => (Color)model.SearchRequests[0].ContentCategoryElementColor));

            TestApp.Do(() => ((ViewCell)results.TemplatedItems[0]).View.Descendants().OfType<Button>().Single().SendClicked());

            Assert.Equal((Color)Application.Current.Resources["HeadingTextColor"], TestApp.Read(() => (Color)model.SearchRequests[0].ContentCategoryElementColor));
            Assert.Equal(new[] { "Holidays" }, Names(model.GroupedList[0]));
            Assert.Equal(new[] { "Holidays" }, Settings.Favourites);

            // Clearing empties the entry and brings the favourites list back in place of the
            // results.
            TestApp.Do(() => Named<Button>(home, "ClearButton").SendClicked());

            Assert.Equal("", Named<Entry>(home, "SearchEntry").Text);
            Assert.True(TestApp.Read(() => !results.IsVisible && Named<ListView>(home, "FavouritesList").IsVisible));
        }

        [Fact]
        public void CategoryPageListsItsElementsOnItsBackgroundAndRefreshes()
        {
            var app = new TestApp().StartChosen();
            Tap(Named<ListView>(Menu(app), "NavigationDrawerList"), "Human Resources");
            TestApp.Until(() => app.Shown is CategoriesPage, "the category page");
            var page = TestApp.Read(() => (CategoriesPage)app.Shown);
            var list = Named<ListView>(page, "contentcategoryelementlistView");

            Assert.Equal(new[] { "Payroll", "Holidays" }, Names(list.ItemsSource));
            // The category's BackgroundImage, hr.png, resolves to the file under the country's
            // Images folder.
            Assert.Equal(Path.Combine(TestContent.SyncData(app.DataFolder), "Ireland", "Images", "hr.png"),
                TestApp.Read(() => ((FileImageSource)Named<Image>(page, "ContentcategoryBackGround").Source).File));

            // Emptying ContentElement.json and then pulling to refresh shows that the page reloads
            // from the files. The wait also needs the spinner to stop.
            File.Delete(Path.Combine(TestContent.SyncData(app.DataFolder), "Ireland", "ContentElement.json"));
            File.WriteAllText(Path.Combine(TestContent.SyncData(app.DataFolder), "Ireland", "ContentElement.json"), "[]");
            TestApp.Do(() => list.BeginRefresh());

            TestApp.Until(() => Names(list.ItemsSource).Length == 0 && !list.IsRefreshing, "the refreshed list");
        }
    
        /// <summary>
        /// Each WebPage holds one WebView, and its Source tells whether the page shows a URL or
        /// generated HTML.
        /// </summary>
        private static WebViewSource Source(WebPage page) => TestApp.Read(() => page.Content.Descendants().OfType<WebView>().Single().Source);

        [Fact]
        public void OpeningAnElementTracksItThenOpensItsLinkOrItsWebPage()
        {
            var app = new TestApp().StartChosen();
            var home = TestApp.Read(() => (HomeDetailsPage)app.Shown);

            // FavouritesList is grouped, so Tap finds Chat in the Popular group. Chat opens its
            // link, not its app link.
            Tap(Named<ListView>(home, "FavouritesList"), "Chat");
            app.UntilWritten("Open link: https://chat.example/");
            // The tracked event gives the element's category and its name, with the id, the link
            // flag, the country and the persona as properties.
            Assert.Contains("Event: news - Chat {id=chat, environment=PROD, category=news, isLink=True, Location=Ireland, persona=Employee}", app.Output);

            TestApp.Do(() => Named<Entry>(home, "SearchEntry").Text = "payroll");
            Tap(Named<ListView>(home, "SearchList"), "Payroll");
            app.UntilWritten("Open link: https://payroll.example/");

            TestApp.Do(() => Named<Entry>(home, "SearchEntry").Text = "");
            Tap(Named<ListView>(home, "FavouritesList"), "Holidays");
            TestApp.Until(() => app.Shown is WebPage, "the web page");
            var html = ((HtmlWebViewSource)Source(TestApp.Read(() => (WebPage)app.Shown))).Html;
            // Holidays has content, so it opens as HTML. Its remote image URL is rewritten to the
            // synced file of the same name under the country's Images folder.
            Assert.Contains($"<img src=\"file://{TestContent.SyncData(app.DataFolder)}/Ireland/Images/hr.png\">", html);
            Assert.Contains("Event: human_resources - Holidays {id=holidays", app.Output);

            var link = TestApp.Read(() => new WebPage(new ContentCategoryElement { Name = "News", IsLink = true, Content = "<p>News</p>", Link = "https://news.example/" }));
            Assert.Equal("https://news.example/", ((UrlWebViewSource)Source(link)).Url);
            // A link that is not an absolute URL, such as news, gets an Unavailable at this time
            // page instead.
            var broken = TestApp.Read(() => new WebPage(new ContentCategoryElement { Name = "Broken", IsLink = true, Link = "news" }));
            Assert.Contains("Unavailable at this time", ((HtmlWebViewSource)Source(broken)).Html);
        }

        [Fact]
        public void WebPageHeartTogglesTheFavouriteThatHomeShows()
        {
            var app = new TestApp().StartChosen();
            var home = TestApp.Read(() => (HomeDetailsPage)app.Shown);
            Tap(Named<ListView>(home, "FavouritesList"), "Holidays");
            TestApp.Until(() => app.Shown is WebPage, "the web page");
            var heart = TestApp.Read(() => ((WebPage)app.Shown).ToolbarItems[0]);
            // The first toolbar item is the heart, and it is empty for an element that is not a
            // favourite.
            Assert.Equal("heart.png", TestApp.Read(() => ((FileImageSource)heart.IconImageSource).File));

            TestApp.Do(() => heart.Command.Execute(null));

            Assert.Equal("fullheart.png", TestApp.Read(() => ((FileImageSource)heart.IconImageSource).File));
            // Home must show the new favourite after the page is popped, without a refresh.
            TestApp.Do(() => home.Navigation.PopAsync());
            TestApp.Until(() => app.Shown == home && Names(((HomePageViewModel)home.BindingContext).GroupedList[0]).SequenceEqual(new[] { "Holidays" }), "the favourite on Home");

            Tap(Named<ListView>(home, "FavouritesList"), "Holidays");
            TestApp.Until(() => app.Shown is WebPage, "the web page again");
            heart = TestApp.Read(() => ((WebPage)app.Shown).ToolbarItems[0]);
            TestApp.Do(() => heart.Command.Execute(null));
            Assert.Equal("heart.png", TestApp.Read(() => ((FileImageSource)heart.IconImageSource).File));
            // The second toggle also removes the favourite from the stored list.
            Assert.Empty(Settings.Favourites);
        }

        [Fact]
        public void ChoicesAndFavouritesSurviveARestart()
        {
            var app = new TestApp().Start();
            Choose(TestApp.Read(() => (SettingsPage)app.Shown), "Ireland", "Employee");
            TestApp.Until(() => app.Shown is HomeDetailsPage home && home.BindingContext is HomePageViewModel, "Home");
            var home = TestApp.Read(() => (HomeDetailsPage)app.Shown);
            TestApp.Do(() => Named<Entry>(home, "SearchEntry").Text = "holidays");
            // Pressing the heart on the first result for holidays makes Holidays a favourite.
            TestApp.Do(() => ((ViewCell)Named<ListView>(home, "SearchList").TemplatedItems[0]).View.Descendants().OfType<Button>().Single().SendClicked());

            // Starting again on the same TestApp reuses its data folder. The stored country,
            // persona and favourites are read back, and the app opens on Home instead of
            // SettingsPage.
            app.Start();

            TestApp.Until(() => app.Shown is HomeDetailsPage page && page.Title == "Ireland - Employee", "Home after the restart");
            TestApp.Until(() => Names(((HomePageViewModel)app.Shown.BindingContext).GroupedList[0]).SequenceEqual(new[] { "Holidays" }), "the kept favourite");
        }
    }
}
