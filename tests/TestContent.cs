/*
 * Builds the data every test works on: temporary data folders, the SyncData path inside them, and
 * JSON files for countries, personae, splash settings, categories and content elements.
 * WriteCountry's elements cover each filtering rule the tests check: one element expired, one
 * Manager-only, one for Spain and one not popular. All of them are dated around the moment they
 * are written.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Raldetia.Employee.Mobile.Tests
{
    /// <summary>
    /// Writes the content that the tests sync or read: Ireland and Spain, Employee and Manager;
    /// Spain's personae are Employee alone.
    /// </summary>
    public static class TestContent
    {
        /// <summary>
        /// Each call makes a new, uniquely named folder under the system temp path, so no two tests
        /// share a data folder.
        /// </summary>
        public static string NewFolder() => Directory.CreateTempSubdirectory("raldetia-test").FullName;

        /// <summary>
        /// Where the program keeps the synced files of a data folder.
        /// </summary>
        public static string SyncData(string dataFolder) => Path.Combine(dataFolder, "Documents", "SyncData");

        /// <summary>
        /// Registers the program's services on a new data folder, as the start does, and returns its
        /// SyncData folder.
        /// </summary>
        public static string BeginServices()
        {
            var dataFolder = NewFolder();
            // Program.Begin registers the services on that folder, as the app's start does.
            Raldetia.Employee.Mobile.Host.Program.Begin(dataFolder);
            return SyncData(dataFolder);
        }

        public static void WriteMetadata(string dir)
        {
            Directory.CreateDirectory(dir);
            // Spain's empty background makes splash lookups fall back to Splash.json.
            Write(dir, "Countries.json", new[] { new { Name = "Ireland", BackgroundImage = "ireland.png" }, new { Name = "Spain", BackgroundImage = "" } });
            Write(dir, "Personae.json", new[] { new { Name = "Employee" }, new { Name = "Manager" } });
        }

        /// <summary>
        /// One country's archive content. Spain's splash has no country background.
        /// </summary>
        public static void WriteCountry(string dir, string country = "Ireland")
        {
            // A country's archive carries its own copy of the metadata. For Spain, Personae.json
            // is then rewritten with Employee alone.
            WriteMetadata(dir);
            if (country == "Spain")
            {
                Write(dir, "Personae.json", new[] { new { Name = "Employee" } });
            }
            Directory.CreateDirectory(Path.Combine(dir, "Images"));
            // The image is a short text file, since the tests only check its path.
            File.WriteAllText(Path.Combine(dir, "Images", "hr.png"), "png");
            Write(dir, "Splash.json", new { OpenMenuOnLaunch = false, BackgroundImage = "splash-" + country + ".png", LogoImage = "logo.png", AnimationPageTransitions = false, OpenMenuOnBackNavigation = true });
            Write(dir, "Categories.json", new[]
            {
                Category("Human Resources", "Human Resources", 2, "#FF0000", "hr.png"),
                Category("News", "news", 1, "#00AA00", "news.png"),
                Category("Archive", "archive", 0, "#0000FF", "archive.png"),
                Category("Managers", "managers", 3, "#000000", "managers.png"),
            });
            // One timestamp for all elements keeps their date windows the same, except for Old
            // news.
            var now = DateTime.UtcNow;
            Write(dir, "ContentElement.json", new[]
            {
                Element("Holidays", "human_resources", "WebPage", 2, true, now, content: "<p>Annual <b>leave</b> rules <img src=\"https://contentstore.example/container/Images/hr.png\"></p>"),
                Element("Payroll", "human_resources", "ExternalLink", 1, false, now, link: "https://payroll.example/"),
                Element("Chat", "news", "ExternalAppLink", 1, true, now, link: "https://chat.example/", appLink: "chat://open"),
                Element("Old news", "archive", "WebPage", 1, true, now.AddYears(-2), link: "https://old.example/"),
                Element("Board", "managers", "WebPage", 1, true, now, persona: "Manager", link: "https://board.example/"),
                Element("Fiesta", "news", "WebPage", 2, true, now, country: "Spain", link: "https://fiesta.example/"),
            });
        }

        private static object Category(string name, string nickname, int order, string colour, string image) =>
            new { Name = name, Nickname = nickname, Order = order, HeaderBackgroundColour = colour, BackgroundImage = image };

        /// <summary>
        /// Id is the lower-cased name, and IsLink is true whenever no content is given. The window
        /// runs from a day before start to a year after it, so Old news, started two years back,
        /// ended a year ago.
        /// </summary>
        private static object Element(string name, string category, string linkType, int order, bool popular, DateTime start,
            string persona = "Employee", string country = "Ireland", string content = null, string link = null, string appLink = null) =>
            new
            {
                Id = name.ToLower(), Name = name, Category = category, LinkType = linkType, Order = order, IsPopular = popular,
                Countries = new[] { country }, Personae = new[] { persona }, Content = content, IsLink = content == null,
                Link = link, AppLink = appLink, StartDate = start.AddDays(-1), EndDate = start.AddYears(1)
            };

        private static void Write(string dir, string file, object value) =>
            File.WriteAllText(Path.Combine(dir, file), JsonConvert.SerializeObject(value));
    }
}
