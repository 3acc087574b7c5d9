/*
 * Entry point for registering a provider object: it starts the WithContext/WithInstance chain with
 * a fresh metadata builder and the default callback context.
 */
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders
{
    public sealed class PrerequisiteProviderBuilder : PrerequisiteProviderBuilderWithContext<IPrerequisiteCallbackContext>
    {
        public PrerequisiteProviderBuilder() : base(new PrerequisiteProviderMetadataBuilder())
        { }
    }
}
