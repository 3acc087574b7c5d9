/*
 * Generic handler contract: Perform works against a messaging channel and returns a task of the
 * typed result.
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
