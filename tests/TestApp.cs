using System;
using System.IO;
using System.Linq;
using System.Threading;
using Plugin.Settings;
using Raldetia.Employee.Mobile.Forms;
using Raldetia.Employee.Mobile.Forms.ViewModels;
using Raldetia.Employee.Mobile.Forms.Views;
using Raldetia.Employee.Mobile.Host;
using Stubs.HeadlessPlatform;
using Xamarin.Forms;

namespace Raldetia.Employee.Mobile.Tests
{
    /// <summary>
    /// Starts the program through its start method against the test sync server, and drives it
    /// on the main loop as a phone's renderer and user would. Standard output is kept in Output.
    /// </summary>
    public class TestApp
    {
        private static readonly StringWriter Written = new StringWriter();
        private static readonly TextWriter SynchronizedOutput = TextWriter.Synchronized(Written);
        private int _outputStart;

        public string DataFolder { get; } = TestContent.NewFolder();

        public App App { get; private set; }

        public string Output
        {
            get
            {
                lock (SynchronizedOutput)
                {
                    return Written.ToString().Substring(_outputStart);
                }
            }
        }

        /// <summary>
        /// Starts with a country and persona chosen before, as a user left the app.
        /// </summary>
        public TestApp StartChosen(string country = "Ireland", string persona = "Employee")
        {
            var settings = new FileSettings(Path.Combine(DataFolder, "Settings.json"));
            settings.AddOrUpdateValue("Country", country);
            settings.AddOrUpdateValue("Persona", persona);
            Start();
            Until(() => Shown is HomeDetailsPage home && home.BindingContext is HomePageViewModel model && model.GroupedList.Count == 2
                        && ((MainPage)App.MainPage).FindByName<ListView>("NavigationDrawerList").ItemsSource.Cast<object>().Any(), "Home and the menu");
            return this;
        }

        public TestApp Start(bool offline = false)
        {
            Console.SetOut(SynchronizedOutput);
            Console.SetError(SynchronizedOutput);
            Environment.SetEnvironmentVariable("RALDETIA_DATA_DIR", DataFolder);
            Environment.SetEnvironmentVariable("RALDETIA_SYNC_URL", TestSyncServer.Url);
            Environment.SetEnvironmentVariable("RALDETIA_OFFLINE", offline ? "1" : null);
            _outputStart = Output.Length;
            App = Program.Start();
            return this;
        }

        /// <summary>
        /// The page that the phone shows: MainPage, a master-detail page's Detail, the top of a stack.
        /// </summary>
        public Page Shown => Read(() =>
        {
            var page = App.MainPage;
            while (page is MasterDetailPage || page is NavigationPage)
            {
                page = page is MasterDetailPage master ? master.Detail : ((NavigationPage)page).CurrentPage;
            }
            return page;
        });


        public static T Read<T>(Func<T> read) => Platform.Invoke(read);

        public static void Do(Action action) => Platform.Invoke(action);

        /// <summary>
        /// Waits until the condition holds on the main loop.
        /// </summary>
        public static void Until(Func<bool> condition, string what)
        {
            for (var waited = 0; waited < 20000; waited += 50)
            {
                if (Read(condition))
                {
                    return;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("Timed out waiting for " + what);
        }

        public void UntilWritten(string text) => Until(() => Output.Contains(text), text);

        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element =>
            Read(() => root.Descendants().OfType<T>().First(e => match == null || match(e)));
    }
}
