/*
 * Declares two kinds of compression: whole directories to and from an archive file, with optional
 * progress reports on extraction, and strings to and from byte arrays asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Compression
{
    public interface ICompressionService
    {
        void CompressDirectory(string directoryPath, string archiveFilePath);
        void DecompressDirectory(string archiveFilePath, string directoryPath, Action<CompressionProgressArgs> progress = null);
        Task<byte[]> CompressString(string str);
        Task<string> DecompressString(byte[] compressedBytes);
    }
}
