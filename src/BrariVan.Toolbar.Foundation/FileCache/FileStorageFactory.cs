using System.IO;

namespace BrariVan.Toolbar.Foundation.FileCache
{
    /// <summary>
    /// One text file used as a cache entry.
    /// </summary>
    public interface IFileStorage
    {
        /// <summary>
        /// Replaces the content, creating the file's directory when needed.
        /// </summary>
        void Store(string content);

        /// <summary>
        /// The content, or null when nothing is stored.
        /// </summary>
        string Load();

        void Remove();
    }

    public interface IFileStorageFactory
    {
        IFileStorage Create(string filePath);
    }

    public class FileStorageFactory : IFileStorageFactory
    {
        public IFileStorage Create(string filePath)
        {
            return new FileStorage(filePath);
        }

        private sealed class FileStorage : IFileStorage
        {
            private readonly string _filePath;

            public FileStorage(string filePath)
            {
                _filePath = filePath;
            }

            public void Store(string content)
            {
                var directory = Path.GetDirectoryName(_filePath);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                File.WriteAllText(_filePath, content);
            }

            public string Load()
            {
                return File.Exists(_filePath) ? File.ReadAllText(_filePath) : null;
            }

            public void Remove()
            {
                if (File.Exists(_filePath))
                {
                    File.Delete(_filePath);
                }
            }
        }
    }
}
