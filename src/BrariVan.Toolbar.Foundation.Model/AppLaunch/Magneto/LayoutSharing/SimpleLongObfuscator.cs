/*
 * Turns a long into a base64 string and back. EncodeLong writes 8 random noise bytes followed by
 * the value plus the noise, and DecodeLong subtracts the noise back out.
 */
using System;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.LayoutSharing
{
    public static class SimpleLongObfuscator
    {
        public static string EncodeLong(long value)
        {
            var noise = new byte[LongLength];
            Random.NextBytes(noise);
            // In an unchecked context the sum wraps and the subtraction in DecodeLong wraps back.
            // For example, value 5 with noise N stores 5+N and decodes to 5.
            var valueBytes = BitConverter.GetBytes(value + BitConverter.ToInt64(noise, 0));
            
            var buffer = new byte[noise.Length + valueBytes.Length];
            Array.Copy(noise, 0, buffer, 0, noise.Length);
            Array.Copy(valueBytes, 0, buffer, noise.Length, valueBytes.Length);

            return Convert.ToBase64String(buffer);
        }

        public static long DecodeLong(string encodedData)
        {
            // The input must decode to at least 16 bytes, or Array.Copy throws.
            var bytes = Convert.FromBase64String(encodedData);

            var noise = new byte[LongLength];
            Array.Copy(bytes, 0, noise, 0, noise.Length);

            var valueBytes = new byte[LongLength];
            Array.Copy(bytes, noise.Length, valueBytes, 0, valueBytes.Length);

            return BitConverter.ToInt64(valueBytes, 0) - BitConverter.ToInt64(noise, 0);
        }

        /// <summary>
        /// Seeded from a new Guid's hash, so each process produces a different noise sequence.
        /// </summary>
        private static readonly Random Random = new Random(Guid.NewGuid().GetHashCode());
        private static readonly int LongLength = BitConverter.GetBytes(long.MaxValue).Length;
    }
}
