/*
 * Upgrades a version-one docking area state to the version-two form.
 */
#nullable enable
namespace Xceed.Wpf.AvalonDock.Docking.Contracts
{
    public interface IDockingAreaStateVersionConverter
    {
        DockingAreaStateV2 Convert(DockingAreaStateV1 old);
    }
}
