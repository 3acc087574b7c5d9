/*
 * Saves and restores the layout of a pane group in two forms, a version-one string and a
 * version-two DockableDto. Each ApplyState overload takes the type that the matching getter
 * returns, so a saved state can be applied back.
 */
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.UI.Contracts.Layout;
using Xceed.Wpf.AvalonDock.Docking.Contracts;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal interface IDockingManagerWindowContentLayoutSerializer
    {
        DockableDto GetStateV2(LayoutAnchorablePaneGroup panel);

        string GetStateV1(LayoutAnchorablePaneGroup panel);

        void ApplyState(
            LayoutAnchorablePaneGroup panel, 
            string state);

        void ApplyState(LayoutAnchorablePaneGroup panel, DockableDto screenPartsHolder);
    }
}
