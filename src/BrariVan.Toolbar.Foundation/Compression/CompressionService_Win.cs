using BrariVan.Toolbar.Foundation.IO;

namespace BrariVan.Toolbar.Foundation.Compression
{
    /// <summary>
    /// The compression service the Windows module registers: the zip handling of
    /// CompressionService, whose fallbacks rethrow the original failure.
    /// </summary>
    public class CompressionService_Win : CompressionService
    {
        public CompressionService_Win(IFileSystem fileSystem)
            : base(fileSystem)
        {
        }
    }
}
