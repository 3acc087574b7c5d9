/*
 * Contract for packing a directory into an archive file and unpacking it with optional progress
 * callbacks, and for compressing strings to bytes and back asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Compression
{
    public interface ICompressionService
    {
        void CompressDirectory(string directoryPath, string archiveFilePath);

        void DecompressDirectory(string archiveFilePath, string directoryPath, Action<CompressionProgressArgs> progress = null);

        Task<byte[]> CompressString(string str);

        Task<string> DecompressString(byte[] compressedBytes);
    }
}
