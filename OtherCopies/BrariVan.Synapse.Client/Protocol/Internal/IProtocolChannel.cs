/*
 * Disposable channel for envelope messages: ReadMessage and WriteMessage are asynchronous and take
 * cancellation tokens, and Disconnected is an observable that emits an IProtocolChannel.
 */
using BrariVan.Synapse.Messaging.ProtocolV1;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IProtocolChannel : IAsyncDisposable, IDisposable
    {
        IObservable<IProtocolChannel> Disconnected { get; }

        Task<EnvelopeMessage> ReadMessage(CancellationToken cancellationToken);

        Task WriteMessage(EnvelopeMessage message, CancellationToken cancellationToken);
    }
}
