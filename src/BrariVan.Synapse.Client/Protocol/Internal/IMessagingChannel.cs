/*
 * A disposable channel, identified by a Guid, that reads and writes typed messages; one overload
 * accepts any of several expected types.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IMessagingChannel : IAsyncDisposable
    {
        Guid Id { get; }
    
        Task<object> ReadMessage(CancellationToken cancellationToken, params Type[] expectedTypes);

        Task<T> ReadMessage<T>(CancellationToken cancellationToken);

        Task WriteMessage<T>(T message, CancellationToken cancellationToken);
    }
}
