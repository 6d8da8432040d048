/*
 * Extracts a downloaded zip into the folder that holds it, replacing existing files through the
 * overwrite extension. Any exception is logged and turned into a false result, which
 * FileDownloadService uses to decide whether the sync succeeded.
 */
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using System;
using System.IO;
using System.IO.Compression;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Common.Services.Impl
{
    public class FileZipService : IFileZipService
    {
        private readonly IFileStorageService _fileStorageService = ServiceContainer.Resolve<IFileStorageService>();
        private readonly ILoggingService _loggingService = ServiceContainer.Resolve<ILoggingService>();

        public bool Unzip(string ziplocation)
        {
            try
            {
                var filePath = Path.GetDirectoryName(ziplocation); // Gets path where we have stored the file to deflate
                using (var archive = ZipFile.OpenRead(ziplocation))
                {
                    // Resolves to the three-argument extension in ZipArchiveExtensions with
                    // overwrite on, so files from an earlier sync are replaced.
                    archive.ExtractToDirectory(filePath, true);
                }
                return true;
            }
            catch (Exception e)
            {
                _loggingService.Log(LogType.Error, e.Message);
            }
            return false;
        }
    }
}
