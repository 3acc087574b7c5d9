/*
 * Converts between typed protocol messages and envelope messages on one underlying protocol
 * channel, tagging each envelope with a payload-type code and serialized payload bytes. Writes
 * look up the code for the message's static type and stamp the envelope with this channel's id.
 * Reads take the next envelope, turn a fault payload into an exception, and then check that the
 * payload code maps to a type the caller expects before deserializing it. Every read and write
 * first takes a lock from the disposer. Each one then passes the protocol channel a token built
 * from both the caller's token and the disposer's token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;
using DB.ProtoBuf.Common;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    /// <summary>
    ///     Represents a messaging channel.
    /// </summary>
    internal sealed class MessagingChannel : IMessagingChannel
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The table maps each supported message type to its wire code. Only types listed here can
        /// be written or read. The reverse table below is built from it, so two types sharing a
        /// code would make ToDictionary throw when the class is first used.
        /// </summary>
        private static readonly Dictionary<Type, PayloadMessageType> TypeToPayloadTypeMappings =
            new Dictionary<Type, PayloadMessageType>
            {
                {typeof (ActionInvocationRequestMessage), PayloadMessageType.ActionInvocationRequestMessageType},
                {typeof (ActionInvocationResponseMessage), PayloadMessageType.ActionInvocationResponseMessageType},
                {typeof (StreamingRequestMessage), PayloadMessageType.StreamingRequestMessageType},
                {typeof (StreamingSubscriptionMessage), PayloadMessageType.StreamingSubscriptionMessageType},
                {typeof (StreamingDataProcessedMessage), PayloadMessageType.StreamingDataProcessedMessageType},
                {typeof (StreamingSubscriptionReadyMessage), PayloadMessageType.StreamingSubscriptionReadyMessageType},
                {typeof (StreamingCompleteMessage), PayloadMessageType.StreamingCompleteMessageType},
                {typeof (StreamingDataMessage), PayloadMessageType.StreamingDataMessageType},
                {typeof (StreamingDisposeMessage), PayloadMessageType.StreamingDisposeMessageType},
                {typeof (DiscoverByActionRequestMessage), PayloadMessageType.DiscoverByActionRequestMessageType},
                {typeof (DiscoverByApplicationRequestMessage), PayloadMessageType.DiscoverByApplicationRequestMessageType},
                {typeof (DiscoverByParametersRequestMessage), PayloadMessageType.DiscoverByParametersRequestMessageType},
                {typeof (DiscoveryResponseMessage), PayloadMessageType.DiscoveryResponseMessageType},
                {typeof (FaultMessage), PayloadMessageType.FaultMessageType},
                {typeof (HeartbeatMessage), PayloadMessageType.HeartbeatMessageType},
                {typeof (ReadyMessage), PayloadMessageType.ReadyMessageType},
                {typeof (CredentialMessage), PayloadMessageType.CredentialMessageType},
                {typeof (AuthenticationSucceededMessage), PayloadMessageType.AuthenticationSucceededMessageType}
            };

        private static readonly Dictionary<PayloadMessageType, Type> PayloadTypeToTypeMappings = TypeToPayloadTypeMappings.ToDictionary(
            x => x.Value,
            x => x.Key);

        /// <summary>
        /// The id appears in every log line and, converted, as the RequestId of every envelope this
        /// channel writes.
        /// </summary>
        private readonly Guid _id;
        private readonly IProtocolSerializer _protocolSerializer;
        private readonly IProtocolChannel _protocolChannel;

        // Used to prevent dispose from being called while other operations are in progress, and prevent
        //  other operations from starting while dispose is in progress.
        private readonly Disposer _disposer;

        public MessagingChannel(Guid id, IProtocolChannel protocolChannel, IProtocolSerializer protocolSerializer)
        {
            _id = id;
            _protocolSerializer = protocolSerializer;
            _protocolChannel = protocolChannel;
            _disposer = new Disposer(this);
        }

        public Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        ///     Read a message from the topic.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="expectedTypes">The expected message types.</param>
        /// <returns>The deserialized message.</returns>
        public async Task<object> ReadMessage(CancellationToken cancellationToken, params Type[] expectedTypes)
        {
            // The disposer lock is taken before the combined token is built. Both using scopes
            // release once the read completes or throws.
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            using (var usedCancelToken = cancellationToken.Combine(_disposer.CancellationToken))
            {
                EnvelopeMessage envelopeMessage =
                    await _protocolChannel.ReadMessage(usedCancelToken.Token);
                Log.DebugFormat("Topic {0} reading message of type {1}", _id, envelopeMessage.PayloadType);

                // The fault check runs before the expected-type check, so a fault arrives as a
                // RemoteProtocolException even when FaultMessage is not among the expected types.
                ThrowIfFaultMessage(envelopeMessage);

                Type messageType;
                // An unknown code and a known but unexpected type fail the same way. For example,
                // with expected types StreamingDataMessage and StreamingCompleteMessage, an
                // incoming HeartbeatMessageType resolves to HeartbeatMessage, which is not in the
                // list, so a ProtocolException is thrown. With no expected types, every non-fault
                // message throws.
                if (!PayloadTypeToTypeMappings.TryGetValue(envelopeMessage.PayloadType, out messageType) ||
                    !expectedTypes.Contains(messageType))
                {
                    throw new ProtocolException(string.Format("Unexpected message type received: {0}",
                        envelopeMessage.PayloadType));
                }

                // The runtime type found in the mapping is used, so the caller gets an object and
                // must cast it to one of the types it passed.
                return _protocolSerializer.Deserialize(envelopeMessage.PayloadData, messageType);
            }
        }

        /// <summary>
        ///     Read a message from the topic.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <typeparam name="T">The expected message type.</typeparam>
        /// <returns>The deserialized message.</returns>
        public async Task<T> ReadMessage<T>(CancellationToken cancellationToken)
        {
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            using (var usedCancelToken = cancellationToken.Combine(_disposer.CancellationToken))
            {
                EnvelopeMessage envelopeMessage =
                    await _protocolChannel.ReadMessage(usedCancelToken.Token);
                Log.TraceFormat("Topic {0} reading message of type {1}", _id, envelopeMessage.PayloadType);

                ThrowIfFaultMessage(envelopeMessage);

                // The type lookup happens only after an envelope has been read. An unmapped T
                // therefore throws ArgumentOutOfRangeException with that envelope already taken
                // from the protocol channel.
                PayloadMessageType expectedPayloadType = GetPayloadType(typeof (T));
                // The match is by exact code, so T must be the concrete mapped type. A base type
                // or object finds no mapping and throws.
                if (envelopeMessage.PayloadType != expectedPayloadType)
                {
                    throw new ProtocolException(string.Format("Unexpected message type received: {0}",
                        envelopeMessage.PayloadType));
                }

                return _protocolSerializer.Deserialize<T>(envelopeMessage.PayloadData);
            }
        }

        /// <summary>
        ///     Write a message to the topic.
        /// </summary>
        /// <param name="message">The message to write.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <typeparam name="T">The message type.</typeparam>
        public async Task WriteMessage<T>(T message, CancellationToken cancellationToken)
        {
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            using (var usedCancelToken = cancellationToken.Combine(_disposer.CancellationToken))
            {
                // The code comes from typeof(T), not the runtime type of the message. An unmapped
                // T throws before anything is serialized or written.
                PayloadMessageType payloadType = GetPayloadType(typeof (T));
                Log.TraceFormat("Topic {0} writing message of type {1}", _id, payloadType);

                // RequestId carries the channel id, PayloadType tells the reader which type to
                // deserialize, and PayloadData holds the serializer's bytes for the message.
                var envelopeMessage = new EnvelopeMessage
                {
                    RequestId = _id.Convert(),
                    PayloadType = payloadType,
                    PayloadData = _protocolSerializer.Serialize(message)
                };

                // The write uses the combined token, so it can be cancelled by either the caller's
                // token or the disposer's token.
                await _protocolChannel.WriteMessage(envelopeMessage, usedCancelToken.Token);
            }
        }

        /// <summary>
        /// Disposal is delegated entirely to the disposer, which coordinates with the locks taken
        /// by reads and writes.
        /// </summary>
        public void Dispose()
        {
            _disposer.Dispose();
        }

        public async Task DisposeAsync()
        {
            await _disposer.DisposeAsync();
        }

        /// <summary>
        /// The lookup is by exact type; subclasses of a mapped type are not found.
        /// </summary>
        private static PayloadMessageType GetPayloadType(Type messageType)
        {
            PayloadMessageType payloadType;
            if (!TypeToPayloadTypeMappings.TryGetValue(messageType, out payloadType))
            {
                throw new ArgumentOutOfRangeException("messageType", string.Format("Message of type {0} not supported", messageType));
            }

            return payloadType;
        }

        /// <summary>
        /// Only the fault code is handled here. The fault payload is deserialized and carried
        /// inside the thrown RemoteProtocolException, so the caller receives the remote side's
        /// fault details instead of a message.
        /// </summary>
        private void ThrowIfFaultMessage(EnvelopeMessage envelopeMessage)
        {
            if (envelopeMessage.PayloadType == PayloadMessageType.FaultMessageType)
            {
                throw new RemoteProtocolException(_protocolSerializer.Deserialize<FaultMessage>(envelopeMessage.PayloadData));
            }
        }
    }
}
