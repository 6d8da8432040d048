// Stand-in for the content sync server. It zips a folder of the content folder on each request:
//   /api/sync/metadata                        the metadata folder (Countries.json, Personae.json)
//   /api/sync/filter/country/{country}        that country's folder, its name matched without regard to case
//   /api/sync/filter/country/{country}/{time} the same, or 304 when no file in it changed after that time
// Start: dotnet run --project stubs/SyncServer -- --urls http://127.0.0.1:5080 --content DIR
// (DIR defaults to SampleContent beside this file).
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Stubs.SyncServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = WebApplication.Create(args);
            var content = Path.GetFullPath(app.Configuration["content"] ?? Path.Combine(app.Environment.ContentRootPath, "SampleContent"));

            app.MapGet("/api/sync/metadata", () => Zip(Path.Combine(content, "metadata")));
            app.MapGet("/api/sync/filter/country/{country}", (string country) => ZipCountry(content, country, null));
            app.MapGet("/api/sync/filter/country/{country}/{time}", (string country, string time) =>
                ZipCountry(content, country, DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime()));
            app.Run();
        }

        private static IResult ZipCountry(string content, string country, DateTime? since)
        {
            var folder = Directory.EnumerateDirectories(content)
                .FirstOrDefault(d => string.Equals(Path.GetFileName(d), country, StringComparison.OrdinalIgnoreCase) && Path.GetFileName(d) != "metadata");
            if (folder == null)
            {
                return Results.NotFound();
            }
            if (since != null && Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).All(f => File.GetLastWriteTimeUtc(f) <= since))
            {
                return Results.StatusCode(StatusCodes.Status304NotModified);
            }
            return Zip(folder);
        }

        private static IResult Zip(string folder)
        {
            var zip = new MemoryStream();
            ZipFile.CreateFromDirectory(folder, zip);
            return Results.File(zip.ToArray(), "application/zip", "sync.zip");
        }
    }
}
