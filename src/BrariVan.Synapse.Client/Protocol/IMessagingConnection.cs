/*
 * Layered connection contracts. IMessagingConnection is the public side: it invokes remote actions
 * as raw bytes, either one-shot or streaming, and runs discovery queries. It is built by
 * IMessagingConnectionFactory from a client identity and an IActionHost, which serves incoming
 * calls. ITransportChannel sits underneath and only moves whole byte-array messages. Both the
 * connection and the transport channel are async-disposable and expose a Disconnected observable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol
{
    public interface IMessagingConnection : IAsyncDisposable
    {
        IObservable<IMessagingConnection> Disconnected { get; }

        Task<byte[]> Invoke(RemoteActionMetadata remoteAction, byte[] inputMessage, CancellationToken cancellationToken);

        /// <summary>
        /// The outer task yields the stream itself; its items then arrive through the observable.
        /// </summary>
        Task<IObservable<byte[]>> InvokeStreaming(RemoteActionMetadata remoteAction, byte[] inputMessage, CancellationToken cancellationToken);

        Task<IDiscoveryCandidate[]> DiscoveryByApplication(ApplicationReference applicationReference, DiscoveryLocation location);

        Task<IDiscoveryCandidate[]> DiscoveryByAction(ActionReference actionReference, DiscoveryLocation location);

        Task<IDiscoveryCandidate[]> DiscoveryByMessage(MessageReference inputMessage, DiscoveryLocation location);

        /// <summary>
        /// Unlike the overload above, this one filters candidates by both the input message and the
        /// output message.
        /// </summary>
        Task<IDiscoveryCandidate[]> DiscoveryByMessage(MessageReference inputMessage, MessageReference outputMessage, DiscoveryLocation location);
    }

    public interface IMessagingConnectionFactory
    {
        Task<IMessagingConnection> Create(ClientIdentity clientIdentity, IActionHost actionHost, CancellationToken cancellationToken);
    }

    public interface ITransportChannel : IAsyncDisposable
    {
        IObservable<ITransportChannel> Disconnected { get; }

        Task WriteMessage(byte[] message, CancellationToken cancellationToken);

        Task<byte[]> ReadMessage(CancellationToken cancellationToken);
    }

    public interface ITransportChannelFactory
    {
        Task<ITransportChannel> Create(CancellationToken cancellationToken);
    }
}
