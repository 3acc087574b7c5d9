/*
 * Builds a flyout view model that hosts a given layout-sharing wizard view model.
 */
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    interface ILayoutSharingFlyoutViewModelFactory
    {
        IFlyoutViewModel CreateLayoutSharingFlyout(IShareLayoutWizardVm shareLayoutWizardViewModel);
    }
}
