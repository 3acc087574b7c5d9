/*
 * Builds a remote menu view model from a channel operation provider for the native handle contract
 * service, together with a menu version number.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model {

	using GarlaTro.Core.Wcf.Infrastructure;
	using GarlaTro.Magneto.RemoteTabs.Contracts;
	using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;

	internal interface IRemoteMenuFactory
	{
		IRemoteMenuViewVm Create(IChannelOperationProvider<INativeHandleContractService> channelOperationProvider, int menuVersion);
	}
}
