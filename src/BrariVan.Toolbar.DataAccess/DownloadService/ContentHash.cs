/*
 * Immutable pair of a hash algorithm name and a Base64 hash value. The constructor accepts only
 * the names listed in SupportedNames and stores their normalized form, so aliases such as SHA-256
 * and SHA256 end up equal.
 */
using BrariVan.Toolbar.Foundation;
using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.DownloadService
{
    public class ContentHash
    {
        /// <summary>
        /// Supported hash algorithms and normalized names that can be compared with <see cref="HashAlgorithmName" />.
        /// </summary>
        private static readonly Dictionary<string, string> SupportedNames = new Dictionary<string, string>
            {
                { "SHA-1", "SHA1" },
                { "SHA1", "SHA1" },
                { "SHA", "SHA1" },
                { "MD5", "MD5" },
                { "SHA256", "SHA256" },
                { "SHA-256", "SHA256" },
                { "SHA-384", "SHA384" },
                { "SHA384", "SHA384" },
                { "SHA-512", "SHA512" },
                { "SHA512", "SHA512" }
            };

        public ContentHash(string hashAlgorithmName, string hashBase64)
        {
            Argument.RequireNotNull(hashAlgorithmName, nameof(hashAlgorithmName));
            Argument.RequireNotNull(hashBase64, nameof(hashBase64));

            // The lookup uses the dictionary's default comparer, which is case-sensitive. For
            // example, "sha256" is rejected with NotSupportedException, while "SHA-256" is stored
            // as "SHA256".
            if (!SupportedNames.TryGetValue(hashAlgorithmName, out var unused))
            {
                throw new NotSupportedException("Hash algorithm with name '" + hashAlgorithmName + "' is not supported.");
            }

            HashAlgorithmName = SupportedNames[hashAlgorithmName];
            HashBase64 = hashBase64;
        }

        public string HashAlgorithmName { get; }

        public string HashBase64 { get; }

        public override string ToString()
        {
            return "{HashAlgorithmName: " + HashAlgorithmName + ", HashBase64: " + HashBase64 + "}";
        }
    }
}
