/*
 * Adds an ExtractToDirectory overload to ZipArchive that can overwrite existing files. Without
 * overwrite it hands off to the framework's own extraction. With overwrite it walks each entry,
 * resolves its full target path, rejects any entry that lands outside the destination, creates
 * parent folders and writes over existing files.
 */
using System;
using System.IO;
using System.IO.Compression;

/// <summary>
/// Partial implementation of System.IO.Compression.ZipArchiveExtensions that allows for overwrite.  Is in newer .NET framework versions
/// </summary>
namespace Raldetia.Employee.Mobile.Common.Services.Impl
{
    public static class ZipArchiveExtensions
    {
        public static void ExtractToDirectory(this ZipArchive archive, string destinationDirectoryName, bool overwrite)
        {
            if (!overwrite)
            {
                archive.ExtractToDirectory(destinationDirectoryName);
                return;
            }

            // A null or empty destination means the current working directory.
            string destinationFullPath = Path.GetFullPath(string.IsNullOrEmpty(destinationDirectoryName) ? Directory.GetCurrentDirectory() : destinationDirectoryName);
            // The trailing separator stops a sibling folder from passing the prefix test. With
            // destination '/d/sync', an entry resolving to '/d/sync2/x' would start with '/d/sync'
            // but not with '/d/sync/'.
            if (!destinationFullPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                destinationFullPath += Path.DirectorySeparatorChar;
            }

            foreach (ZipArchiveEntry file in archive.Entries)
            {
                string completeFileName = Path.GetFullPath(Path.Combine(destinationFullPath, file.FullName));
                // Entries whose '..' segments climb out of the destination stop the whole
                // extraction with an IOException; files already written stay on disk.
                if (!completeFileName.StartsWith(destinationFullPath, StringComparison.Ordinal))
                {
                    throw new IOException("Entry '" + file.FullName + "' is outside the target directory.");
                }

                string directory = Path.GetDirectoryName(completeFileName);

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // An empty Name marks a directory entry such as 'images/', which only needs the
                // folder created above.
                if (file.Name != "")
                    file.ExtractToFile(completeFileName, true);
            }
        }
    }
}
