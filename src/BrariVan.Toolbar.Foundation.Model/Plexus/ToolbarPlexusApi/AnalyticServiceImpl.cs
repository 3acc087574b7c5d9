/*
 * Implements the toolbar's analytics interop service by forwarding events from connected
 * applications to the autopush analytics client's publish queue. Custom events are forwarded
 * already serialized. Feature-usage events are validated, normalized and tagged with the calling
 * application's key before being queued. Both methods complete immediately and do not wait for
 * publishing.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using Google.Protobuf.WellKnownTypes;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    internal class AnalyticServiceImpl : Generated.BrariVan.ToolbarClient.IAnalyticServiceImpl
    {
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IInteropAppInstancesRepository _interopAppInstancesRepository;

        public AnalyticServiceImpl(IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            IInteropAppInstancesRepository interopAppInstancesRepository)
        {
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _interopAppInstancesRepository = interopAppInstancesRepository;
        }

        /// <summary>
        /// Events are queued in request order, and an empty list queues nothing.
        /// </summary>
        public Task<Empty> ReportCustomEvents(Generated.BrariVan.CustomAnalyticsEvents request, MethodCallContext context)
        {
            foreach (var serializedEvent in request.SerializedEvents)
            {
                _autopushAnalyticServiceClient.EnqueueEventPublish(serializedEvent);
            }

            return Task.FromResult(new Empty());
        }

        /// <summary>
        /// The method is not async, so a validation failure throws straight to the caller instead
        /// of returning a faulted task.
        /// </summary>
        public Task<Empty> ReportFeatureUsageEvent(Generated.BrariVan.FeatureUsageEvent request,
            MethodCallContext context)
        {
            // Whitespace-only values count as missing for these three fields.
            if (string.IsNullOrWhiteSpace(request.Category) || string.IsNullOrWhiteSpace(request.Action) ||
                string.IsNullOrWhiteSpace(request.Object))
                throw new InvalidOperationException("Category, Action, Object - are mandatory fields");

            // Empty optional fields become null, but a whitespace-only optional value is passed
            // through. The app key is looked up from the consumer's application instance id and
            // application id in the call context.
            _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(request.Category,
                request.Action, @object: request.Object,
                context: string.IsNullOrEmpty(request.Context) ? null : request.Context,
                subject: string.IsNullOrEmpty(request.Subject) ? null : request.Subject,
                refId: string.IsNullOrEmpty(request.RefId) ? null : request.RefId,
                appKey: _interopAppInstancesRepository.GetAppKeyForPlexusInteropId(context.ConsumerApplicationInstanceId, context.ConsumerApplicationId)));
            return Task.FromResult(new Empty());
        }
    }
}
