/*
 * Reports a preloader flyout by its type only; the view model is not kept, so no content, actions
 * or state are exposed.
 */
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Automation.FlyoutAdapters
{
    class PreloaderFlyoutAutomationAdapter : BaseFlyoutAutomationAdapter
    {
        public PreloaderFlyoutAutomationAdapter(IFlyoutPreloaderViewModel viewModel)
        {
            //nothing to do here
        }

        protected override FlyoutType Type => FlyoutType.Preloader;
    }
}
