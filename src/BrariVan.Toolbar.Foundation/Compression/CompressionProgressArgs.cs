/*
 * Carries a progress report as byte counts and derives a whole-number percentage from them.
 */
namespace BrariVan.Toolbar.Foundation.Compression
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

        public int Percentage
        {
            get
            {
                // Avoids division by zero; the result truncates, so 1 of 3 bytes gives 33.
                if (TotalBytes == 0)
                {
                    return 0;
                }
                return (int)((100.0 * ProcessedBytes) / TotalBytes);
            }
        }
    }
}
