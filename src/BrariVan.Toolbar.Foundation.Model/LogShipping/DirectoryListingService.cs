/*
 * Writes a text listing of every file and directory under a root folder into a target file, one
 * line per entry, sorted by full path. CreateListing walks the tree through the injected file
 * system, resolves each entry's path with GetFullPathSafe, and formats the entries that resolved
 * with FormatFileSystemInfo. Entries whose path cannot be resolved are left out, and one notice
 * line at the top says so.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.IO;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    internal class DirectoryListingService : IDirectoryListingService
    {
        private static readonly ILog Log = LogManager.GetLogger<DirectoryListingService>();
        /// <summary>
        /// Reflection handle to the non-public FullPath field of FileSystemInfo, looked up once, on
        /// the first fallback; if the field is absent, Value is null and the GetValue call below
        /// throws.
        /// </summary>
        private static readonly Lazy<FieldInfo> FullPathField = new Lazy<FieldInfo>(() => typeof(System.IO.FileSystemInfo).GetField("FullPath", BindingFlags.Instance | BindingFlags.NonPublic));

        private readonly IFileSystem _fileSystem;

        public DirectoryListingService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public async Task CreateListing(string directoryPath, string filePath)
        {
            // The writer owns the opened stream, so leaving the using block flushes and closes the
            // listing file.
            using (var fileWriter = new StreamWriter(_fileSystem.OpenFileForWrite(filePath)))
            {
                var fileSystemInfos = _fileSystem.GetFileSystemInfosRecursively(directoryPath)
                    .Select(x => new
                    {
                        FullPath = GetFullPathSafe(x),
                        Info = x
                    })
                    .OrderBy(x => x.FullPath)
                    .ToArray();

                // Written before the loop, so the notice is always the first line of the listing.
                if (fileSystemInfos.Any(x => string.IsNullOrEmpty(x.FullPath)))
                {
                    await fileWriter.WriteLineAsync("Some files were skipped. Details are in the log.");
                }

                foreach (var fsInfo in fileSystemInfos.Where(x => !string.IsNullOrEmpty(x.FullPath)))
                {
                    await fileWriter.WriteLineAsync(FormatFileSystemInfo(fsInfo.FullPath, fsInfo.Info, directoryPath));
                }
            }
        }

        private static string FormatFileSystemInfo(string fullPath, FileSystemInfo fileSystemInfo, string rootDir)
        {
            // Cuts rootDir.Length characters without checking the prefix: root C:\logs and
            // C:\logs\app\a.txt give \app\a.txt, keeping the leading separator.
            var filePathRelative = fullPath.Substring(rootDir.Length);
            var creationTimeUtc = fileSystemInfo.CreationTimeUtc;
            var lastWriteTimeUtc = fileSystemInfo.LastWriteTimeUtc;
            var attributes = fileSystemInfo.Attributes;
            var fileLength = "<dir>";
            if (fileSystemInfo is FileInfo fileInfo)
            {
                // Length uses the invariant culture; the two timestamps below are formatted by the
                // interpolation in the current culture.
                fileLength = fileInfo.Length.ToString(CultureInfo.InvariantCulture);
            }

            return $"{filePathRelative} | {fileLength} | {lastWriteTimeUtc} | {creationTimeUtc} | {attributes}";
        }

        // https://github.com/dotnet/runtime/issues/83226#issuecomment-1571854181
        private static string GetFullPathSafe(System.IO.FileSystemInfo fileSystemInfo)
        {
            // FullName can throw IOException. The fallback reads the stored field instead; if that
            // also fails, both exceptions are logged and the empty result makes CreateListing skip
            // the entry.
            try
            {
                return fileSystemInfo.FullName;
            }
            catch (System.IO.IOException ioe)
            {
                try
                {
                    return (string)FullPathField.Value.GetValue(fileSystemInfo);
                }
                catch (Exception e)
                {
                    Log.WarnFormat("Exception during extracting full path", e);
                    Log.WarnFormat("Previous IO exception", ioe);
                    return string.Empty;
                }
            }
        }
    }
}
