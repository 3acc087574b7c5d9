using System;
using System.IO;

namespace BrariVan.Toolbar.Foundation.Diff.VCDiff
{
    /// <summary>
    /// Adler32 checksum calculation.
    /// </summary>
    public class Adler32
    {
        private const int Base = 65521; // largest prime smaller than 65536
        private const int NMax = 5552; // max n to prevent overflow: sum(0..n) < 2^32

        /// <summary>
        /// Computes the Adler32 checksum for a buffer/data.
        /// </summary>
        /// <param name="initial">Initial checksum value.</param>
        /// <param name="data">Buffer/data for which to compute the checksum.</param>
        /// <param name="start">Start position into buffer.</param>
        /// <param name="length">Maximum length to compute.</param>
        /// <returns>Resulting checksum.</returns>
        public static int ComputeChecksum(int initial, byte[] data, int start, int length)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The initial value packs two sums: the low 16 bits and the high 16 bits. For example,
            // bytes 1, 2 from initial 1 give low 4 and high 6, so 0x00060004.
            var checkSumLower = (uint)(initial & 0xFFFF);
            var checkSumUpper = (uint)((initial >> 16) & 0xFFFF);

            var i = start;
            // A range past the end of data throws IndexOutOfRangeException from the loop. A zero
            // or negative length returns the initial value.
            var l = length;
            while (l > 0)
            {
                // Reduces modulo Base only after at most NMax bytes. That many additions cannot
                // overflow the uint sums, and fewer reductions keep the loop cheap.
                var n = l < NMax ? l : NMax;
                l -= n;
                for (var j = 0; j < n; j++)
                {
                    checkSumLower += data[i++];
                    checkSumUpper += checkSumLower;
                }

                checkSumLower %= Base;
                checkSumUpper %= Base;
            }

            return (int)((checkSumUpper << 16) | checkSumLower);
        }

        /// <summary>
        /// Computes the Adler32 checksum for a buffer/data.
        /// </summary>
        /// <param name="initial">Initial checksum value.</param>
        /// <param name="data">Buffer/data for which to compute the checksum.</param>
        /// <returns>Resulting checksum.</returns>
        public static int ComputeChecksum(int initial, byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Calls can be chained by passing the previous result as initial.
            return ComputeChecksum(initial, data, 0, data.Length);
        }

        /// <summary>
        /// Computes the Adler32 checksum for data in a stream.
        /// </summary>
        /// <param name="stream">Stream from which to read the data.</param>
        /// <returns>Resulting checksum.</returns>
        public static int ComputeChecksum(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            var buffer = new byte[8172];
            int len;
            // Adler-32 starts from 1, so an empty stream returns 1. Each chunk continues from the
            // previous result, so the buffer size does not change the value.
            var checksum = 1;

            while ((len = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                checksum = ComputeChecksum(checksum, buffer, 0, len);
            }

            return checksum;
        }

        /// <summary>
        /// Computes the Adler32 checksum for data in a file.
        /// </summary>
        /// <param name="path">Path to file to read and compute the checksum for.</param>
        /// <returns>Resulting checksum.</returns>
        public static int ComputeChecksum(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return ComputeChecksum(stream);
            }
        }
    }
}
