namespace BrariVan.Toolbar.Foundation.Model.Installation
{
    /// <summary>
    /// Constants related to the manifests which are used by the installer and Synapse installers.
    /// </summary>
    public static class ManifestConstants
    {
        /// <summary>
        /// Attribute names read from manifest entries. Both installers depend on these exact
        /// spellings.
        /// </summary>
        public static class Attributes
        {
            public const string Path = "path";
            public const string Hash = "hash";
        }

        /// <summary>
        /// Values naming how an entry is installed, by copying it or by patching it.
        /// </summary>
        public static class Instruction
        {
            public const string Copy = "copy";
            public const string Patch = "patch";
        }

        /// <summary>
        /// Attribute names that select the diff and hash algorithms.
        /// </summary>
        public const string DiffAlgorithmAttributeName = "diffAlgorithm";
        public const string HashAlgorithmAttributeName = "hashAlgorithm";
    }
}
