/*
 * Publishes a native handle contract service over WCF with one ServiceHost. The host gets the main
 * endpoint at the given address and, when an extension channel id is given, one endpoint per
 * extension interface the service implements, each also described for the client. Every endpoint
 * gets a correlation-id behavior before the host opens. The returned descriptor holds the host as
 * its anchor; when the host closes, the service is disposed and the host aborted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using GarlaTro.Contracts.Logging;
using GarlaTro.Core.Wcf.Infrastructure;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// factory method for creating native handle hosts
    /// </summary>
    public class NativeHandleHostFactory : INativeHandleHostFactory
    {
        private readonly IIpcDescriptor _ipcDescriptor;
        private readonly ILogContextProvider _logContextProvider;

        public NativeHandleHostFactory(IIpcDescriptor ipcDescriptor, ILogContextProvider logContextProvider)
        {
            _ipcDescriptor = ipcDescriptor;
            _logContextProvider = logContextProvider;
        }

        /// <summary>
        /// Creates a new native handle host that hosts the given service instance
        /// </summary>
        public NativeHandleHostDescriptor Create<T>(T service, string address, string extensionChannelId = null)
            where T : INativeHandleContractService
        {
            // The host serves this single instance for all calls.
            var host = new ServiceHost(service);
            var extensionDescriptors = new List<ClientServiceExtensionDescriptor>();

            host.AddServiceEndpoint(typeof(INativeHandleContractService), _ipcDescriptor.Binding, new Uri(address));
            
            if (!string.IsNullOrWhiteSpace(extensionChannelId))
            {
                // Keeps interfaces derived from IClientServiceExtension but skips that base
                // interface itself, so only concrete extensions get endpoints.
                var extensions = service.GetType().GetInterfaces().Where(
                    i => i != typeof(IClientServiceExtension) && typeof(IClientServiceExtension).IsAssignableFrom(i));

                foreach (var extension in extensions)
                {
                    var extensionAddress = _ipcDescriptor.GetExtensionAddress(extension, extensionChannelId);
                    extensionDescriptors.Add(new ClientServiceExtensionDescriptor(extension.FullName, extensionAddress));
                    host.AddServiceEndpoint(extension, _ipcDescriptor.Binding, new Uri(extensionAddress));
                }
            }

            // Behaviors must be added before Open, since the description can't change once the
            // host is open.
            foreach (var endpoint in host.Description.Endpoints)
            {
                endpoint.EndpointBehaviors.Add(new PropagateCorrelationIdBehavior(_logContextProvider));
            }

            host.Open();

            // Declared as null first so the delegate can refer to itself and unsubscribe, which
            // makes it run only once.
            EventHandler hostClosed = null;
            hostClosed = delegate
            {
                host.Closed -= hostClosed;

                service.Dispose();

                try
                {
                    host.Abort();
                }
                catch (Exception)
                {
                    // sometimes wcf is not able to close so we abort
                }
            };

            host.Closed += hostClosed;

            // The host is the anchor: disposing it closes the host, which raises Closed and
            // disposes the service.
            return new NativeHandleHostDescriptor(address, host, extensionDescriptors.ToArray());
        }
    }
}
