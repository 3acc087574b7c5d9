/*
 * Extends a messaging topic with Perform, which asynchronously produces a result of type T.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IMessagingTopic<T> : IMessagingTopic, IAsyncDisposable, IDisposable
    {
        Task<T> Perform(CancellationToken cancellationToken);
    }
}
