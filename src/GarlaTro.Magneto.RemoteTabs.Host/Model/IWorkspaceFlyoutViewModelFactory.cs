/*
 * Builds the flyouts for closing, removing, switching, renaming, saving, reverting and sharing
 * windows and layouts. Many methods take AreaBeforeCloseResult confirmations, so a flyout can show
 * what the areas reported before closing. Results come in three shapes: a full IFlyoutViewModel,
 * flyout content such as FlyoutContentModel or IFlyoutGenericContentModel, or a dedicated flyout
 * view model interface.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
	using System;
	using System.Collections.Generic;
	using BrariVan.Shell.Contracts.Modularity;
	using BrariVan.Shell.Core.Modularity;
	using GarlaTro.Magneto.RemoteTabs.Contracts;
	using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
	using GarlaTro.Magneto.UI.Flyout;
	using GarlaTro.UI.Contracts.Flyout;

	internal interface IWorkspaceFlyoutViewModelFactory
	{
		IFlyoutViewModel CreateTabCloseFlyout(string title, AreaBeforeCloseResult confirmation);
		IFlyoutViewModel CreateWorkspaceRevertFlyout(IEnumerable<AreaBeforeCloseResult> confirmations);
		IFlyoutViewModel CreateLayoutSharingErrorFlyout();
		IFlyoutViewModel CreateWindowRemoveFlyout(string title, IEnumerable<AreaBeforeCloseResult> confirmations);
		FlyoutContentModel CreateMultiWindowCloseFlyoutContent(AreaBeforeCloseResult[] confirmations, bool needToAskUser, string title);
		/// <summary>
		/// Takes the save-as view model of the kind BuildSaveAsViewModel returns.
		/// </summary>
		IFlyoutGenericContentModel CreateWindowCloseFlyoutContent(IWindowSaveAsFlyoutVm saveAsModel);
		IFlyoutViewModel CreateCollectingChangesOnSaveFlyout();
		IWindowSaveAsFlyoutVm BuildSaveAsViewModel(AreaBeforeCloseResult[] confirmations, UiKey windowId, string title);
		
		/// <summary>
		/// validateNameFunc receives a candidate layout name and returns a bool for it.
		/// isEmptyLayout and dontAskChoice further shape the close view model.
		/// </summary>
		ICloseLayoutFlyoutVm CreateCloseLayoutViewModel(
			string layoutName, 
			Func<string, bool> validateNameFunc, 
			IEnumerable<AreaBeforeCloseResult> confirmations, 
			bool isEmptyLayout,
			DontAskExitChoice dontAskChoice);

		ISwitchLayoutFlyoutVm CreateSwitchLayoutViewModel(
			string layoutName, 
			Func<string, bool> validateNameFunc, 
			IEnumerable<AreaBeforeCloseResult> confirmations, 
			string title);
		
		IFlyoutViewModel CreateExitWorkspaceChangeLayoutNameFlyout(IChangeLayoutNameFlyout changeLayoutNameFlyout);
		IFlyoutViewModel CreateLayoutRemoveFlyout(string layoutName);

		IFlyoutViewModel CreateLayoutRenameFlyout(ILayoutRenameFlyoutVm layoutRenameViewModel);
		
		IFlyoutViewModel CreateLayoutSaveAsFlyout(ILayoutRenameFlyoutVm layoutSaveAsViewModel);
	}
}
