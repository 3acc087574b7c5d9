namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
	using System.AddIn.Contract;
	using BrariVan.Shell.Contracts.Modularity;
	using GarlaTro.UI.Windows;

	/// <summary>
	/// The parameter of a <see cref="IRemoteViewVmStrategy"/>
	/// </summary>
	internal interface IRemoteViewVmStrategyParameter
	{
		/// <summary>
		/// Gets the remoting view unique identifier.
		/// </summary>
		UiKey RemotingViewId { get; }

		/// <summary>
		/// Gets the native handle contract.
		/// </summary>
		INativeHandleContract NativeHandleContract { get; }

		/// <summary>
		/// Gets the window.
		/// </summary>
		IWindow Window { get; }
	}
}
