/*
 * Holds one shared permission for the tabbing-enabled, docking-disabled prerequisite, created with
 * no prerequisite options.
 */
using GarlaTro.Contracts.Prerequisites;

namespace Xceed.Wpf.AvalonDock.Docking.Contracts
{
    public static class WellKnownDockingPrerequisites
    {
        public static readonly Permission<DockingPrerequisites> TabbingEnabledDockingDisabled =
            new Permission<DockingPrerequisites>(
                DockingPrerequisites.TabbingEnabledDockingDisabled,
                PrerequisiteOptions.None);
    }
}
