/*
 * Registers the docking state version converter and the layout serializer as singletons. The
 * serializer's areGesturesEnabled constructor argument is bound to the gestures prerequisite
 * instead of being resolved as a service.
 */
namespace Xceed.Wpf.AvalonDock.Docking
{
    using System.Diagnostics.CodeAnalysis;

    using GarlaTro.Contracts;
    using GarlaTro.UI.Contracts;

    using Xceed.Wpf.AvalonDock.Docking.Contracts;

    [ExcludeFromCodeCoverage]
    internal sealed class DockingSerializationMetadataProvider : BaseRegistrationMetadataProvider
    {
        protected override void Initialize()
        {
            this.RegisterSingleton<IDockingAreaStateVersionConverter, DockingAreaStateVersionConverter>();

            this.RegisterSingleton<IDockingManagerWindowContentLayoutSerializer, DockingManagerWindowContentLayoutSerializer>()
                .WithDependencyOverride(WellKnownUiPrerequisites.EnableGesturesPrerequisite, "areGesturesEnabled");
        }
    }
}
