using System;
using System.IO;
using System.Security.Cryptography;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    /// <summary>
    /// Hashes a file's content with the given algorithm, as Base64 text.
    /// </summary>
    public static class HashAlgorithmExtensions
    {
        public static string ComputeFileHash(this HashAlgorithm hashAlgorithm, string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return Convert.ToBase64String(hashAlgorithm.ComputeHash(stream));
            }
        }
    }
}
