using System;

namespace BrariVan.Toolbar.Foundation.Diff
{
    /// <summary>
    /// Creates the Diff algorithm object for given algorithm name.
    /// </summary>
    internal class DiffAlgorithmFactory : IDiffAlgorithmFactory
    {
        /// <summary>
        /// Creates the Diff algorithm object for given algorithm name.
        /// </summary>
        /// <param name="diffAlgorithmName">Diff algorithm name.</param>
        /// <returns>Diff algorithm object</returns>
        public IDiffAlgorithm Create(string diffAlgorithmName)
        {
            // Matching ignores case, so "VCDiff" works. Any other name throws
            // ArgumentOutOfRangeException, and a null name throws before comparing.
            if (diffAlgorithmName.ToLowerInvariant() == "vcdiff")
            {
                return new VCDiffDecoder();
            }
            else
            {
                throw new ArgumentOutOfRangeException("diffAlgorithmName");
            }
        }
    }
}
