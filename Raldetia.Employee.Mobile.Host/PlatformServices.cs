/*
 * Desktop versions of the Toolbox platform services, which Program.Begin hands to Bootstrap in
 * place of a phone's. Files go straight to System.IO, links open through Device.OpenUri, the
 * culture is the process's current culture, and log lines go to standard output. The location and
 * alert services add no members.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Toolbox.Portable.Services;
using Xamarin.Forms;

namespace Raldetia.Employee.Mobile.Host
{
    public class BaseUrl : IBaseUrl
    {
        private readonly string _documentsPath;

        public BaseUrl(string documentsPath)
        {
            // The path is resolved against the working directory once, here, so a relative data
            // folder keeps pointing at the same place if the working directory changes later.
            _documentsPath = Path.GetFullPath(documentsPath);
        }

        /// <summary>
        /// The base URL of the web page's stylesheets: the program's folder.
        /// </summary>
        public string Get() => new Uri(AppContext.BaseDirectory).AbsoluteUri;

        public string DocumentsPath() => _documentsPath;

        public string FileRoot() => "file://";
    }

    public class FileStorageService : IFileStorageService
    {
        public void CreateDirectory(string path) => Directory.CreateDirectory(path);

        public bool FileExists(string path) => File.Exists(path);

        public void DeleteFile(string path) => File.Delete(path);

        /// <summary>
        /// This overwrites an existing file, and the folder must already exist, for example by
        /// calling CreateDirectory first.
        /// </summary>
        public void SaveFile(byte[] bytes, string path) => File.WriteAllBytes(path, bytes);
    }

    /// <summary>
    /// No other app is installed here: an app link answers false, a web link opens through the
    /// platform.
    /// </summary>
    public class LaunchAppService : ILaunchAppService
    {
        public Task<bool> LaunchApp(string uri, string appUri)
        {
            if (appUri != null)
            {
                return Task.FromResult(false);
            }
#pragma warning disable CS0618 // the platform's own way to open a link in Xamarin.Forms 5
            // A relative or malformed uri throws UriFormatException here, before anything is
            // opened.
            Device.OpenUri(new Uri(uri));
#pragma warning restore CS0618
            return Task.FromResult(true);
        }
    }

    public class LocalizeService : ILocalizeService
    {
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentCulture;
    }

    public class LocationService : ILocationService
    {
    }

    public class AlertService : IAlertService
    {
    }

    public class LoggingService : ILoggingService
    {
        public void Log(LogType logType, string message) => Console.WriteLine($"Log {logType}: {message}");
    }
}
