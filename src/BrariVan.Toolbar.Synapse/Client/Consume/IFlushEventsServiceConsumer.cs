using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    /// <summary>
    /// Consumer to send a flush event notification to all Synapse components.
    /// </summary>
    public interface IFlushEventsServiceConsumer
    {
        /// <summary>
        /// Sends the flush events.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Completion Task</returns>
        Task SendFlushEvents(CancellationToken cancellationToken);
    }
}
