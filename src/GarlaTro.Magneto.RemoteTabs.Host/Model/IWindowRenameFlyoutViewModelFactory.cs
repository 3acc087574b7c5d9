/*
 * Wraps a window rename view model and a title into a flyout view model.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
	using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
	using GarlaTro.UI.Contracts.Flyout;

	internal interface IWindowRenameFlyoutViewModelFactory
	{
		IFlyoutViewModel CreateWindowRenameFlyout(IWindowRenameFlyoutVm windowRenameViewModel, string title);
	}
}
