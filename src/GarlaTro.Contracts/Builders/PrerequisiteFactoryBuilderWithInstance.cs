/*
 * Final step after AsFactory: it provides TFactory by default and builds metadata whose instance
 * type is TFactory, usually IFactory<T>.
 */
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders
{
    public sealed class PrerequisiteFactoryBuilderWithInstance<TFactory> : BasePrerequisiteBuilder<PrerequisiteFactoryBuilderWithInstance<TFactory>, TFactory>
    {
        internal PrerequisiteFactoryBuilderWithInstance(IPrerequisiteProviderMetadataBuilder metadataBuilder) : base(metadataBuilder.WithDefaultProvidedPrerequisite(new Prerequisite<TFactory>()))
        { }

        public override BaseMetadata Build()
        {
            return MetadataBuilder.WithInstanceType(typeof(TFactory)).Build();
        }
    }
}
