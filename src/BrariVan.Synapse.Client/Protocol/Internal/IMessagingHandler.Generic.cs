/*
 * Typed handler: Perform drives the exchange over a messaging channel and yields its result.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IMessagingHandler<TResult> : IMessagingHandler
    {
        Task<TResult> Perform(IMessagingChannel channel, CancellationToken cancellationToken);
    }
}
