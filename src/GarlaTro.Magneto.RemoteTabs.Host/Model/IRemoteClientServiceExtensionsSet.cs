/*
 * Declares a lookup that returns a channel operation provider for the client service extension
 * type given as the type argument.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model {

	using GarlaTro.Core.Wcf.Infrastructure;
	using GarlaTro.Magneto.RemoteTabs.Contracts;

	public interface IRemoteClientServiceExtensionsSet {

		IChannelOperationProvider<T> GetExtension<T>()
			where T : IClientServiceExtension;
	}
}
