using System.IO;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class StreamExtensions
    {
        public static void CopyTo(this Stream source, Stream target, int bufferSize, long bytesToCopy)
        {
            // Copies whole buffers, then the remainder. For example, 10 bytes with a 4-byte buffer
            // make two full chunks and then 2 bytes. A zero buffer size throws.
            var count = bytesToCopy / bufferSize;
            var buff = new byte[bufferSize];

            for (var i = 0; i < count; i++)
            {
                source.Read(buff, 0, bufferSize);
                target.Write(buff, 0, bufferSize);
            }

            var countRest = (int)(bytesToCopy % bufferSize);
            if (countRest > 0)
            {
                source.Read(buff, 0, countRest);
                target.Write(buff, 0, countRest);
            }
        }
    }
}
