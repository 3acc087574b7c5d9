/*
 * Stream copy helpers that move an exact byte count in fixed-size chunks.
 */
using System.IO;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class StreamExtensions
    {
        public static void CopyTo(this Stream source, Stream target, int bufferSize, long bytesToCopy)
        {
            // E.g. 10000 bytes with bufferSize 4096 gives 2 full chunks here and 1808 remaining
            // bytes below.
            var count = bytesToCopy / bufferSize;
            var buff = new byte[bufferSize];

            for (var i = 0; i < count; i++)
            {
                // If the source ends early, ReadFully returns fewer bytes and only those are
                // written.
                var read = ReadFully(source, buff, bufferSize);
                target.Write(buff, 0, read);
            }

            var countRest = (int)(bytesToCopy % bufferSize);
            if (countRest > 0)
            {
                var readRest = ReadFully(source, buff, countRest);
                target.Write(buff, 0, readRest);
            }
        }

        /// <summary>
        /// Loops because one Read may return fewer bytes than asked; returns less than count only
        /// when Read returns 0.
        /// </summary>
        private static int ReadFully(Stream source, byte[] buffer, int count)
        {
            var total = 0;
            while (total < count)
            {
                var read = source.Read(buffer, total, count - total);
                if (read == 0)
                {
                    break;
                }
                total += read;
            }
            return total;
        }
    }
}
