namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Defines, if a metadata context scope is overriding or inheriting
    /// pre-requisite metadata.
    /// </summary>
    public enum MetadataContextScopeMode
    {
        /// <summary>
        /// The metadata context overrides pre-requisite metadata
        /// beeing provided in an inner metadata context scope.
        /// </summary>
        Override,

        /// <summary>
        /// The metadata context inherits pre-requisite metadata
        /// beeing provided in an inner metadata context scope.
        /// </summary>
        Inherit
    }
}
