using System;
using System.IO;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.IO
{
    /// <summary>
    /// Listing calls on IFileSystem that report failure instead of throwing.
    /// </summary>
    public static class FileSystemExtensions
    {
        /// <summary>
        /// Full paths of the folders directly under path (none when it doesn't exist); false, with
        /// an empty list, when the folder can't be read.
        /// </summary>
        public static bool TryGetDirectories(this IFileSystem fileSystem, string path, out string[] directories)
        {
            try
            {
                directories = fileSystem.GetDirectoryInfos(path).Select(d => d.FullName).ToArray();
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                directories = new string[0];
                return false;
            }
        }
    }
}
