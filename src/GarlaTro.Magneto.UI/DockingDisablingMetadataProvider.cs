/*
 * Sets the docking prerequisite to a constant false through a singleton registration, so docking
 * resolves to disabled whenever this provider is loaded.
 */
using System.Diagnostics.CodeAnalysis;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders.Decorators;

namespace GarlaTro.Magneto.UI
{
    [ExcludeFromCodeCoverage]
    internal sealed class DockingDisablingMetadataProvider : BaseRegistrationMetadataProvider
    {
        protected override void Initialize()
        {
            RegisterSingleton(() => false)
                .Handles<PrerequisiteBuilderDecorator<bool>, MagnetoPrerequisites, bool>(WellKnownMagnetoPrerequisites.DockingEnabled);
        }
    }
}
