namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel {

	using System;
	using System.AddIn.Contract;
	using System.Threading.Tasks;
	using GarlaTro.Magneto.RemoteTabs.Contracts;
	using GarlaTro.Magneto.RemoteTabs.Host.Model;
	using GarlaTro.UI.Contracts.Modularity;
	using GarlaTro.UI.Contracts.Modularity.ComponentParts;
	using System.Windows;
	using BrariVan.Shell.Contracts.Modularity;

	/// <summary>
	/// The view model for a remote view
	/// </summary>
	/// <seealso cref="GarlaTro.UI.WPF.ComponentModel.INotifiablePropertyChanged" />
	/// <seealso cref="System.IDisposable" />
	internal interface IRemoteViewVm : INotifiablePropertyChanged, IDisposable {

		/// <summary>
		/// Sets the displayed title name without going through the Title setter.
		/// </summary>
		void UpdateTitleName(string name);

		/// <summary>
		/// Resolve a strategy for actions that will be proxied to the remote view
		/// </summary>
		IRemoteViewVmStrategy ResolveVmStrategy();

		/// <summary>
		/// Initialize the menu from Remote Client Service Contract
		/// </summary>
		void InitializeMenu();

		/// <summary>
		/// Gets the title.
		/// </summary>
		string Title { get; set; }

		/// <summary>
		/// Gets the handle contract.
		/// </summary>
		INativeHandleContract HandleContract { get; }

		/// <summary>
		/// Gets a value indicating whether [window open].
		/// </summary>
		bool WindowOpen { get; set; }

		/// <summary>
		/// Gets the native handle contract source.
		/// </summary>
		ISource<INativeHandleContract> NativeHandleContractSource { get; }

		/// <summary>
		/// Gets the remote view identifier.
		/// </summary>
		IImmutableModel<string> RemoteViewId { get; }

		/// <summary>
		/// Gets or sets the menu visibility.
		/// </summary>
		bool MenuVisibility { get; set; }

		/// <summary>
		/// Gets the size controlled.
		/// </summary>
		bool SizeControlled { get; }

		/// <summary>
		/// Gets the size.
		/// </summary>
		Size? Size { get; }

		/// <summary>
		/// Get the last icon bytes that were sent
		/// </summary>
		byte[] GetLastIconBytes();

		/// <summary>
		/// Gets the last window state.
		/// </summary>
		WindowState GetLastWindowState();
		/// <summary>
		/// Reads the view model state from the remote side.
		/// </summary>
		Task<IRemoteViewModelState> GetViewModelState();
		void SkipSizeParametersOnce();
		Task<Size?> GetContainingWindowSize();
		Task<SerializedRemoteAreaLayout> GetLayout();
		void PropagateAreaIdToClient(UiKey hostAreaId);
		string GetUserEmail();
		OnBeforeCloseWarningDto RaiseOnBeforeClose();
		void RaisePerformClosingAction();
		/// <summary>
		/// Closes the area that holds this view.
		/// </summary>
		void CloseArea();
	}

}
