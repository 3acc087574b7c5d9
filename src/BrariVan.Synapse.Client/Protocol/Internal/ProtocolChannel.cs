/*
 * Carries protocol envelopes over a byte transport: outgoing EnvelopeMessage values are serialized
 * to bytes and written, and incoming bytes are read and deserialized. Initialize has to finish
 * before reads, writes or Disconnected are used, because it creates the transport and runs the
 * handshake on it. Reads, writes and Initialize each run inside the disposer's lock with a token
 * combined from the caller's and the disposer's. The disposer also holds the transport and the
 * disconnect subscription, so Dispose releases them together.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;
 using JetBrains.Annotations;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class ProtocolChannel : IProtocolChannel
    {
        private static readonly ILog Log = LogManager.GetLogger<ProtocolChannel>();

        private readonly IProtocolSerializer _protocolSerializer;
        private readonly Disposer _disposer;
        /// <summary>
        /// Null until Initialize assigns it from the transport factory, so every member that uses
        /// it needs Initialize to have run first.
        /// </summary>
        private ITransportChannel _transportChannel;

        public ProtocolChannel(IProtocolSerializer protocolSerializer)
        {
            _protocolSerializer = protocolSerializer;
            _disposer = new Disposer(this);
        }

        public IObservable<IProtocolChannel> Disconnected
        {
            get
            {
                if (_transportChannel == null)
                {
                    throw new InvalidOperationException("Channel not initialized yet");
                }

                // Each disconnect notification from the transport is passed on as this channel, so
                // subscribers get the protocol-level object rather than the transport.
                return _transportChannel.Disconnected.Select(_ => this);
            }
        }

        public async Task WriteMessage(EnvelopeMessage message, CancellationToken cancellationToken)
        {
            // The write runs inside the disposer's lock, and the transport sees the combined
            // token, so a cancel from either the caller's token or the disposer's token stops it.
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            using (var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
            {
                var bytes = _protocolSerializer.Serialize(message);
                await _transportChannel.WriteMessage(bytes, combinedCancellation.Token);
                Log.TraceFormat("Sent message of size {0}", bytes.Length);
            }
        }

        public async Task<EnvelopeMessage> ReadMessage(CancellationToken cancellationToken)
        {
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            using (var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
            {
                var buffer = await _transportChannel.ReadMessage(combinedCancellation.Token);
                // The raw size is logged before deserialization, so a buffer that fails to parse
                // still shows up in the trace.
                Log.TraceFormat("Received message of size {0}", buffer.Length);
                return _protocolSerializer.Deserialize<EnvelopeMessage>(buffer);
            }
        }

        public void Dispose()
        {
            _disposer.Dispose();
        }

        public async Task DisposeAsync()
        {
            await _disposer.DisposeAsync();
        }

        internal async Task Initialize(
            [NotNull] ITransportChannelFactory transportChannelFactory,
            [NotNull] IHandshakeHandler handshakeHandler,
            CancellationToken cancellationToken)
        {
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            using (var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
            {
                Log.TraceFormat("Initializing");
                _transportChannel = await transportChannelFactory.Create(combinedCancellation.Token);
                // This subscription only logs, an error as a warning and completion as debug, and
                // it is added to the disposer so it ends with the channel.
                _disposer.AddResource(_transportChannel.Disconnected.Subscribe(
                    _ => { /* It's already handled in Disconnected observable returned by this instance */},
                    ex => Log.WarnFormat("Transport channel unexpectedly disconnected", ex), 
                    () => Log.DebugFormat("Transport channel disconnected")));
                // The transport is handed to the disposer before the handshake, so if the
                // handshake throws, disposing this channel still releases it.
                _disposer.AddResource(_transportChannel);
                await handshakeHandler.PerformHandshake(_transportChannel, combinedCancellation.Token);
                Log.DebugFormat("Initialized");
            }
        }
    }
}
