/*
 * Checks the content services as the program registers them, resolved from ServiceContainer over a
 * fresh SyncData folder that holds Ireland's content. Each expectation follows from the data
 * TestContent writes: which elements are active by date, country and persona, how categories and
 * elements are ordered, how search treats markup, where splash images come from, how archives
 * extract and how sizes are formatted.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Raldetia.Employee.Mobile.Common.Extension;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Toolbox.Portable.Infrastructure;
using Xunit;

namespace Raldetia.Employee.Mobile.Tests
{
    /// <summary>
    /// The rules under the content jobs, through the services as Bootstrap.Begin registers them,
    /// on a synced folder for Ireland.
    /// </summary>
    public class CommonServicesTests
    {
        private readonly string _syncData;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test registers the services on its
        /// own data folder, writes Ireland's archive content into SyncData/Ireland and selects
        /// Ireland before its body runs.
        /// </summary>
        public CommonServicesTests()
        {
            _syncData = TestContent.BeginServices();
            TestContent.WriteCountry(Path.Combine(_syncData, "Ireland"));
            ServiceContainer.Resolve<ISettingsService>().Country = "Ireland";
        }

        private static T Service<T>() => ServiceContainer.Resolve<T>();

        [Fact]
        public async Task CategoriesAreThoseWithActiveContentForCountryAndPersonaInOrder()
        {
            // Employee sees News (order 1) before Human Resources (order 2). Archive drops out
            // because its only element ended a year ago, and Managers shows only for Manager,
            // whose sole element is Board.
            var categories = await Service<IContentCategoryService>().GetContentCategoriesAsync("Ireland", "Employee");

            Assert.Equal(new[] { "News", "Human Resources" }, categories.Select(c => c.Name));
            Assert.Equal(new[] { "Managers" }, (await Service<IContentCategoryService>().GetContentCategoriesAsync("Ireland", "Manager")).Select(c => c.Name));
        }

        [Fact]
        public void ElementQueriesKeepActiveContentForCountryAndPersona()
        {
            var elements = Service<IContentCategoryElementService>();
            var humanResources = new ContentCategory { Name = "Human Resources", Nickname = "Human Resources" };

            // The elements give their category as human_resources while the category's nickname is
            // Human Resources, and they are still expected to match. Payroll (order 1) comes
            // before Holidays (order 2).
            Assert.Equal(new[] { "Payroll", "Holidays" }, elements.GetContentCategoryElementsAsync(humanResources, "Ireland", "Employee").Select(e => e.Name));
            Assert.Equal(new[] { "Chat", "Holidays" }, elements.GetPopularElementsAsync("Ireland", "Employee").Select(e => e.Name));
            Assert.Equal(new[] { "Holidays" }, elements.GetContentCategoryElementsByNamesAsync(new[] { "Holidays", "Board", "Old news", "Fiesta" }.ToList(), "Ireland", "Employee").Select(e => e.Name));
        }

        [Fact]
        public void SearchMatchesCategoryNameAndTextWithoutTagsIgnoringCase()
        {
            var elements = Service<IContentCategoryElementService>();

            // LEAVE RULES matches Holidays' text only once the <b> tags are stripped, and only if
            // case is ignored.
            Assert.Equal(new[] { "Holidays" }, elements.Search("LEAVE RULES", "Ireland", "Employee").Select(e => e.Name));
            Assert.Equal(new[] { "Payroll", "Holidays" }, elements.Search("human", "Ireland", "Employee").Select(e => e.Name));
            Assert.Equal(new[] { "Chat" }, elements.Search("cha", "Ireland", "Employee").Select(e => e.Name));
            // The text img appears only inside a tag of Holidays' content, so an empty result
            // shows that tags are not searched.
            Assert.Empty(elements.Search("img", "Ireland", "Employee"));
            Assert.Empty(elements.Search("board", "Ireland", "Employee"));
        }

        [Fact]
        public void CountriesAndPersonaeComeFromTheSyncedFiles()
        {
            Directory.CreateDirectory(Path.Combine(_syncData, "Spain"));

            Assert.Equal(new[] { "Ireland", "Spain" }, Service<ICountryService>().GetCountriesAsync().Select(c => c.Name));
            Assert.Equal(new[] { "Ireland", "Spain" }, Service<ICountryService>().GetOfflineCountriesAsync().Select(c => c.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Employee", "Manager" }, Service<IPersonaService>().GetPersonasAsync("Ireland").Select(p => p.Name));
        }

        [Fact]
        public void SplashTakesTheCountryBackgroundOverSplashJsonAndDefaultsWithoutFiles()
        {
            var splash = Service<ISplashService>().GetSplashDataAsync("Ireland");
            // Ireland's background comes from its Countries.json entry, ireland.png, not from
            // Splash.json's splash-Ireland.png. The logo and the menu flag come from Splash.json.
            Assert.Equal(("ireland.png", "logo.png", false), (splash.BackgroundImage, splash.LogoImage, splash.OpenMenuOnLaunch));

            // Spain's Countries.json background is empty, so the result falls back to a
            // Splash.json, and the only one written is Ireland's.
            Assert.Equal("splash-Ireland.png", Service<ISplashService>().GetSplashDataAsync("Spain").BackgroundImage);

            Service<ISettingsService>().Country = "Portugal";
            splash = Service<ISplashService>().GetSplashDataAsync("Portugal");
            Assert.Equal((Splash.Default.BackgroundImage, Splash.Default.LogoImage), (splash.BackgroundImage, splash.LogoImage));
        }

        [Fact]
        public void UnzipOverwritesAndRefusesAnEntryOutsideTheFolder()
        {
            var dir = Path.Combine(_syncData, "Ireland");
            var zip = Path.Combine(dir, "downloaded.zip");
            WriteZip(zip, "Splash.json", "{}");

            Assert.True(Service<IFileZipService>().Unzip(zip));
            Assert.Equal("{}", File.ReadAllText(Path.Combine(dir, "Splash.json")));

            WriteZip(zip, "../outside.json", "{}");
            // An entry path that climbs out of the folder makes Unzip return false, and no file
            // appears in SyncData itself.
            Assert.False(Service<IFileZipService>().Unzip(zip));
            Assert.False(File.Exists(Path.Combine(_syncData, "outside.json")));
        }

        [Fact]
        public void FormatSizeDividesWhileTheRoundedQuotientIsAtLeastOne()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            // 600/1024 is about 0.59, which rounds to 1, so it is divided and shows as 0.6KB.
            // 1048576 is divided twice and gives 1.0MB. -5/1024 rounds to 0, so -5 stays in Bytes.
            Assert.Equal(new[] { "500.0Bytes", "0.6KB", "1.5KB", "1.0MB", "-5.0Bytes" },
                new[] { 500L, 600L, 1536L, 1048576L, -5L }.Select(size => size.FormatSize()));
        }

        private static void WriteZip(string path, string entry, string text)
        {
            // ZipArchiveMode.Create does not open over an existing file, so the previous archive
            // is deleted first. File.Delete does nothing when the file is missing.
            File.Delete(path);
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry(entry).Open()))
            {
                writer.Write(text);
            }
        }
    }
}
