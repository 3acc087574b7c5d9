/*
 * Final step for a directly built instance: it provides TPrerequisite by default and builds
 * metadata whose instance type is TPrerequisite.
 */
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders
{
    public class PrerequisiteBuilderWithInstance<TPrerequisite> : BasePrerequisiteBuilder<PrerequisiteBuilderWithInstance<TPrerequisite>, TPrerequisite>
    {
        /// <summary>
        /// The default provided prerequisite is set on the metadata builder before the base
        /// constructor stores it.
        /// </summary>
        internal PrerequisiteBuilderWithInstance(IPrerequisiteProviderMetadataBuilder metadataBuilder)
            : base(metadataBuilder.WithDefaultProvidedPrerequisite(new Prerequisite<TPrerequisite>()))
        { }

        public override BaseMetadata Build()
        {
            // This writes the instance type into the shared metadata builder before building, with
            // no clone.
            return MetadataBuilder.WithInstanceType(typeof(TPrerequisite))
                                  .Build();
        }

        /// <summary>
        /// AsFactory works on a clone, so this builder's metadata stays unchanged. The clone is set
        /// to provide IFactory&lt;TPrerequisite&gt; through WithFactoryInstance.
        /// </summary>
        public PrerequisiteFactoryBuilderWithInstance<IFactory<TPrerequisite>> AsFactory()
        {
            return new PrerequisiteFactoryBuilderWithInstance<IFactory<TPrerequisite>>(MetadataBuilder.Clone()
                                                                                                       .WithFactoryInstance<TPrerequisite>());
        }
    }
}
