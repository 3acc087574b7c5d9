/*
 * Records Synapse interop actions as analytics events. It rewrites the source and target instance
 * ids and app keys in the event data through the interop instances repository, builds an event and
 * enqueues it on the analytics client. The work runs on a thread-pool task that the caller does
 * not wait for; its failures are logged rather than returned.
 */
namespace BrariVan.Toolbar.Foundation.Model.Synapse.ServiceProviders
{
    using System.Collections.Generic;
    using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
    using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Interop;
    using BrariVan.Toolbar.Foundation.Model.AppLaunch;
    using BrariVan.Toolbar.Synapse.Client;
    using BrariVan.Toolbar.Synapse.Client.Provide;
    using global::Common.Logging;

    [ManualRegistration]
    public class AutopushServiceClientProvider : IAutopushServiceProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<AutopushServiceClientProvider>();
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IInteropAppInstancesRepository _interopAppInstancesRepository;

        public AutopushServiceClientProvider(IAutopushAnalyticServiceClient autopushAnalyticServiceClient, IInteropAppInstancesRepository interopAppInstancesRepository)
        {
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _interopAppInstancesRepository = interopAppInstancesRepository;
        }

        /// <summary>
        /// Returns before the event is built, and the caller's dictionary is changed later on
        /// another thread. Any exception, including a missing key, ends up only in the log.
        /// </summary>
        public void BookSynapseActionInvoked(IDictionary<string, string> eventData)
        {
            TaskHelper.IgnoreAwait(TaskHelper.RunOnThreadPool(() =>
            {
                SynapseActionInvokedEvent autopushAction = PrepareSynapseActionInvokedEvent(eventData);
                _autopushAnalyticServiceClient.EnqueueEventPublish(autopushAction);
            }), Log, "Booking Autopush synapse interop action failed");
        }

        /// <summary>
        /// Mutates the passed dictionary in place and reads all four keys. Each id is replaced
        /// first, using the app key as given, and only then is a null app key filled in from the
        /// replaced id. For example, with int_src_app_key null, the source id is mapped first and
        /// its key is then looked up from the mapped id.
        /// </summary>
        private SynapseActionInvokedEvent PrepareSynapseActionInvokedEvent(IDictionary<string, string> eventData)
        {
            eventData["int_src_id"] = _interopAppInstancesRepository.GetActualSynapseInstanceId(eventData["int_src_id"], eventData["int_src_app_key"]);
            eventData["int_src_app_key"] = eventData["int_src_app_key"] ?? ResolveAppKey(eventData["int_src_id"]);
            eventData["int_trg_id"] = _interopAppInstancesRepository.GetActualSynapseInstanceId(eventData["int_trg_id"], eventData["int_trg_app_key"]);
            eventData["int_trg_app_key"] = eventData["int_trg_app_key"] ?? ResolveAppKey(eventData["int_trg_id"]);
            return SynapseActionInvokedEvent.Create(eventData);
        }

        /// <summary>
        /// A null id yields a null key without consulting the repository, so a null app key stays
        /// null.
        /// </summary>
        private string ResolveAppKey(string appInstanceId)
        {
            string appKey = null;
            if (appInstanceId != null)
            {
                appKey = _interopAppInstancesRepository.GetAppKeyForSynapseInteropId(appInstanceId);
            }
            return appKey;
        }
    }
}
