/*
 * Declares the closing steps across areas. It gathers before-close results for tabs, awaits their
 * exit actions, tests whether areas are performing closing actions, and builds a window's
 * confirmation state.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using BrariVan.Shell.Contracts.Modularity;
	using GarlaTro.UI.Contracts.Modularity.Controllers;

	internal interface IWorkspaceAreasClosingManager
	{
		Task<AreaBeforeCloseResult[]> PropagateOnBeforeClose(IEnumerable<UiKey> tabIds, string workspaceName = null);
		Task WaitForExitActions(IEnumerable<UiKey> areasWithExitActions);
		bool AreAreasPerformClosingActions(IEnumerable<UiKey> closingAreasIds);
		Task<AreaBeforeCloseResult[]> GetWindowConfirmationState(IMagnetoWindowComponentController windowComponent, IWorkspaceManagerState state);
	}
}
