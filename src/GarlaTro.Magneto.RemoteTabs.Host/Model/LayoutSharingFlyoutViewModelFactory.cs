/*
 * Builds the flyout for sharing selected views, wrapping the given wizard view model with a fixed
 * title and the ShareLayoutIcon shape from application resources.
 */
using System.Windows;
using System.Windows.Shapes;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal class LayoutSharingFlyoutViewModelFactory : ILayoutSharingFlyoutViewModelFactory
    {
        public IFlyoutViewModel CreateLayoutSharingFlyout(IShareLayoutWizardVm shareLayoutWizardViewModel)
        {
            return new FlyoutViewModel("Share selected views", ActionShareIcon, shareLayoutWizardViewModel, 475, true);
        }

        private static Shape ActionShareIcon
        {
            // The shape is looked up in Application.Current.Resources on every call, so a running
            // WPF application is required.
            get { return (Shape) System.Windows.Application.Current.Resources["ShareLayoutIcon"]; }
        }
    }
}
