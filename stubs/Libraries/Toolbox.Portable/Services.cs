// Stand-in for Toolbox.Portable's platform service interfaces (not served by NuGet): called members
// only. The platform head implements them.
using System.Globalization;
using System.Threading.Tasks;
using Toolbox.Portable.Infrastructure;

namespace Toolbox.Portable.Services
{
    public interface IBaseUrl
    {
        string Get();
        string DocumentsPath();
        string FileRoot();
    }

    public interface IFileStorageService
    {
        void CreateDirectory(string path);
        bool FileExists(string path);
        void DeleteFile(string path);
        void SaveFile(byte[] bytes, string path);
    }

    public interface ILaunchAppService
    {
        Task<bool> LaunchApp(string uri, string appUri);
    }

    public interface ILocalizeService
    {
        CultureInfo GetCurrentCultureInfo();
    }

    public interface ILocationService
    {
    }

    public interface IAlertService
    {
    }

    public enum LogType
    {
        Error
    }

    public interface ILoggingService
    {
        void Log(LogType logType, string message);
    }

    /// <summary>
    /// Static front of the registered ILoggingService.
    /// </summary>
    public static class Logger
    {
        public static void Error(string message)
        {
            ServiceContainer.Resolve<ILoggingService>().Log(LogType.Error, message);
        }
    }
}
