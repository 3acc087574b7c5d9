/*
 * Checks that a stream's content matches an expected hash. It resolves the named hash algorithm,
 * hashes the stream from its current position to its end, and compares the Base64 text of the
 * digest with the expected value. It throws ApplicationException if the algorithm name is unknown
 * or if the hashes differ.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    internal class ContentHashChecker : IContentHashChecker
    {
        public void EnsureContentHash(Stream content, ContentHash expectedContentHash)
        {
            Argument.RequireNotNull(content, "content");
            Argument.RequireNotNull(expectedContentHash, "expectedContentHash");

            var hashAlgorithm = HashAlgorithm.Create(expectedContentHash.HashAlgorithmName);
            if (hashAlgorithm == null)
            {
                throw new ApplicationException(string.Format("Cannot find hash algorith by name: {0}.", expectedContentHash.HashAlgorithmName));
            }

            var actualContentHash = Convert.ToBase64String(hashAlgorithm.ComputeHash(content));
            // The comparison is an ordinal string match, so the expected Base64 text must match
            // exactly, including case and padding.
            if (actualContentHash != expectedContentHash.HashBase64)
            {
                throw new ApplicationException(string.Format("Content hash is not equal to expected hash. Algorithm: {0}. Expected hash: '{1}'. Actual hash: '{2}'.", expectedContentHash.HashAlgorithmName, expectedContentHash.HashBase64, actualContentHash));
            }
        }
    }
}
