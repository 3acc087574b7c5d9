/*
 * Packs directories into zip archives, unpacks them with progress reports, and gzips strings as
 * UTF-8. Each public directory method opens a logging correlation scope, makes sure the target
 * folder exists through IFileSystem, then calls a private worker. Each worker catches any failure
 * and passes it to a virtual fallback that by default rethrows, so subclasses can supply another
 * way to pack or unpack. Entry extraction is also virtual and checks that each entry's destination
 * stays inside the target folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Logging;

namespace BrariVan.Toolbar.Foundation.Compression
{
    [ManualRegistration]
    public class CompressionService : ICompressionService
    {
        /// <summary>
        /// Protected so subclasses, which can override the fallbacks and entry extraction, share
        /// the same file system access.
        /// </summary>
        protected readonly IFileSystem _fileSystem;
        private static readonly ILog Log = LogManager.GetLogger<CompressionService>();

        public CompressionService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public void CompressDirectory(string directoryPath, string archiveFilePath)
        {
            using (LogContextExtensions.CreateCorrelationIdContext("CompressionService.CompressDirectory", null, false))
            {
                Log.Debug("Compressing directory '" + directoryPath + "' to file '" + archiveFilePath + "'");
                // The archive's parent folder is created first because the archive is built
                // elsewhere and then moved to this path; GetDirectoryName returns null for a root
                // path, which skips the check.
                var path = Path.GetDirectoryName(archiveFilePath);
                if (path != null && !_fileSystem.DirectoryExists(path))
                {
                    Log.Debug("Creating target directory '" + path + "'");
                    _fileSystem.CreateDirectory(path);
                }
                CompressDirectoryInternal(directoryPath, archiveFilePath);
            }

        }

        public void DecompressDirectory(string archiveFilePath, string directoryPath, Action<CompressionProgressArgs> progressCallback = null)
        {
            using (LogContextExtensions.CreateCorrelationIdContext("CompressionService.DecompressDirectory", null, false))
            {
                Log.Debug("Decompressing file '" + archiveFilePath + "' to directory '" + directoryPath + "'");
                if (!_fileSystem.DirectoryExists(directoryPath))
                {
                    Log.Debug("Creating target directory '" + directoryPath + "'");
                    _fileSystem.CreateDirectory(directoryPath);
                }
                DecompressDirectoryInternal(archiveFilePath, directoryPath, progressCallback);
            }
        }

        /// <summary>
        /// Returns the gzip bytes of the string's UTF-8 encoding; any failure, including a null
        /// string, is logged and rethrown wrapped in a plain Exception.
        /// </summary>
        public async Task<byte[]> CompressString(string str)
        {
            try
            {
                byte[] utf8Bytes = Encoding.UTF8.GetBytes(str);

                using (var msi = new MemoryStream(utf8Bytes))
                using (var mso = new MemoryStream())
                {
                    // The GZipStream must be disposed before mso.ToArray so its final block and
                    // footer are written out.
                    using (var gs = new GZipStream(mso, CompressionMode.Compress))
                    {
                        await msi.CopyToAsync(gs).ConfigureAwait(false);
                    }

                    return mso.ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Cannot zip string", ex);

                throw new Exception("Cannot zip provided string", ex);
            }
        }

        /// <summary>
        /// Reverses CompressString; data that is not valid gzip surfaces as an ArgumentException
        /// naming compressedBytes, with the cause as inner exception.
        /// </summary>
        public async Task<string> DecompressString(byte[] compressedBytes)
        {
            try
            {
                using (var msi = new MemoryStream(compressedBytes))
                using (var mso = new MemoryStream())
                {
                    using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                    {
                        await gs.CopyToAsync(mso).ConfigureAwait(false);
                    }

                    return Encoding.UTF8.GetString(mso.ToArray());
                }
            }
            catch (Exception ex)
            {
                Log.Error("Cannot unzip string", ex);

                throw new ArgumentException("Cannot unzip provided data", nameof(compressedBytes), ex);
            }
        }

        private void DecompressDirectoryInternal(string archiveFilePath, string extractPath, Action<CompressionProgressArgs> progressCallback = null)
        {
            Log.DebugFormat("Decompressing file '{0}' to directory '{1}'", archiveFilePath, extractPath);
            try
            {
                // The first report is 0 of 100, i.e. 0%, before the archive is opened.
                if (progressCallback != null)
                {
                    progressCallback.Invoke(new CompressionProgressArgs(100, 0));
                }
                // Normalized to a full path ending in a separator, so the prefix check in
                // ExtractArchiveEntry cannot accept a sibling folder, e.g. C:\out2\x against
                // C:\out.
                extractPath = Path.GetFullPath(extractPath);
                if (!extractPath.EndsWith("" + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                {
                    extractPath += Path.DirectorySeparatorChar;
                }
                var fileInfo = _fileSystem.GetFileInfo(archiveFilePath);
                // Progress is the running sum of entry compressed sizes over the archive file's
                // size, reported before each entry is extracted. For a 1000-byte archive with
                // entries of 300 and 500 compressed bytes, the reports are 30% and 80%. The final
                // call sets 100%.
                var totalBytesToProcess = fileInfo.Length;
                using (var archive = ZipFile.OpenRead(archiveFilePath))
                {
                    long progress = 0;
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        progress += entry.CompressedLength;
                        if (progressCallback != null)
                        {
                            progressCallback.Invoke(new CompressionProgressArgs(totalBytesToProcess, progress));
                        }
                        ExtractArchiveEntry(extractPath, entry);
                    }
                }
                if (progressCallback != null)
                {
                    progressCallback.Invoke(new CompressionProgressArgs(totalBytesToProcess, totalBytesToProcess));
                }
            }
            catch (Exception e)
            {
                // Failures anywhere above, including a missing or corrupt archive, go to
                // DecompressFallback; the success message below is logged whenever the fallback
                // returns without throwing.
                Log.Error("Couldn't unpack " + archiveFilePath + ". Trying fallback", e);
                DecompressFallback(e, archiveFilePath, extractPath, progressCallback);
            }
            Log.InfoFormat("Successfully decompressed file '{0}' to directory '{1}'", archiveFilePath, extractPath);
        }

        protected virtual void ExtractArchiveEntry(string extractPath, ZipArchiveEntry entry)
        {
            // Gets the full path to ensure that relative segments are removed.
            // Assert that unpacked directory path is inside 'extractPath' directory,
            // since entry.FullName might have zip slip vulnerability: https://snyk.io/research/zip-slip-vulnerability
            // For more information: https://github.com/dotnet/runtime/issues/49401#issuecomment-802716408
            string destinationPath = Path.GetFullPath(Path.Combine(extractPath, entry.FullName));
            if (!destinationPath.StartsWith(extractPath, StringComparison.Ordinal))
            {
                Log.Warn("Skipping file '" + entry.FullName + "' because destination path '" + destinationPath + "' would be outside of intended extraction path '" + extractPath);
                return;
            }

            // For a folder entry such as "docs/", the combined path ends in a separator, so
            // GetDirectoryName yields the folder itself and it is created before the early return
            // below.
            var destinationDir = Path.GetDirectoryName(destinationPath);
            if (!String.IsNullOrEmpty(destinationDir) && !Directory.Exists(destinationDir))
            {
                Directory.CreateDirectory(destinationDir);
            }
            if (IsDirectory(entry))
            {
                return;
            }

            // The true argument overwrites a file already at the destination.
            entry.ExtractToFile(destinationPath, true);
        }

        private void CompressDirectoryInternal(string directoryPath, string archiveFilePath)
        {
            try
            {
                // Zips into a randomly named file in the temp folder first, so the target is only
                // replaced once a complete archive exists.
                string tempFilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Log.Debug("Compressing to temp file '" + tempFilePath + "'");
                ZipFile.CreateFromDirectory(directoryPath, tempFilePath);
                Log.Debug("Successfully compressed to temp file '" + tempFilePath + "'");

                if (File.Exists(archiveFilePath))
                {
                    Log.Debug("Target file " + archiveFilePath + " already exists and will be overwritten.");
                    // An existing archive is deleted first because this File.Move overload throws
                    // when the destination exists.
                    File.Delete(archiveFilePath);
                }

                Log.Debug("Moving archive from temp location " + tempFilePath + " to " + archiveFilePath + ".");
                File.Move(tempFilePath, archiveFilePath);
            }
            catch (Exception e)
            {
                Log.Error("Couldn't pack " + archiveFilePath + ". Trying fallback", e);
                CompressFallback(e, directoryPath, archiveFilePath);
            }
            Log.InfoFormat("Successfully compressed directory '{0}' to file '{1}'", directoryPath, archiveFilePath);
        }

        protected bool IsDirectory(ZipArchiveEntry entry)
        {
            // Zip entry names ending in a slash or backslash denote folders and carry no file
            // data.
            return entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\");
        }

        protected virtual void DecompressFallback(Exception exception, string archiveFilePath, string directoryPath, Action<CompressionProgressArgs> progressCallback)
        {
            // The default fallbacks rethrow the caught exception; an override that returns
            // normally makes the operation count as successful and log success.
            throw exception;
        }

        protected virtual void CompressFallback(Exception exception, string directoryPath, string archiveFilePath)
        {
            throw exception;
        }
    }
}
