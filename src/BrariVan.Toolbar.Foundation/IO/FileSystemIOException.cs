using System;
using System.IO;

namespace BrariVan.Toolbar.Foundation.IO
{
    /// <summary>
    /// An I/O failure of the file system on one path, which it names.
    /// </summary>
    public class FileSystemIOException : IOException
    {
        public FileSystemIOException(string path, Exception innerException)
            : base($"Failed to access '{path}': {innerException.Message}", innerException)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
