/*
 * Queues an event for publishing through the separate public channel.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush
{
    public interface IPublicAutopushAnalyticServiceClient
    {
        void EnqueuePublicEventPublish(IAutopushEventDto @event);
    }
}
