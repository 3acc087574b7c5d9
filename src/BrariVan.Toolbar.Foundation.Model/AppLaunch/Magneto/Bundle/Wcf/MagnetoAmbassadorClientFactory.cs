/*
 * Creates one ambassador client per bundle instance. Create takes the WCF address for the given
 * bundle instance id and the binding from the IPC descriptor, and builds a channel operation
 * provider for IMagnetoAmbassadorService from them. It then wraps that provider in a client that
 * carries the bundle name for logging. Each call builds a new provider and client, and nothing is
 * cached.
 */
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.Ambassador.Contracts.Wcf;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle.Wcf
{
    [ManualRegistration]
    internal class MagnetoAmbassadorClientFactory : IMagnetoAmbassadorClientFactory
    {
        private readonly IServiceChannelOperationProviderFactory _serviceChannelOperationProviderFactory;
        private readonly IMagnetoAmbassadorIpcDescriptor _ipcDescriptor;

        public MagnetoAmbassadorClientFactory(IServiceChannelOperationProviderFactory serviceChannelOperationProviderFactory,
            IMagnetoAmbassadorIpcDescriptor ipcDescriptor)
        {
            _serviceChannelOperationProviderFactory = serviceChannelOperationProviderFactory;
            _ipcDescriptor = ipcDescriptor;
        }

        public IMagnetoAmbassadorClient Create(string bundleInstanceId, string bundleName)
        {
            var ambassadorChannelProvider =
                _serviceChannelOperationProviderFactory.Create<IMagnetoAmbassadorService>(
                    _ipcDescriptor.GetMagnetoAmbassadorAddress(bundleInstanceId),
                    _ipcDescriptor.Binding);

            return new MagnetoAmbassadorClient(ambassadorChannelProvider, bundleName);
        }
    }
}
