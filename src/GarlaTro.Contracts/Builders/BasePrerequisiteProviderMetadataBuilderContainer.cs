/*
 * Holds the non-null IPrerequisiteProviderMetadataBuilder that every builder in the fluent chain
 * writes to. Passing it from one builder to the next keeps one set of metadata across the chain.
 */
using BrariVan.Common;

namespace GarlaTro.Contracts.Builders
{
    public abstract class BasePrerequisiteProviderMetadataBuilderContainer : IPrerequisiteProviderMetadataBuilderContainer
    {
        private readonly IPrerequisiteProviderMetadataBuilder _metadataBuilder;

        internal BasePrerequisiteProviderMetadataBuilderContainer(IPrerequisiteProviderMetadataBuilder metadataBuilder)
        {
            Guard.ArgumentIsNotNull(metadataBuilder, "metadataBuilder");

            _metadataBuilder = metadataBuilder;
        }

        public IPrerequisiteProviderMetadataBuilder MetadataBuilder
        {
            get { return _metadataBuilder; }
        }
    }
}
