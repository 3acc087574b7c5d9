using GarlaTro.Contracts.Context;

namespace GarlaTro.Contracts
{
    /// <summary>
    /// Provides a metadata context.
    /// </summary>
    public interface IMetadataContextProvider
    {
        /// <summary>
        /// Gets the metadata context.
        /// </summary>
        BaseMetadataContext GetMetadataContext();
    }
}
