/*
 * Decides whether a layout anchorable needs attention. The decision is based on its visual effects
 * controller and its activation controller.
 */
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal interface ILayoutAnchorableFlashingDeterminator
    {
        bool NeedsAttention(
            IVisualEffectsComponentController visualEffectsComponentController,
            IActivationController activationController);
    }
}
