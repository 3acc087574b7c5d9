using System.Diagnostics.CodeAnalysis;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders.Decorators;

namespace GarlaTro.Magneto.UI
{
    /// <summary>
    /// Registers a constant true for the cross-process docking prerequisite, so cross-process
    /// docking resolves to on when this provider is loaded.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class CrossProcessDockingMetadataProvider : BaseRegistrationMetadataProvider
    {
        protected override void Initialize()
        {
            RegisterSingleton(() => true)
                .Handles<PrerequisiteBuilderDecorator<bool>, MagnetoPrerequisites, bool>(WellKnownMagnetoPrerequisites.CrossProcessDockingEnabled);
        }
    }
}
