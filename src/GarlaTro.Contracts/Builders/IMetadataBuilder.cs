using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Builders
{
    /// <summary>
    /// Defines a metadata builder.
    /// </summary>
    public interface IMetadataBuilder
    {
        /// <summary>
        /// Builds the metadata this builder will create.
        /// </summary>
        BaseMetadata Build();
    }
}
