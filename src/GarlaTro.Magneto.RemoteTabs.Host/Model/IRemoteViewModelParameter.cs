/*
 * Groups the area id, view id, window correlation id, native view handle contract, app instance id
 * and original state used for a remote view model.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model {

	using System.AddIn.Contract;
	using BrariVan.Shell.Contracts.Modularity;
	using BrariVan.Common;
	using GarlaTro.Magneto.RemoteTabs.Contracts;

	internal interface IRemoteViewModelParameter
	{
		UiKey RemoteAreaId { get; }
		UiKey RemoteViewId { get; }
		INativeHandleContract ViewNativeHandleContract { get; }
		UiKey RemoteWindowCorrelationId { get; }
		Container<string> RemoteAppInstanceId { get; }
		Container<RemoteViewModelState> OriginalState { get; }

		/// <summary>
		/// Returns an IRemoteViewModelParameter for the given native handle contract. This
		/// interface itself exposes no setters.
		/// </summary>
		IRemoteViewModelParameter ChangeView(INativeHandleContract nativeHandleContract);
	}
}
