/*
 * Contract for downloading a URL with a boolean result and progress events; ProgressEventArgs is
 * the nested type brought in by the using static directive.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Raldetia.Employee.Mobile.Common.Configs;
using static Raldetia.Employee.Mobile.Common.Services.Impl.FileDownloadService;
namespace Raldetia.Employee.Mobile.Common.Services.Interfaces
{
    public interface IFileDownloadService
    {
        event EventHandler<ProgressEventArgs> OnProgressChanged;
        Task<bool> FileDownload(string url);
    }
}
