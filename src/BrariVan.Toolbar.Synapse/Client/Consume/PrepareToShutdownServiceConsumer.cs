using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan;
using BrariVan.Synapse.Client;
using BrariVan.Toolbar;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    /// <summary>
    /// Consumer to receive shutdown notifications from subscribers.
    /// </summary>
    internal sealed class PrepareToShutdownServiceConsumer : IPrepareToShutdownServiceConsumer
    {
        private static readonly ILog Log = LogManager.GetLogger<PrepareToShutdownServiceConsumer>();

        private const string BrariVanSynapseHost = "BrariVan.Synapse.Host";

        private readonly ISynapseConnection _synapseConnection;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrepareToShutdownServiceConsumer"/> class.
        /// </summary>
        /// <param name="synapseConnection">The synapse connection.</param>
        public PrepareToShutdownServiceConsumer(
            ISynapseConnection synapseConnection)
        {
            _synapseConnection = synapseConnection;
        }

        /// <summary>
        /// Sends the prepare to shutdown signal to all subscribers.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task SendPrepareToShutdownToAllSubscribers(CancellationToken cancellationToken)
        {
            try
            {
                Log.InfoFormat("Sending shutdown notification to all subscribers");

                // Only hosts reporting an online instance are notified; virtual hosts are excluded
                // from discovery, so an empty result means no app is told anything.
                var activeApplications = (await _synapseConnection.Client
                        .Discover<IPrepareToShutdown1>(DiscoveryMode.ServiceInstances))
                    .Where(x => x.Host.IsOnlineInstance)
                    .ToArray();

                // The bus host is identified by its namespace and name joined with a dot, matched
                // exactly. If none matches, synapseHost is null.
                var synapseHost = activeApplications.FirstOrDefault(x =>
                    x.Host.Application.Namespace + "." + x.Host.Application.Name == BrariVanSynapseHost);
                // The host is taken out of the app list so it only receives the signal after every
                // other app has been warned. Except with a null element is harmless when no host
                // was found.
                activeApplications = activeApplications.Except(new[] { synapseHost }).ToArray();

                // App failures are logged and swallowed so one failing app cannot stop the bus
                // host from being shut down afterwards.
                await TaskHelper.LogAndIgnoreExceptions(ShutdownApps(cancellationToken, activeApplications),
                    Log, "Exception while shutting down apps");

                // The host is stopped last because the other apps' notifications travel over it.
                await ShutdownSynapseHost(cancellationToken, synapseHost);
            }
            catch (SynapseNotInitializedException)
            {
                Log.Info("Skipping sending shutdown notification because Toolbar is not connected to Synapse.");
            }
        }

        /// <summary>
        /// Informs all registered applications that a shutdown will occur.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="activeApplications">Applications that are still running.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private static async Task ShutdownApps(
            CancellationToken cancellationToken,
            IPrepareToShutdown1[] activeApplications)
        {
            Log.InfoFormat("Found {0} applications which listen to shutdown notifications: {1}",
                activeApplications.Length,
                string.Join(", ", activeApplications.Select(x => x.Host)));

            // All apps are invoked concurrently and awaited together, so one slow app delays the
            // host step by its full duration, not by the sum.
            await TaskHelper.WhenAll(activeApplications.Select(x =>
                    x.Invoke(VoidMessage1.Instance, cancellationToken)),
                cancellationToken);

            Log.InfoFormat("Shutdown notification sent to apps");
        }

        /// <summary>
        /// Shuts down synapse host.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="synapseHost">The synapse host.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private static async Task ShutdownSynapseHost(
            CancellationToken cancellationToken,
            IPrepareToShutdown1? synapseHost)
        {
            // A missing host or a cancellation requested during the app phase skips the host
            // shutdown without throwing.
            if (synapseHost is null || cancellationToken.IsCancellationRequested)
            {
                return;
            }

            Log.InfoFormat("Shutting down {0}", BrariVanSynapseHost);

            await synapseHost.Invoke(VoidMessage1.Instance, cancellationToken);

            Log.InfoFormat("Shutdown notification sent to {0}", BrariVanSynapseHost);
        }
    }
}
