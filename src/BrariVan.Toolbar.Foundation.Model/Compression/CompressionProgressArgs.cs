/*
 * Holds a progress snapshot in bytes and derives a whole-number percentage that stays at zero when
 * the total is zero.
 */
namespace BrariVan.Toolbar.Foundation.Model.Compression
{
    public class CompressionProgressArgs
    {
        public long TotalBytes { get; private set; }
        public long ProcessedBytes { get; private set; }

        public CompressionProgressArgs(long totalBytes, long processedBytes)
        {
            TotalBytes = totalBytes;
            ProcessedBytes = processedBytes;
        }

        /// <summary>
        /// Truncates toward zero, e.g. 333 processed of 1000 total gives 33.
        /// </summary>
        public int Percentage => TotalBytes == 0 ? 0 : (int)(100.0 * ProcessedBytes / TotalBytes);
    }
}
