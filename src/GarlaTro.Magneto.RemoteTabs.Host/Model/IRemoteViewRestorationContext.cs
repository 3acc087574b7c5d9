namespace GarlaTro.Magneto.RemoteTabs.Host.Model {
	using System.AddIn.Contract;
	using System.Threading.Tasks;
	using BrariVan.Common;
	using BrariVan.Shell.Contracts.Modularity;
	using BrariVan.Shell.Core.Modularity;
	using GarlaTro.Magneto.RemoteTabs.Contracts;

	/// <summary>
	/// Will be registered in the areas controller and awaited for restoration with a specific set of parameters
	/// </summary>
	/// <seealso cref="GarlaTro.Magneto.RemoteTabs.Host.Model.IRemoteViewRestorationContext" />
	internal interface IRemoteViewRestorationContext
	{
		/// <summary>
		/// Called when a client for the restored area connects, and completes with the UI component
		/// built for it.
		/// </summary>
		Task<IUiComponent> OnClientConnected(INativeHandleContract clientHandleContract);
		IRemoteViewModelPromise RemoteViewModelPromise { get; }
		UiKey RemoteViewId { get; }
	}
}
