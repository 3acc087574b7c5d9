/*
 * Performs the transport-level handshake with the server. It reads an ASCII init string and echoes
 * the same bytes back. It then expects a server greeting wrapped in an envelope and replies with
 * an enveloped request for protocol version 1 with binary serialization. Finally it expects a
 * version-accepted envelope. Any wrong init text or unexpected envelope type ends the handshake
 * with a ProtocolException, so a completed call means the server accepted the version.
 */
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Handshake;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
  internal class HandshakeHandler : IHandshakeHandler
  {
    private static readonly ILog Log = LogManager.GetLogger<HandshakeHandler>();
    private readonly IProtocolSerializer _protocolSerializer;

    public HandshakeHandler(IProtocolSerializer protocolSerializer)
    {
      _protocolSerializer = protocolSerializer;
    }

    public async Task PerformHandshake(ITransportChannel channel, CancellationToken cancellationToken)
    {
      Log.Debug("Performing handshake");

      Log.Debug("Waiting for init message...");
      var bytes = await channel.ReadMessage(cancellationToken);
      
      // The string comparison is ordinal with no trimming; any other text aborts here, before the
      // client writes anything.
      var i = Encoding.ASCII.GetString(bytes);
      if (i != "Synapse")
      {
        throw new ProtocolException("Unexpected init message");
      }

      Log.Debug("Sending init message...");
      await channel.WriteMessage(bytes, cancellationToken);

      Log.Debug("Waiting for 'server greeting' message...");
      bytes = await channel.ReadMessage(cancellationToken);
      // Only the envelope's payload type is checked; the greeting payload bytes are not decoded.
      var payload = _protocolSerializer.Deserialize<EnvelopeMessage>(bytes);
      cancellationToken.ThrowIfCancellationRequested();

      if (payload.PayloadType != HandshakePayloadType.ServerGreetingMessageType)
      {
        throw new ProtocolException($"Unexpected message received during handshake: {payload.PayloadType}");
      }

      Log.Debug("Sending 'client protocol version' message...");
      var clientProtocolVersion = new ClientProtocolVersionMessage
      {
        Version = 1,
        SerializationType = SerializationKind.Binary
      };

      // The inner version message is serialized first and carried as raw bytes in the envelope,
      // which is then serialized again for the transport.
      payload = new EnvelopeMessage
      {
        PayloadType = HandshakePayloadType.ClientProtocolVersionMessageType,
        PayloadData = _protocolSerializer.Serialize(clientProtocolVersion)
      };

      await channel.WriteMessage(_protocolSerializer.Serialize(payload), cancellationToken);

      Log.Debug("Waiting for 'version accepted' message...");
      bytes = await channel.ReadMessage(cancellationToken);
      payload = _protocolSerializer.Deserialize<EnvelopeMessage>(bytes);
      cancellationToken.ThrowIfCancellationRequested();

      if (payload.PayloadType != HandshakePayloadType.VersionAcceptedMessageType)
      {
        throw new ProtocolException($"Unexpected message receiving during handshake: {payload.PayloadType}");
      }

      Log.Info("Handshake performed successfully");
    }
  }
}
