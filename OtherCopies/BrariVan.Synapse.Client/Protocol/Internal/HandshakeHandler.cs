/*
 * Runs the client side of the connection handshake as a fixed exchange over a raw transport
 * channel. The client reads an ASCII init token and echoes it back, then reads a server greeting
 * envelope. It then sends a client protocol version envelope and reads a version-accepted
 * envelope. Each received envelope is deserialized with the injected IProtocolSerializer and its
 * PayloadType is checked. A mismatch throws ProtocolException and ends the handshake. The steps
 * must run in this order because each read expects the server's next message.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Handshake;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal class HandshakeHandler : IHandshakeHandler
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        private readonly IProtocolSerializer _protocolSerializer;

        public HandshakeHandler(IProtocolSerializer protocolSerializer)
        {
            _protocolSerializer = protocolSerializer;
        }

        public async Task PerformHandshake(ITransportChannel channel, CancellationToken cancellationToken)
        {
            // # Client: Init 'Synapse'

            Log.Debug("Performing handshake");

            Log.Debug("Waiting for init message...");

            byte[] initMessage = await channel.ReadMessage(cancellationToken);

            // The whole decoded message must equal "Synapse" exactly, so extra bytes or different
            // letter case fail the check.
            if (Encoding.ASCII.GetString(initMessage) != "Synapse")
            {
                throw new ProtocolException("Unexpected init message");
            }

            Log.Debug("Sending init message...");
            // The bytes just received are sent back unchanged; no new array is built.
            await channel.WriteMessage(initMessage, cancellationToken);

            // # Client: Server Greeting

            Log.Debug("Waiting for 'server greeting' message...");

            var greetingMessageBytes = await channel.ReadMessage(cancellationToken);
            var greetingMessage = _protocolSerializer.Deserialize<EnvelopeMessage>(greetingMessageBytes);

            // The token is checked after each read, so a cancellation that arrives during the read
            // surfaces before the payload type is validated.
            cancellationToken.ThrowIfCancellationRequested();

            if (greetingMessage.PayloadType != HandshakePayloadType.ServerGreetingMessageType)
            {
                throw new ProtocolException(
                    string.Format("Unexpected message received during handshake: {0}",
                        greetingMessage.PayloadType));
            }

            // # Client: Client Protocol Version

            Log.Debug("Sending 'client protocol version' message...");

            // The client always offers version 1 with binary serialization; no other version is
            // tried.
            var versionMessage = new ClientProtocolVersionMessage
            {
                Version = 1,
                SerializationType = SerializationKind.Binary
            };

            // Serialization happens twice: the version message becomes PayloadData, and then the
            // whole envelope is serialized for the wire.
            var envelope = new EnvelopeMessage
            {
                PayloadType = HandshakePayloadType.ClientProtocolVersionMessageType,
                PayloadData = _protocolSerializer.Serialize(versionMessage)
            };

            await channel.WriteMessage(_protocolSerializer.Serialize(envelope), cancellationToken);

            // # Client: Version Accepted

            Log.Debug("Waiting for 'version accepted' message...");

            var versionAcceptedMessageBytes = await channel.ReadMessage(cancellationToken);
            var versionAcceptedMessage = _protocolSerializer.Deserialize<EnvelopeMessage>(versionAcceptedMessageBytes);

            cancellationToken.ThrowIfCancellationRequested();

            if (versionAcceptedMessage.PayloadType != HandshakePayloadType.VersionAcceptedMessageType)
            {
                throw new ProtocolException(
                    string.Format("Unexpected message receiving during handshake: {0}",
                        versionAcceptedMessage.PayloadType));
            }

            // Success is signalled only by returning without an exception; no handshake state is
            // stored.
            Log.Info("Handshake performed successfully");
        }
    }
}
