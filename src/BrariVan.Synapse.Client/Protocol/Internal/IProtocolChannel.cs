/*
 * Carries EnvelopeMessage objects instead of raw bytes, and signals a disconnect through an
 * observable that yields the channel.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IProtocolChannel : IAsyncDisposable
    {
        IObservable<IProtocolChannel> Disconnected { get; }

        Task<EnvelopeMessage> ReadMessage(CancellationToken cancellationToken);

        Task WriteMessage(EnvelopeMessage message, CancellationToken cancellationToken);
    }
}
