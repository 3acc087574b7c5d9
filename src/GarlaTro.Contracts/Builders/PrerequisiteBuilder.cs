/*
 * Entry point for building prerequisite metadata: it starts the WithContext/WithInstance chain
 * with a fresh metadata builder and the default callback context.
 */
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders
{
    public sealed class PrerequisiteBuilder : PrerequisiteBuilderWithContext<IPrerequisiteCallbackContext>
    {
        public PrerequisiteBuilder() : base(new PrerequisiteProviderMetadataBuilder())
        { }
    }
}
