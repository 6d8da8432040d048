/*
 * Runs FileDownloadService.FileDownload against the test sync server on fresh data folders. The
 * tests check what lands in SyncData, which sync times and splash settings are stored, and which
 * progress events are raised. Metadata syncs when no country is chosen. With a country set, the
 * first sync fetches its archive and the next one is answered as not modified. A failure returns
 * false, is logged and leaves no sync time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Raldetia.Employee.Mobile.Common.Services.Impl;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Stubs.HeadlessPlatform;
using Toolbox.Portable.Infrastructure;
using Xunit;

namespace Raldetia.Employee.Mobile.Tests
{
    /// <summary>
    /// The sync job through the program's FileDownloadService against the sync server stand-in.
    /// </summary>
    public class SyncTests
    {
        private readonly string _syncData;
        private readonly ISettingsService _settings;
        private readonly IFileDownloadService _download;
        /// <summary>
        /// Filled, in the order the events arrive, by the OnProgressChanged handler that the
        /// constructor attaches.
        /// </summary>
        private readonly List<FileDownloadService.ProgressEventArgs> _progress = new List<FileDownloadService.ProgressEventArgs>();

        public SyncTests()
        {
            _syncData = TestContent.BeginServices();
            _settings = ServiceContainer.Resolve<ISettingsService>();
            _download = ServiceContainer.Resolve<IFileDownloadService>();
            _download.OnProgressChanged += (sender, progress) => _progress.Add(progress);
        }

        [Fact]
        public async Task MetadataSyncsIntoSyncDataWithProgress()
        {
            // On the main loop, as the app syncs on its UI thread, so progress arrives in order
            Platform.Init();
            Assert.True(await Platform.Invoke(() => _download.FileDownload(TestSyncServer.Url)));

            // With no country set, only the metadata files arrive at the top of SyncData, and no
            // sync time is stored.
            Assert.True(File.Exists(Path.Combine(_syncData, "Countries.json")));
            Assert.True(File.Exists(Path.Combine(_syncData, "Personae.json")));
            Assert.Empty(_settings.SyncTimes);
            Assert.Contains(_progress, p => p.Count > 0 && p.Total >= p.Count && p.Message == "Download Content");
            // The last progress event is the extraction step.
            Assert.Equal("Extracting Files", _progress.Last().Message);
        }

        [Fact]
        public async Task CountrySyncsFirstInFullThenAnswersNotModified()
        {
            _settings.Country = "Ireland";

            Assert.True(await _download.FileDownload(TestSyncServer.Url));
            Assert.True(File.Exists(Path.Combine(_syncData, "Ireland", "ContentElement.json")));
            Assert.True(File.Exists(Path.Combine(_syncData, "Ireland", "Images", "hr.png")));
            Assert.True(_settings.DataUpdated);
            // The background comes from Ireland's Countries.json entry, ireland.png, not from the
            // archive's splash-Ireland.png.
            Assert.Equal(("ireland.png", "logo.png", false, false), (_settings.BackgroundImage, _settings.LogoImage, _settings.OpenMenuOnLaunch, _settings.AnimationPageTransitions));
            var firstSync = DateTime.Parse(_settings.SyncTimes["Ireland"]);

            _settings.DataUpdated = false;
            File.WriteAllText(Path.Combine(_syncData, "Ireland", "Splash.json"), "{}");
            // The pause makes the next sync time strictly later than the first.
            await Task.Delay(20);

            // The server answers not modified, so FileDownload returns false and the local file
            // stays as written. The sync time still advances, and DataUpdated is set again.
            Assert.False(await _download.FileDownload(TestSyncServer.Url));
            Assert.Equal("{}", File.ReadAllText(Path.Combine(_syncData, "Ireland", "Splash.json")));
            Assert.True(DateTime.Parse(_settings.SyncTimes["Ireland"]) > firstSync);
            Assert.True(_settings.DataUpdated);
        }

        [Fact]
        public async Task UnreachableServerOrCorruptArchiveIsLoggedAndAnswersFalse()
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                // The request to port 1 on the loopback address fails and is logged, and SyncData
                // stays missing or empty.
                Assert.False(await _download.FileDownload("http://127.0.0.1:1/api/sync"));
                Assert.Contains("Log Error:", output.ToString());
                Assert.False(Directory.Exists(_syncData) && Directory.EnumerateFileSystemEntries(_syncData).Any());

                // An archive that does not extract leaves no sync time, so the next sync fetches it all
                var api = TestContent.NewFolder();
                // The file sits at filter/country/ireland under a folder reached by a file URI,
                // and the request for Ireland is expected to read it as its archive.
                Directory.CreateDirectory(Path.Combine(api, "filter", "country"));
                File.WriteAllText(Path.Combine(api, "filter", "country", "ireland"), "not a zip");
                _settings.Country = "Ireland";
                Assert.False(await _download.FileDownload(new Uri(api).AbsoluteUri));
                Assert.Empty(_settings.SyncTimes);
                Assert.False(_settings.DataUpdated);
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
