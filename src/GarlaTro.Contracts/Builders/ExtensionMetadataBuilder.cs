/*
 * Turns a required, non-null IMetadataSource prerequisite into ExtensionMetadata. Each call to
 * Build creates a new metadata object from the stored prerequisite.
 */
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders
{
    public class ExtensionMetadataBuilder : IMetadataBuilder
    {
        private readonly Prerequisite<IMetadataSource> _metadataSourcePrerequisite;

        public ExtensionMetadataBuilder(Prerequisite<IMetadataSource> metadataSourcePrerequisite)
        {
            Guard.ArgumentIsNotNull(metadataSourcePrerequisite, "metadataSourcePrerequisite");

            _metadataSourcePrerequisite = metadataSourcePrerequisite;
        }

        public BaseMetadata Build()
        {
            return new ExtensionMetadata(_metadataSourcePrerequisite);
        }
    }
}
