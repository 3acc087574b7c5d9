/*
 * Hashes a string's UTF-8 bytes with SHA-256 and returns the digest as 64 uppercase hex
 * characters, two per byte.
 */
using System.Security.Cryptography;
using System.Text;

namespace BrariVan.Toolbar.Foundation.Security
{
    /// <summary>
    /// Util class for computing hash digest.
    /// </summary>
    public static class DigestUtil
    {
        private static readonly char[] HexArray = "0123456789ABCDEF".ToCharArray();

        public static string GetSha256(string data)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return BytesToHex(sha256.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        private static string BytesToHex(byte[] bytes)
        {
            var hexChars = new char[bytes.Length * 2];
            for (int i = 0; i < bytes.Length; ++i)
            {
                // Masking keeps value in 0..255, so both nibble indexes fall in 0..15; for
                // example, byte 0xA7 gives 167 >> 4 = 10, which is 'A', and 167 & 15 = 7, which is
                // '7'.
                var value = bytes[i] & 0xFF;
                hexChars[i*2] = HexArray[value >> 4];
                hexChars[i*2+1] = HexArray[value & 0x0F];
            }
            return new string(hexChars);
        }
    }
}
