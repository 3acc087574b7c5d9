using System;
using System.IO;
using System.IO.Compression;
using Common.Logging;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Win32;

namespace BrariVan.Toolbar.Foundation.Model.Compression
{
    /// <summary>
    /// Unpacks through the long-path prefix when a destination reaches 260 characters; packing is
    /// left unchanged.
    /// </summary>
    public class CompressionServiceWin : CompressionService
    {
        private static readonly ILog Log = LogManager.GetLogger<CompressionServiceWin>();
        private const string LongPathPrefix = @"\\?\";
        
        public CompressionServiceWin(IFileSystem fileSystem)
            : base(fileSystem)
        {
        }

        /// <summary>
        /// This implementation ensures that we can unpack file paths longer than the windows "standard" of 260 characters. We do this by creating directories and moving
        ///  the extracted files into place with the long path prefix, which circumvents the 260 character limitation at the cost of requiring absolute paths
        /// Unfortunately there's no good way to do long path modification of the zip pack process, so this is only applied to unpacking
        /// </summary>
        /// <param name="extractPath"></param>
        /// <param name="entry"></param>
        protected override void ExtractArchiveEntry(string extractPath, ZipArchiveEntry entry)
        {
            // Separators are normalized to backslashes, because the long-path prefix disables the
            // conversion Windows would otherwise do.
            var uncappedDirectory = Path.Combine(extractPath, Path.GetDirectoryName(entry.FullName) ?? String.Empty).Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            var uncappedPath = Path.Combine(uncappedDirectory, entry.Name);
            // Shorter paths go through the base path-traversal check; longer ones rely on
            // LeavesExtractPath instead.
            if (uncappedPath.Length < 260)
            {
                //can use the old way for this case
                base.ExtractArchiveEntry(extractPath, entry);
                return;
            }

            // The base check uses GetFullPath, which this route avoids, so rooted names and ".."
            // segments are rejected here instead.
            if (LeavesExtractPath(entry.FullName))
            {
                Log.Warn($"Skipping entry '{entry.FullName}' because it would be outside of intended extraction path '{extractPath}'");
                return;
            }

            // create directories up front.
            Win32.Win32.CreateDirectory(LongPathPrefix + uncappedDirectory, true, false);

            // return early if the entry is a directory and not a file. directorys are already extracted above.
            if (IsDirectory(entry))
            {
                return;
            }
            
            // shenanigans for zip guys. From https://stackoverflow.com/questions/57980795/extracttofile-doesnt-work-with-long-filepaths-when-adapting-to-open-stream
            // copy the file to temp folder then extract from the temp folder to the long path destination
            var tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Extracts to a short temp path first, because ExtractToFile cannot write to long
            // paths.
            entry.ExtractToFile(tempPath, true);

            uncappedPath = LongPathPrefix + uncappedPath;
            // Deletes first so that an existing file is replaced.
            Win32.Win32.DeleteFile(uncappedPath);
            Win32.Win32.MoveFile(tempPath, uncappedPath, true);
        }

        private static bool LeavesExtractPath(string entryName)
        {
            if (Path.IsPathRooted(entryName))
            {
                return true;
            }

            // Splits on both separators, because zip entries may use either one.
            var segments = entryName.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return Array.IndexOf(segments, "..") >= 0;
        }
    }
}
