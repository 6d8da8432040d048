// Stand-in for the phone platform: a headless Xamarin.Forms platform. No phone and no
// Xamarin.Forms backend runs on this machine, so this does the phone's part and no more: it sets
// Device.PlatformServices, Device.Info and the system resources, reports Android, runs a main loop
// for BeginInvokeOnMainThread and timers, sends Appearing and Disappearing as pages are shown and
// hidden, answers alerts as a tap on their button, and writes pages, alerts and links to
// standard output.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.HeadlessPlatform
{
    public static class Platform
    {
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private static Thread _mainThread;
        private static List<Page> _shown = new List<Page>();

        public static bool IsMainThread => Thread.CurrentThread == _mainThread;

        /// <summary>
        /// The page on top of the shown pages, on the main loop.
        /// </summary>
        public static Page ShownPage => _shown.LastOrDefault();

        /// <summary>
        /// Sets Xamarin.Forms up for this platform and starts the main loop on its own thread.
        /// </summary>
        public static void Init()
        {
            if (_mainThread != null)
            {
                return;
            }
            Device.PlatformServices = new PlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Queue, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"Alert: {alert.Title}: {alert.Message}");
                alert.SetResult(alert.Accept != null);
            });
            _mainThread = new Thread(RunLoop) { IsBackground = true, Name = "Main" };
            _mainThread.Start();
        }

        public static void BeginInvoke(Action action) => Queue.Add(action);

        /// <summary>
        /// Runs the function on the main loop and waits for its result.
        /// </summary>
        public static T Invoke<T>(Func<T> function)
        {
            if (IsMainThread)
            {
                return function();
            }
            var result = new TaskCompletionSource<T>();
            BeginInvoke(() =>
            {
                try
                {
                    result.SetResult(function());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        public static void Invoke(Action action) => Invoke(() => { action(); return true; });

        /// <summary>
        /// Blocks the calling thread for as long as the program runs.
        /// </summary>
        public static void Join() => _mainThread.Join();

        private static void RunLoop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainLoopContext());
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    UpdateShownPages();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Unhandled exception on the main loop: " + e);
                }
            }
        }

        /// <summary>
        /// The shown pages are the application's MainPage, a master-detail page's Detail and the
        /// top of a navigation stack. Pages that left them disappear; new ones appear.
        /// </summary>
        private static void UpdateShownPages()
        {
            var shown = new List<Page>();
            for (var page = Application.Current?.MainPage; page != null;)
            {
                shown.Add(page);
#pragma warning disable CS0618 // MasterDetailPage is what the app uses
                page = page is MasterDetailPage master ? master.Detail : (page as NavigationPage)?.CurrentPage;
#pragma warning restore CS0618
            }
            var hidden = _shown.Except(shown).Reverse().ToList();
            var appeared = shown.Except(_shown).ToList();
            _shown = shown;
            foreach (var page in hidden)
            {
                page.SendDisappearing();
            }
            foreach (var page in appeared)
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
                Console.WriteLine($"Page appeared: {page.GetType().Name} \"{page.Title}\"");
            }
        }

        private class MainLoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => BeginInvoke(() => callback(state));

            public override void Send(SendOrPostCallback callback, object state) => Invoke(() => callback(state));
        }

        private class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !IsMainThread;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => BeginInvoke(action);

            public Ticker CreateTicker() => new MainLoopTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 12;
                    case NamedSize.Medium: return 16;
                    case NamedSize.Large: return 20;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                throw new NotSupportedException("No images are downloaded on the headless platform");

            public IIsolatedStorageFile GetUserStoreForApplication() =>
                throw new NotSupportedException("No isolated storage on the headless platform");

            public void OpenUriAction(Uri uri) => Console.WriteLine("Open link: " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Task.Delay(interval).ContinueWith(_ => BeginInvoke(() =>
                {
                    if (callback())
                    {
                        StartTimer(interval, callback);
                    }
                }));
            }

            public void QuitApplication() => Environment.Exit(0);

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
        }

        private class MainLoopTicker : Ticker
        {
            private bool _enabled;

            protected override void EnableTimer()
            {
                _enabled = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    SendSignals();
                    return _enabled;
                });
            }

            protected override void DisableTimer() => _enabled = false;
        }

        private class HeadlessDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
