using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    /// <summary>
    /// Consumer to receive shutdown notifications from subscribers.
    /// </summary>
    public interface IPrepareToShutdownServiceConsumer
    {
        /// <summary>
        /// Sends the prepare to shutdown signal to all subscribers.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task SendPrepareToShutdownToAllSubscribers(CancellationToken cancellationToken);
    }
}
