/*
 * Builds channel operation providers for any contract type and gives each one the shared log
 * context provider.
 */
using BrariVan.Common;
using GarlaTro.Contracts.Logging;

namespace GarlaTro.Core.Wcf.Infrastructure
{
    public class ServiceChannelOperationProviderFactory : IServiceChannelOperationProviderFactory
    {
        private readonly ILogContextProvider _logContextProvider;

        public ServiceChannelOperationProviderFactory(ILogContextProvider logContextProvider)
        {
            _logContextProvider = logContextProvider;
        }

        public IChannelOperationProvider<T> Create<T>(string address, System.ServiceModel.Channels.Binding binding)
        {
            Guard.ArgumentIsNotNull(address, "address");
            Guard.ArgumentIsNotNull(binding, "binding");

            // Each call returns a new provider. A null address or binding is rejected before
            // construction.
            return new ChannelOperationProvider<T>(address, binding, _logContextProvider);
        }
    }

    /// <summary>
    /// Registered as a singleton by the metadata provider.
    /// </summary>
    public interface IServiceChannelOperationProviderFactory
    {
        IChannelOperationProvider<T> Create<T>(string address, System.ServiceModel.Channels.Binding binding);
    }
}
