/*
 * Starting on an empty data folder must show SettingsPage as MainPage's detail, start App Center
 * with Analytics and Crashes, and then fill the country list from the metadata sync.
 */
using Raldetia.Employee.Mobile.Forms.Views;
using Xamarin.Forms;
using Xunit;

namespace Raldetia.Employee.Mobile.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOnAnEmptyDataFolderShowsSettingsAsMainPageDetail()
        {
            var app = new TestApp().Start();

            app.UntilWritten("Page appeared: SettingsPage");
            Assert.IsType<MainPage>(TestApp.Read(() => app.App.MainPage));
            Assert.IsType<SettingsPage>(TestApp.Read(() => ((NavigationPage)((MainPage)app.App.MainPage).Detail).CurrentPage));
            Assert.Contains("AppCenter started: Analytics, Crashes", app.Output);
            TestApp.Until(() => ((SettingsPage)app.Shown).ViewModel.Countries.Count > 0, "the metadata sync");
        }
    }
}
