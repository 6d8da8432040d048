/*
 * Starts the test app and waits for the settings page. It then checks that each translation key
 * gives its English text both through the markup extension and through Translate, and that the
 * resource, menu and page titles match. It ends by waiting until the settings view model has
 * countries from the metadata sync.
 */
using Raldetia.Employee.Mobile.Forms.Extensions;
using Raldetia.Employee.Mobile.Forms.Resources;
using Raldetia.Employee.Mobile.Forms.Views;
using Xamarin.Forms;
using Xunit;

namespace Raldetia.Employee.Mobile.Tests
{
    public class TextTests
    {
        [Fact]
        public void EveryTranslateKeyResolvesToItsEnglishText()
        {
            var app = new TestApp().Start();
            app.UntilWritten("Page appeared: SettingsPage");

            // The pair ("PERSONA", "Persona") shows the lookup does not just echo the key, because
            // the text differs from the key in case.
            foreach (var (key, text) in new[]
            {
                ("Menu", "Menu"), ("Home", "Home"), ("Settings", "Settings"), ("Search", "Search"), ("Update Content", "Update Content"),
                ("Location", "Location"), ("PERSONA", "Persona"), ("Favourites", "Favourites"), ("Popular", "Popular"), ("Logout", "Logout"),
            })
            {
                Assert.Equal(text, TestApp.Read(() => new TranslateExtension { Text = key }.ProvideValue(null)));
                Assert.Equal(text, key.Translate());
            }
            Assert.Equal(("Settings", "Logout"), (AppResources.Settings, AppResources.Logout));
            Assert.Equal("Menu", TestApp.Read(() => ((MainPage)app.App.MainPage).Master.Title));
            Assert.Equal("Settings", TestApp.Read(() => app.Shown.Title));
            TestApp.Until(() => ((SettingsPage)app.Shown).ViewModel.Countries.Count > 0, "the metadata sync");
        }
    }
}
