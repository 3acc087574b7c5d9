namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
	using BrariVan.Shell.Contracts.Modularity;

	/// <summary>
	/// Provides a <see cref="IRemoteViewVmStrategy"/> of given <see cref="IRemoteViewVm"/> based on identifier
	/// </summary>
	internal interface IRemoteViewVmStrategyProvider
	{
		/// <summary>
		/// Gets or adds the strategy from performing a function.
		/// </summary>
		/// <param name="remoteViewId">The remote view identifier.</param>
		/// <param name="executeFunction">The execute function.</param>
		IRemoteViewVmStrategy GetOrAddStrategyFromPerformingFunction(UiKey remoteViewId, FunctionParameters executeFunction);
	}
}
