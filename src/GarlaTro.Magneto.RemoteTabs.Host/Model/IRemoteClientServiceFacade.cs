/*
 * Declares the calls the host makes on one remote client: shutdown and attach, window geometry and
 * state, title and selection flags, layout retrieval, area id propagation and the close handshake.
 * Only GetLayout is asynchronous. Every other member returns synchronously, so a caller waits on
 * RaiseOnBeforeClose for its OnBeforeCloseWarningDto.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
	using System.Threading.Tasks;
	using System.Windows;
	using BrariVan.Shell.Contracts.Modularity;
	using GarlaTro.Magneto.RemoteTabs.Contracts;
	using GarlaTro.UI.Contracts.Modularity.ComponentParts;

	public interface IRemoteClientServiceFacade
	{
		void Shutdown();

		void Attach();

		void ClosingRequest();
		void CloseRequest();
		void SetLocation(Point location); 
		void SetIsActive(bool isActive);
		void SetIsSelected(bool isSelected);

		void SetWindowState(WindowState windowState);
		void SetSize(Size size);
		void SetTitleOverride(bool isTitleOverriden);
		void SetIsSingleComponent(bool amIAlone);

		nint GetHandle();

		Task<SerializedRemoteAreaLayout> GetLayout();
		void PropagateAreaIdToClient(UiKey hostAreaId);
		OnBeforeCloseWarningDto RaiseOnBeforeClose();
		void RaisePerformClosingAction();
	}
}
