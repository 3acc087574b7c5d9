/*
 * Resolves channel operation providers for client service extensions by matching the requested
 * type's full name against the supplied descriptors. A match is turned into a provider through the
 * factory, using the descriptor's address and the IPC binding, and the result is cached per type.
 * Failures are logged as warnings and returned as null rather than thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using GarlaTro.Core.Wcf.Infrastructure;
using Common.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using BrariVan.Common;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    public class RemoteClientServiceExtensionsSet : IRemoteClientServiceExtensionsSet
    {
        private static readonly ILog Logger = LogManager.GetLogger<RemoteClientServiceExtensionsSet>();

        private readonly ClientServiceExtensionDescriptor[] _requestExtensionDescriptors;
        private readonly IServiceChannelOperationProviderFactory _serviceChannelOperationProviderFactory;
        private readonly IIpcDescriptor _ipcDescriptor;
        /// <summary>
        /// Holds one entry per extension type. A miss is stored too, as a null value, so a type
        /// with no descriptor is not searched again; under concurrent first calls the factory may
        /// run more than once, but only one value is kept.
        /// </summary>
        private readonly ConcurrentDictionary<Type, object> _typeToOperationProviderMap = new ConcurrentDictionary<Type, object>();

        public RemoteClientServiceExtensionsSet(
            ClientServiceExtensionDescriptor[] requestExtensionDescriptors,
            IServiceChannelOperationProviderFactory serviceChannelOperationProviderFactory,
            IIpcDescriptor ipcDescriptor)
        {
            Guard.ArgumentIsNotNull(serviceChannelOperationProviderFactory, nameof(serviceChannelOperationProviderFactory));
            Guard.ArgumentIsNotNull(ipcDescriptor, nameof(ipcDescriptor));

            // Descriptors may be null here; GetExtension then returns null for every type.
            _requestExtensionDescriptors = requestExtensionDescriptors;
            _serviceChannelOperationProviderFactory = serviceChannelOperationProviderFactory;
            _ipcDescriptor = ipcDescriptor;
        }

        public IChannelOperationProvider<T> GetExtension<T>() where T : IClientServiceExtension
        {
            try
            {
                if (_requestExtensionDescriptors == null)
                {
                    return null;
                }

                return (IChannelOperationProvider<T>)_typeToOperationProviderMap.GetOrAdd(typeof(T),
                    extensionType =>
                    {
                        // Matching uses the type's full name, so a ServiceType of "Ns.IFoo"
                        // matches only typeof(Ns.IFoo); with duplicates the first descriptor wins.
                        var requestedServiceDescriptor = _requestExtensionDescriptors
                            .FirstOrDefault(e => e.ServiceType == extensionType.FullName);

                        return requestedServiceDescriptor == null
                            ? null
                            : _serviceChannelOperationProviderFactory.Create<T>(requestedServiceDescriptor.Address, _ipcDescriptor.Binding);
                    });
            }
            catch (Exception ex)
            {
                // Any exception, including one from provider creation or the cast, is logged with
                // the type name and becomes a null result.
                Logger.WarnFormat("Cannot get extension {0}", ex, typeof(T).FullName);
                return null;
            }
        }
    }
}
