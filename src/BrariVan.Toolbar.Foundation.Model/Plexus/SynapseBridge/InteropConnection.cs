/*
 * Bundles the Plexus client repository, the Synapse bridge client and the proxy connection
 * repository into one connection object. It exposes a single task that completes once both the
 * Plexus side and the Synapse side have ended.
 */
using System;
using System.Threading.Tasks;

using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;

using BrariVan.Synapse.Client;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge
{
    using BrariVan.Synapse.Client;

    using BrariVan.Toolbar.Plexus;

    internal class InteropConnection : IInteropConnection, IDisposable
    {
        public InteropConnection(
            IPlexusClientRepository plexusClientRepository,
            ISynapseBridge1Client synapseClient,
            IProxyConnectionRepository proxyConnectionRepository)
        {
            PlexusClientRepository = plexusClientRepository;
            SynapseClient = synapseClient;
            ProxyConnectionRepository = proxyConnectionRepository;

            // Turns the Disconnected event into a task: a null argument completes it normally, and
            // a non-null exception faults it.
            var synapseDisconnected = new TaskCompletionSource<object>();
            SynapseClient.Disconnected += ex =>
            {
                if (ex == null)
                {
                    synapseDisconnected.TrySetResult(null);
                    return;
                }

                synapseDisconnected.TrySetException(ex);
            };

            // Run is invoked during construction. The combined task finishes only after both the
            // run task and the Synapse disconnect, and it carries any fault from either.
            ConnectionClosedTask = Task.WhenAll(PlexusClientRepository.Run(), synapseDisconnected.Task);
        }

        public IPlexusClientRepository PlexusClientRepository { get; }

        public ISynapseBridge1Client SynapseClient { get; }

        public IProxyConnectionRepository ProxyConnectionRepository { get; }

        public Task ConnectionClosedTask { get; }

        /// <summary>
        /// Disposes the Synapse client and the proxy connection repository; the Plexus client
        /// repository is left as is.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)SynapseClient)?.Dispose();
            ProxyConnectionRepository?.Dispose();
        }
    }
}
