/*
 * Downloads the content package for the selected country and saves it as a zip under that
 * country's sync folder. It then extracts the zip, records the sync time and refreshes splash
 * settings from the new data. The request URL depends on the settings country and its last stored
 * sync time, so a repeated sync includes that time in the request. Progress reaches
 * OnProgressChanged listeners during the download and once more before extraction. Failures are
 * logged and reported as false rather than thrown.
 */
using Raldetia.Employee.Mobile.Common.Configs;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Common.Services.Impl
{
    public class FileDownloadService : IFileDownloadService
    {
        /// <summary>
        /// Numeric fields default to -1, meaning unknown. The extraction notice sets only Message
        /// and leaves them at -1.
        /// </summary>
        public class ProgressEventArgs : EventArgs
        {
            public long Count { get; set; } = -1;
            public long Total { get; set; } = -1;
            public double Percentage { get; set; } = -1;
            public string Message { get; set; }
        }

        public event EventHandler<ProgressEventArgs> OnProgressChanged;
        private const string ZipFileName = "downloaded.zip";

        // Saves to [root]/SyncData/[Country]/downloaded.zip
        private readonly IBaseUrl _baseUrlService = ServiceContainer.Resolve<IBaseUrl>();
        /// <summary>
        /// Evaluated on every access, so a change to the settings country redirects later saves
        /// without rebuilding the service.
        /// </summary>
        private string LocalSyncDataPath => System.IO.Path.Combine(_baseUrlService.DocumentsPath(), AppConstants.SyncDataFolder, _settingsService.Country);
        private string LocalFilePath => System.IO.Path.Combine(LocalSyncDataPath, ZipFileName);


        private readonly IFileStorageService _fileStorageService = ServiceContainer.Resolve<IFileStorageService>();
        private readonly IFileZipService _fileZipService = ServiceContainer.Resolve<IFileZipService>();
        private readonly ILoggingService _loggingService = ServiceContainer.Resolve<ILoggingService>();
        private readonly ISettingsService _settingsService = ServiceContainer.Resolve<ISettingsService>();
        private readonly ISplashService _splashService = ServiceContainer.Resolve<ISplashService>();

        /// <summary>
        /// Returns true only when both download and extraction succeed. A 304 Not Modified reply
        /// still records a fresh sync time but returns false.
        /// </summary>
        public async Task<bool> FileDownload(string url)
        {
            try
            {
                using (var webClient = new WebClient())
                {
                    webClient.DownloadProgressChanged += OnWebClientOnDownloadDataProgress;
                    var syncUrl = GetSyncUrl(url, _settingsService.Country, _settingsService.SyncTimes);
                    var response = await webClient.DownloadDataTaskAsync(new Uri(syncUrl));
                    webClient.DownloadProgressChanged -= OnWebClientOnDownloadDataProgress;
                    OnProgressChanged?.Invoke(this, new ProgressEventArgs { Message = "Extracting Files" });
                    // Sync time and splash data are updated only after a successful extraction. A
                    // failed unzip leaves the stored time unchanged, so the next sync builds the
                    // same request.
                    if (!CreateOrOverwriteDirectory(response))
                    {
                        return false;
                    }
                    UpdateSettingsSyncData();
                    UpdateSettingsSplashData();
                    return true;
                }
            }
            catch (WebException we)
            {
                // A 304 status means the server has nothing newer than the stored time, so only
                // the timestamp is refreshed; any other web error is logged.
                if (we.Response is HttpWebResponse httpResponse && httpResponse.StatusCode == HttpStatusCode.NotModified)
                {
                    UpdateSettingsSyncData();
                }
                else
                {
                    _loggingService.Log(LogType.Error, we.Message);
                }
            }
            catch (Exception e)
            {
                _loggingService.Log(LogType.Error, e.Message);
            }
            return false;
        }

        /// <summary>
        /// Example with base url 'U'. No country gives 'U/metadata'. Country 'FR' with no stored
        /// time gives 'U/filter/country/fr'. Once a time is stored, it gives 'U/filter/country/fr/'
        /// followed by that time. The dictionary key keeps its original casing; only the URL
        /// segment is lowercased.
        /// </summary>
        private static string GetSyncUrl(string url, string country , IReadOnlyDictionary<string, string> syncTimes)
        {
            // Fall back to global metadata
            if (string.IsNullOrEmpty(country))
            {
                return url + "/metadata";
            }

            // If synced before append date
            if (syncTimes.ContainsKey(country))
            {
                return url + "/filter/country/" + country.ToLowerInvariant() + "/" + syncTimes[country];
            }

            // Fall back to first download
            return url + "/filter/country/" + country.ToLowerInvariant();
        }

        private void OnWebClientOnDownloadDataProgress(object s, DownloadProgressChangedEventArgs e)
        {
            var bytesCount = e.BytesReceived;
            var percent = e.ProgressPercentage;
            var webClient = (WebClient)s;
            var total = e.TotalBytesToReceive;
            // When the total is reported as -1, the code falls back to a Content-Length response
            // header if one is present; otherwise Total stays -1.
            if (total == -1 && webClient.ResponseHeaders.AllKeys.Contains("Content-Length"))
            {
                total = long.Parse(webClient.ResponseHeaders["Content-Length"]);
            }

            var progressArgs = new ProgressEventArgs { Count = bytesCount, Total = total, Percentage = percent, Message = "Download Content" };
            OnProgressChanged?.Invoke(this, progressArgs);
        }

        /// <summary>
        /// Creates the folder first and deletes any earlier zip, so SaveFile writes a fresh copy.
        /// The unzip result becomes the result of this method.
        /// </summary>
        private bool CreateOrOverwriteDirectory(byte[] bytes)
        {
            // Create folders if they do not exist
            _fileStorageService.CreateDirectory(LocalSyncDataPath);

            // Remove prior download if it exists
            if (_fileStorageService.FileExists(LocalFilePath))
            {
                _fileStorageService.DeleteFile(LocalFilePath);
            }

            // Save It
            _fileStorageService.SaveFile(bytes, LocalFilePath);

            // Extract It; a failed extraction fails the sync, so no sync time is stored
            return _fileZipService.Unzip(LocalFilePath);
        }

        private void UpdateSettingsSyncData()
        {
            // Only when a country is set
            if (!string.IsNullOrEmpty(_settingsService.Country))
            {
                // Set Last Update Timestamp 
                var syncTimes = _settingsService.SyncTimes;
                // Stored in the round-trip 'O' format, which GetSyncUrl appends to the next
                // request path for this country.
                syncTimes[_settingsService.Country] = DateTime.UtcNow.ToString("O");
                // Reassigns the dictionary so the settings setter runs with the updated map.
                _settingsService.SyncTimes = syncTimes;
                _settingsService.DataUpdated = true;
            }
        }

        /// <summary>
        /// Called after extraction. It reads splash data for the settings country and copies its
        /// menu, image and transition values into settings.
        /// </summary>
        private void UpdateSettingsSplashData()
        {
            var splashData = _splashService.GetSplashDataAsync(_settingsService.Country);
            _settingsService.OpenMenuOnLaunch = splashData.OpenMenuOnLaunch;
            _settingsService.BackgroundImage = splashData.BackgroundImage;
            _settingsService.LogoImage = splashData.LogoImage;
            _settingsService.AnimationPageTransitions = splashData.AnimationPageTransitions;
            _settingsService.OpenMenuOnBackNavigation = splashData.OpenMenuOnBackNavigation;
        }
    }
}
