using System.Diagnostics.CodeAnalysis;
using GarlaTro.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using Xceed.Wpf.AvalonDock.Docking.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Metadata;

[ExcludeFromCodeCoverage]
public class SwitchOffDockingMetadataProvider : BaseRegistrationMetadataProvider
{
    protected override void Initialize()
    {
        // Docking is switched off, leaving tabbing only, exactly when the remote mode is
        // TabbingOnly; every other mode yields false.
        RegisterSingleton(c => c.Get<RemoteDockManagerMode>(WellKnownRemoteTabsPrerequisites.RemoteDockManagerMode),
                          mode => mode == RemoteDockManagerMode.TabbingOnly )
           .Handles<bool>(WellKnownDockingPrerequisites.TabbingEnabledDockingDisabled);
    }
}
