/*
 * Immutable record of a package's hash algorithm name, hash value and size in bytes, set once in
 * the constructor and never changed.
 */
namespace BrariVan.Toolbar.Applications.Contracts
{
    public class PackageVerificationInfo
    {
        public PackageVerificationInfo(string packageHashAlgorithm, string packageHash, long packageSizeBytes)
        {
            this.PackageHashAlgorithm = packageHashAlgorithm;
            this.PackageHash = packageHash;
            this.PackageSizeBytes = packageSizeBytes;
        }

        public string PackageHashAlgorithm { get; }

        public string PackageHash { get; }

        public long PackageSizeBytes { get; }
    }
}
