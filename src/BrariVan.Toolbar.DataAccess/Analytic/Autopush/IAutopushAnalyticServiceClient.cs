/*
 * Queues analytics events for publishing, either as event objects or as a pre-serialized string,
 * and flushes the queue asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush
{
    public interface IAutopushAnalyticServiceClient
    {
        void EnqueueEventPublish(IAutopushEventDto @event);

        void EnqueueEventsPublish(IEnumerable<IAutopushEventDto> events);

        void EnqueueEventPublish(string serializedEvent);

        Task FlushEvents();
    }
}
