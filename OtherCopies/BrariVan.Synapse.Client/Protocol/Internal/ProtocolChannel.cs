/*
 * Wraps a transport channel as a channel of EnvelopeMessage objects. Outgoing messages are
 * serialized to bytes before they are written, and incoming bytes are deserialized after they are
 * read. Initialize must finish before reading, writing or Disconnected are used, because it
 * assigns the transport. Each operation takes the disposer's lock and runs under a token combined
 * from the caller's token and the disposer's token. The transport and its disconnect subscription
 * are handed to the disposer.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Diagnostics;
using BrariVan.Synapse.Messaging.ProtocolV1;
using JetBrains.Annotations;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
  internal sealed class ProtocolChannel : IProtocolChannel
  {
    private static readonly ILog Log = LogManager.GetCurrentClassLogger();
    private readonly IProtocolSerializer _protocolSerializer;
    private readonly Disposer _disposer;
    /// <summary>
    /// Null until Initialize assigns it, and Disconnected throws while it is still null.
    /// </summary>
    private ITransportChannel _transportChannel;

    public ProtocolChannel(IProtocolSerializer protocolSerializer)
    {
      _protocolSerializer = protocolSerializer;
      _disposer = new Disposer(this);
    }

    public IObservable<IProtocolChannel> Disconnected
    {
      get {
        if (_transportChannel == null) {
          throw new InvalidOperationException("Channel not initialized yet");
        }
        // Maps each disconnect notification from the transport to this channel, so subscribers
        // receive the protocol channel rather than the transport.
        return _transportChannel.Disconnected.Select(_ => (IProtocolChannel) this);
      }
    }

    public async Task WriteMessage(EnvelopeMessage message, CancellationToken cancellationToken)
    {
      // The caller's token is used both while waiting for the lock and, combined with the
      // disposer's token, for the write itself.
      using (await _disposer.AccureDisposableLockAsync(cancellationToken))
      using (var linkedCancellationSource = cancellationToken.Combine(_disposer.CancellationToken))
      {
        var rawData = _protocolSerializer.Serialize(message);

        await _transportChannel.WriteMessage(rawData, linkedCancellationSource.Token);

        // Logs the serialized byte count only after the transport write has completed.
        Log.TraceFormat("Sent message of size {0}", rawData.Length);
      }
    }

    public async Task<EnvelopeMessage> ReadMessage(CancellationToken cancellationToken)
    {
      using (await _disposer.AccureDisposableLockAsync(cancellationToken))
      using (var linkedCancellationSource = cancellationToken.Combine(_disposer.CancellationToken))
      {
        var bytes = await _transportChannel.ReadMessage(linkedCancellationSource.Token);

        Log.TraceFormat("Received message of size {0}", bytes.Length);

        // The size is traced before deserialization, so it is logged even if the bytes cannot be
        // decoded.
        return _protocolSerializer.Deserialize<EnvelopeMessage>(bytes);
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

    internal async Task Initialize(ITransportChannelFactory transportChannelFactory,
      IHandshakeHandler handshakeHandler, CancellationToken cancellationToken)
    {
      using (await _disposer.AccureDisposableLockAsync(cancellationToken))
      using (var linkedCancellationSource = cancellationToken.Combine(_disposer.CancellationToken))
      {
        Log.TraceFormat("Initializing");

        _transportChannel = await transportChannelFactory.Create(linkedCancellationSource.Token);

        // The empty OnNext handler ignores disconnect values, so the subscription only logs an
        // error or completion, and it is handed to the disposer with the channel.
        _disposer.AddResource(_transportChannel.Disconnected
          .Subscribe(
            _ => { },
            ex => Log.WarnFormat("Transport channel unexpectedly disconnected", ex),
            () => { Log.DebugFormat("Transport channel disconnected"); }));

        // Registered before the handshake, so if the handshake throws, disposing this channel
        // still reaches the transport.
        _disposer.AddResource(_transportChannel);

        await handshakeHandler.PerformHandshake(_transportChannel, linkedCancellationSource.Token);

        Log.DebugFormat("Initialized");
      }
    }
  }

  internal static class ProtocolChannelExtensions
  {
    /// <summary>
    /// Both overloads pass CancellationToken.None, so the caller cannot cancel them.
    /// </summary>
    [PublicAPI]
    [NotNull]
    public static async Task WriteMessage([NotNull] this IProtocolChannel channel, [NotNull] EnvelopeMessage message)
    {
      await channel.WriteMessage(message, CancellationToken.None);
    }

    [PublicAPI]
    [NotNull, ItemNotNull]
    public static async Task<EnvelopeMessage> ReadMessage([NotNull] this IProtocolChannel channel)
    {
      return await channel.ReadMessage(CancellationToken.None);
    }
  }
}
