/*
 * Subscribes a progress observer to a remote view model for a given state. Disposing the returned
 * handle ends the subscription.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model {

	using System;
	using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
	using GarlaTro.Magneto.RemoteTabs.Contracts;

	internal interface IRemoteViewsProgressObserverFactory
	{
		IDisposable SubscribeProgressObserver(IRemoteViewVm viewModel, RemoteViewModelState state);
	}
}
