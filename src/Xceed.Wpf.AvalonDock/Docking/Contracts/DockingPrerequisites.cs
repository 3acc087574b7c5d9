/*
 * Lists docking prerequisites. Its single member enables tabbing while docking is disabled.
 */
#nullable enable
namespace Xceed.Wpf.AvalonDock.Docking.Contracts
{
    public enum DockingPrerequisites
    {
        TabbingEnabledDockingDisabled,
    }
}
