using System.Diagnostics.CodeAnalysis;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders.Decorators;

namespace GarlaTro.Magneto.UI
{
    /// <summary>
    /// Registers a constant true, and the registration depends on the cross-process docking
    /// prerequisite, so it only takes effect where that prerequisite is met.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class CrossProcessDockingMetadataProvider : BaseRegistrationMetadataProvider
    {
        protected override void Initialize()
        {
            RegisterSingleton(() => true)
                .DependsOn(WellKnownMagnetoPrerequisites.CrossProcessDockingEnabled);
        }
    }
}
