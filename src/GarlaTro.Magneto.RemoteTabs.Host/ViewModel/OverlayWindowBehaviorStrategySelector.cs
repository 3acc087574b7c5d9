using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    /// <summary>
    /// The overlay behaviour for this environment: the DWM one, the only strategy there is.
    /// </summary>
    public class OverlayWindowBehaviorStrategySelector : IOverlayWindowBehaviorStrategySelector
    {
        private readonly IOverlayWindowBehaviorStrategy _strategy;

        public OverlayWindowBehaviorStrategySelector(IWindowsApi windowsApi)
        {
            _strategy = new DwmOverlayWindowBehaviorStrategy(windowsApi);
        }

        public IOverlayWindowBehaviorStrategy Select()
        {
            return _strategy;
        }
    }
}
