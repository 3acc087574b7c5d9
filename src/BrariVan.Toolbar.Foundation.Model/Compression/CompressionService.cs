/*
 * Packs directories into zip archives and unpacks them, and gzips UTF-8 strings to bytes and back.
 * Each directory operation first creates any missing target directory, then tries
 * System.IO.Compression, and on any exception retries the whole job with SharpCompress. Packing
 * builds the archive in a temp file and then moves it over the target. Unpacking normalizes the
 * extraction path and skips entries that resolve outside it. ExtractArchiveEntry is virtual and
 * protected, so subclasses can change how a single entry is written while keeping the surrounding
 * loop and fallback.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Logging;
using SharpCompress.Common;
using SharpCompress.Readers;
using SharpCompress.Writers;

namespace BrariVan.Toolbar.Foundation.Model.Compression
{
    [ManualRegistration]
    public class CompressionService : ICompressionService
    {
        private static readonly ILog Log = LogManager.GetLogger<CompressionService>();
        /// <summary>
        /// Used for directory checks and creation, and to read the archive length for progress.
        /// </summary>
        private readonly IFileSystem _fileSystem;

        public CompressionService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Only the archive's parent folder is created here; GetDirectoryName returns null for a
        /// root path, which skips that step.
        /// </summary>
        public void CompressDirectory(string directoryPath, string archiveFilePath)
        {
            using (LogContextExtensions.CreateCorrelationIdContext("CompressionService.CompressDirectory"))
            {
                Log.Debug($"Compressing directory '{directoryPath}' to file '{archiveFilePath}'");
                var directory = Path.GetDirectoryName(archiveFilePath);
                if (directory != null && !_fileSystem.DirectoryExists(directory))
                {
                    Log.Debug($"Creating target directory '{directory}'");
                    _fileSystem.CreateDirectory(directory);
                }

                CompressDirectoryInternal(directoryPath, archiveFilePath);
            }
        }

        /// <summary>
        /// The destination folder is created before extraction starts, so extraction can write into
        /// it directly.
        /// </summary>
        public void DecompressDirectory(string archiveFilePath, string directoryPath, Action<CompressionProgressArgs> progressCallback = null)
        {
            using (LogContextExtensions.CreateCorrelationIdContext("CompressionService.DecompressDirectory"))
            {
                Log.Debug($"Decompressing file '{archiveFilePath}' to directory '{directoryPath}'");
                if (!_fileSystem.DirectoryExists(directoryPath))
                {
                    Log.Debug($"Creating target directory '{directoryPath}'");
                    _fileSystem.CreateDirectory(directoryPath);
                }

                DecompressDirectoryInternal(archiveFilePath, directoryPath, progressCallback);
            }
        }

        /// <summary>
        /// A null str makes GetBytes throw, and that exception, like any other failure here, is
        /// logged and rethrown wrapped in a plain Exception.
        /// </summary>
        public async Task<byte[]> CompressString(string str)
        {
            try
            {
                var bytes = System.Text.Encoding.UTF8.GetBytes(str);
                using var msi = new MemoryStream(bytes);
                using var mso = new MemoryStream();
                // The GZipStream is disposed in its own block before ToArray, so the gzip trailer
                // has been written when the bytes are read.
                using (var gs = new GZipStream(mso, CompressionMode.Compress))
                {
                    await msi.CopyToAsync(gs).ConfigureAwait(false);
                }
                return mso.ToArray();
            }
            catch (Exception e)
            {
                Log.Error("Cannot zip string", e);
                throw new Exception("Cannot zip provided string", e);
            }
        }

        /// <summary>
        /// Any failure, including input that is not valid gzip data, is rethrown as an
        /// ArgumentException naming compressedBytes.
        /// </summary>
        public async Task<string> DecompressString(byte[] compressedBytes)
        {
            try
            {
                using var msi = new MemoryStream(compressedBytes);
                using var mso = new MemoryStream();
                using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                {
                    await gs.CopyToAsync(mso).ConfigureAwait(false);
                }
                return System.Text.Encoding.UTF8.GetString(mso.ToArray());
            }
            catch (Exception e)
            {
                Log.Error("Cannot unzip string", e);
                throw new ArgumentException("Cannot unzip provided data", nameof(compressedBytes), e);
            }
        }

        private void DecompressDirectoryInternal(
            string archiveFilePath,
            string extractPath,
            Action<CompressionProgressArgs> progressCallback = null)
        {
            Log.DebugFormat("Decompressing file '{0}' to directory '{1}'", archiveFilePath, extractPath);

            try
            {
                // Reports 0 of 100 so listeners see 0% before the archive length is known.
                progressCallback?.Invoke(new CompressionProgressArgs(100, 0));

                // The full path with a trailing separator makes the containment check compare
                // whole folder names. For example, with C:\out\ as the target, an entry resolving
                // to C:\out2\x is rejected, although it would pass a bare prefix test against
                // C:\out.
                extractPath = Path.GetFullPath(extractPath);
                if (!extractPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    extractPath += Path.DirectorySeparatorChar;
                }

                // Progress compares each entry's own compressed length, not a running sum, with
                // the archive file size. For example, a 1000-byte archive with entries of 300 and
                // 500 compressed bytes reports 30%, then 50%, then 100% after the loop.
                var totalBytes = _fileSystem.GetFileInfo(archiveFilePath).Length;
                using (var archive = ZipFile.OpenRead(archiveFilePath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        var currentBytesProcessed = entry.CompressedLength;
                        progressCallback?.Invoke(new CompressionProgressArgs(totalBytes, currentBytesProcessed));

                        ExtractArchiveEntry(extractPath, entry);
                    }
                }

                progressCallback?.Invoke(new CompressionProgressArgs(totalBytes, totalBytes));
            }
            catch (Exception e)
            {
                Log.Error($"Couldn't unpack {archiveFilePath}. Trying fallback", e);
                DecompressFallback(archiveFilePath, extractPath, progressCallback);
            }

            Log.InfoFormat("Successfully decompressed file '{0}' to directory '{1}'", archiveFilePath, extractPath);
        }

        /// <summary>
        /// Example: with C:\out\ as the extraction path, the entry "../x.txt" resolves to C:\x.txt,
        /// fails the prefix check, and is skipped with a warning.
        /// </summary>
        protected virtual void ExtractArchiveEntry(string extractPath, ZipArchiveEntry entry)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(extractPath, entry.FullName));

            if (!destinationPath.StartsWith(extractPath, StringComparison.Ordinal))
            {
                Log.Warn($"Skipping file '{entry.FullName}' because destination path '{destinationPath}' would be outside of intended extraction path '{extractPath}");
                return;
            }

            // create all the out directory structure before we extract the files
            var entryDirectoryPath = Path.GetDirectoryName(destinationPath);
            if (!string.IsNullOrEmpty(entryDirectoryPath) && !Directory.Exists(entryDirectoryPath))
            {
                // Parent folders are created first because ExtractToFile does not create them.
                Directory.CreateDirectory(entryDirectoryPath);
            }

            // if the archive entry has no files then this is a folder, which has already been extracted by the previous code
            if (IsDirectory(entry))
            {
                return;
            }

            // Overwrites any existing file at the destination.
            entry.ExtractToFile(destinationPath, true);
        }

        /// <summary>
        /// Building in a temp file leaves an existing target intact if CreateFromDirectory fails.
        /// The old target is deleted just before the move because File.Move without an overwrite
        /// flag throws when the destination exists.
        /// </summary>
        private void CompressDirectoryInternal(string directoryPath, string archiveFilePath)
        {
            try
            {
                var archiveTempLocation = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Log.Debug($"Compressing to temp file '{archiveTempLocation}'");
                ZipFile.CreateFromDirectory(directoryPath, archiveTempLocation);
                Log.Debug($"Successfully compressed to temp file '{archiveTempLocation}'");

                if (File.Exists(archiveFilePath))
                {
                    Log.Debug($"Target file {archiveFilePath} already exists and will be overwritten.");
                    File.Delete(archiveFilePath);
                }
                Log.Debug($"Moving archive from temp location {archiveTempLocation} to {archiveFilePath}.");
                File.Move(archiveTempLocation, archiveFilePath);

             }
            catch (Exception e)
            {
                Log.Error($"Couldn't pack {archiveFilePath}. Trying fallback", e);
                // The fallback writes straight to archiveFilePath rather than through a temp file.
                CompressFallback(directoryPath, archiveFilePath);
            }

            Log.InfoFormat("Successfully compressed directory '{0}' to file '{1}'", directoryPath, archiveFilePath);
        }

        /// <summary>
        /// zip archives are directory agnostic and may separate folders by / or \. As such, we will check for both when looking for a folder.
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        protected bool IsDirectory(ZipArchiveEntry entry) => entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\");

        /// <summary>
        /// ReaderFactory detects the archive format from the stream. ExtractFullPath keeps entry
        /// subfolders, and Overwrite replaces existing files. LeaveStreamOpen lets the outer using
        /// dispose the file stream.
        /// </summary>
        private void DecompressFallback(string archiveFilePath, string directoryPath, Action<CompressionProgressArgs> progressCallback)
        {
            var totalLength = _fileSystem.GetFileInfo(archiveFilePath).Length;
            using (var stream = File.OpenRead(archiveFilePath))
            using (var reader = ReaderFactory.Open(stream, new ReaderOptions { LeaveStreamOpen = true }))
            {
                if (progressCallback != null)
                {
                    // Progress reports the reader's compressed byte count against the archive's
                    // file length.
                    reader.CompressedBytesRead += (sender, args) => progressCallback.Invoke(new CompressionProgressArgs(totalLength, args.CompressedBytesRead));
                }

                reader.WriteAllToDirectory(directoryPath, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
            }

            Log.Debug("Successfully unpacked by fallback");
        }

        /// <summary>
        /// Writes every file under directoryPath, recursively, into a Deflate-compressed zip at
        /// archiveFilePath.
        /// </summary>
        private static void CompressFallback(string directoryPath, string archiveFilePath)
        {
            // Create truncates, so an existing longer file cannot keep trailing bytes.
            using (var stream = File.Create(archiveFilePath))
            using (var writer = WriterFactory.Open(stream, ArchiveType.Zip, new WriterOptions(CompressionType.Deflate)))
            {
                writer.WriteAll(directoryPath, "*", SearchOption.AllDirectories);
            }

            Log.Debug("Successfully packed by fallback");
        }
    }
}
