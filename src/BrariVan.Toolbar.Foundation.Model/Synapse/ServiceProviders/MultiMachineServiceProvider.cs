/*
 * Sends multi-machine messages between brokers through the interop service and reports whether
 * delivery succeeded. The first call on an instance also enqueues a single feature-usage analytics
 * event; later calls skip it because _analyticEventSent stays true.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.Model.Synapse.MultiMachine;
using BrariVan.Toolbar.Synapse.Client.Provide;

namespace BrariVan.Toolbar.Foundation.Model.Synapse.ServiceProviders
{
    [ManualRegistration]
    internal sealed class MultiMachineServiceProvider : IMultiMachineServiceProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<MultiMachineServiceProvider>();
        private readonly IMultiMachineInteropService _multiMachineInteropService;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        /// <summary>
        /// Set after the first TrySendRequest, so the usage event is published once per instance
        /// rather than once per message.
        /// </summary>
        private bool _analyticEventSent;

        public MultiMachineServiceProvider(
            IMultiMachineInteropService multiMachineInteropService,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient
        )
        {
            _multiMachineInteropService = multiMachineInteropService;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
        }

        /// <summary>
        /// Analytics are enqueued before the send, so a send that fails still counts as usage.
        /// </summary>
        public async Task<bool> TrySendRequest(string currentBrokerId, string remoteBrokerId, byte[] bytes)
        {
            Log.TraceFormat("Registering multi-machine call from {0} to {1}", currentBrokerId, remoteBrokerId);
            if (!_analyticEventSent)
            {
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureUsageEvent.Create(FeatureCategories.Synapse, "Invoke", "Synapse", "multi-machine")
                );

                _analyticEventSent = true;
            }
            // A false result is not thrown: it is logged at debug level as the target not being
            // connected and returned to the caller.
            var result = await _multiMachineInteropService.TrySendMessage(currentBrokerId, remoteBrokerId, bytes);
            if (result)
            {
                Log.DebugFormat("Successfully sent multi-machine message from {0} to {1}", currentBrokerId, remoteBrokerId);
            }
            else
            {
                Log.DebugFormat("Failed to send multi-machine message from {0} to {1} because the target not connected", currentBrokerId, remoteBrokerId);
            }

            return result;
        }
    }
}
