/*
 * Sends a flush request to one Synapse host. It discovers IFlushEvents1 service instances through
 * the shared connection's client, keeps the online ones, picks the first whose application
 * namespace and name join to the host constant, and invokes it with an empty message. If the
 * connection is not initialized, reading Client throws SynapseNotInitializedException, which is
 * caught and only logged.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client;
using BrariVan.Toolbar;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    [ManualRegistration]
    public class FlushEventsServiceConsumer : IFlushEventsServiceConsumer
    {
        private static readonly ILog Log = LogManager.GetLogger<FlushEventsServiceConsumer>();
        /// <summary>
        /// Matched against "{Namespace}.{Name}" of each discovered host; for example, namespace
        /// "BrariVan.Synapse" with name "Host" matches.
        /// </summary>
        private const string BrariVanSynapseHost = "BrariVan.Synapse.Host";
        private readonly ISynapseConnection _synapseConnection;

        public FlushEventsServiceConsumer(ISynapseConnection synapseConnection)
        {
            _synapseConnection = synapseConnection;
        }

        /// <summary>
        /// Only online instances are considered, and only the one whose namespace and name join to
        /// the host name is flushed. If none matches, nothing is sent.
        /// </summary>
        public async Task SendFlushEvents(CancellationToken cancellationToken)
        {
            // Only the not-initialized exception is caught, so discovery or invoke failures reach
            // the caller.
            try
            {
                Log.InfoFormat($"Sending flush notification to synapse host");
                var versions = (await _synapseConnection.Client.Discover<IFlushEvents1>(DiscoveryMode.ServiceInstances)).Where(x => x.Host.IsOnlineInstance).ToArray();
                // Yields null when nothing matches; if several match, only the first is flushed.
                var brariVanSynapseHostVersion = versions.FirstOrDefault(x => $"{x.Host.Application.Namespace}.{x.Host.Application.Name}" == BrariVanSynapseHost);
                // A null host is passed through, and then nothing is sent.
                await ShutdownSynapseHost(cancellationToken, brariVanSynapseHostVersion);
            }
            catch (SynapseNotInitializedException)
            {
                Log.Info($"Skipping sending flush notification because Toolbar is not connected to Synapse.");
            }
        }

        private static async Task ShutdownSynapseHost(CancellationToken cancellationToken, IFlushEvents1 synapseHost)
        {
            // Cancellation is checked once before invoking; the token is also passed to the call
            // itself.
            if (synapseHost != null && !cancellationToken.IsCancellationRequested)
            {
                Log.InfoFormat($"Flush events {BrariVanSynapseHost}");
                await synapseHost.Invoke(VoidMessage1.Instance, cancellationToken);
                Log.InfoFormat($"Flush events sent to {BrariVanSynapseHost}");
            }
        }
    }
}
