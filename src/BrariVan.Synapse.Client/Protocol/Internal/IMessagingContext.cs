using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.ProtocolV1;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    /// <summary>
    ///     Maintains message-scoped communications, providing support for a request/response exchange of multiple messages.
    /// </summary>
    internal interface IMessagingContext : IAsyncDisposable
    {
        /// <summary>
        /// Runs one handler's exchange and returns its result.
        /// </summary>
        Task<T> PerformRequest<T>(IMessagingHandler<T> handler, CancellationToken cancellationToken);

        /// <summary>
        /// initMessage may be null. When given, it is handed to the request at the start.
        /// </summary>
        Task<T> PerformRequest<T>(IMessagingHandler<T> handler, [CanBeNull] EnvelopeMessage initMessage, CancellationToken cancellationToken);

        /// <summary>
        /// Hands an incoming envelope to the request it belongs to.
        /// </summary>
        Task RouteToActiveRequest(EnvelopeMessage message);
    }
}
