/*
 * GZip-compresses a string, written with StreamWriter's default UTF-8 encoding, and returns the
 * compressed bytes.
 */
using System.IO;
using System.IO.Compression;
using BrariVan.Common;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    public static class ZipString
    {
        public static byte[] ToGZip(string source)
        {
            Guard.ArgumentIsNotNull(source, "source");

            var result = new MemoryStream();

            // The MemoryStream is left open so it can be read after the writer and then the GZip
            // stream are disposed, which flushes all compressed data.
            using (var unzipper = new GZipStream(result, CompressionMode.Compress, true))
            using (var writer = new StreamWriter(unzipper))
            {
                writer.Write(source);
            }

            // GetBuffer may be longer than the written data, so only Length bytes are copied.
            var buffer = new byte[result.Length];
            System.Array.Copy(result.GetBuffer(), buffer, buffer.Length);

            return buffer;
        }
    }
}
