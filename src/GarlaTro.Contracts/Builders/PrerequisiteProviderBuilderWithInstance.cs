/*
 * Final step for provider registrations: it builds metadata with the provider type as the instance
 * type.
 */
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders
{
    public class PrerequisiteProviderBuilderWithInstance<TProvider> : BasePrerequisiteProviderBuilder<PrerequisiteProviderBuilderWithInstance<TProvider>, TProvider>
    {
        /// <summary>
        /// The default provided prerequisite is EmptyPrerequisite.Value rather than a typed one, so
        /// what the provider supplies comes from the Handles calls of the base class.
        /// </summary>
        internal PrerequisiteProviderBuilderWithInstance(IPrerequisiteProviderMetadataBuilder metadataBuilder)
            : base(metadataBuilder.WithDefaultProvidedPrerequisite(EmptyPrerequisite.Value))
        { }

        public override BaseMetadata Build()
        {
            return MetadataBuilder.WithInstanceType(typeof(TProvider))
                                  .Build();
        }
    }
}
