/*
 * Chooses which overlay window behavior strategy to use.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    public interface IOverlayWindowBehaviorStrategySelector
    {
        IOverlayWindowBehaviorStrategy Select();
    }
}
