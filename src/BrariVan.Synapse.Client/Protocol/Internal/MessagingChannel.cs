/*
 * Carries typed protocol messages over an envelope channel. A write serializes a message, tags it
 * with the payload type found for its static type and with this channel's id, and passes the
 * envelope on. A read takes one envelope, turns a fault into an exception, checks the payload type
 * against what the caller expects, and then deserializes. Two static tables translate between CLR
 * types and payload types in each direction. Every read and write first awaits the disposer's lock
 * and runs under a token combined with the disposer's own token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;
using DB.ProtoBuf.Common;
using Guid = System.Guid;
using JetBrains.Annotations;
using Nito.AsyncEx;
using Nito.AsyncEx.Synchronous;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    /// <summary>
    /// Typed message layer over an envelope channel. Each message is serialized into an envelope
    /// tagged with its payload type and this channel's id.
    /// </summary>
    internal sealed class MessagingChannel : IMessagingChannel
    {
        #region Static Fields

        /// <summary>
        /// One logger is shared by all instances, so each log line carries the channel id to tell
        /// channels apart.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<MessagingChannel>();

        /// <summary>
        /// Both directions rely on this table being one-to-one. A duplicate payload type would make
        /// ToDictionary below throw during static initialization.
        /// </summary>
        private static readonly Dictionary<Type, PayloadMessageType> TypeToPayloadTypeMappings = new Dictionary<Type, PayloadMessageType>
                                                                                                 {
                                                                                                     { typeof(ActionInvocationRequestMessage), PayloadMessageType.ActionInvocationRequestMessageType },
                                                                                                     { typeof(ActionInvocationResponseMessage), PayloadMessageType.ActionInvocationResponseMessageType },
                                                                                                     { typeof(StreamingRequestMessage), PayloadMessageType.StreamingRequestMessageType },
                                                                                                     { typeof(StreamingSubscriptionMessage), PayloadMessageType.StreamingSubscriptionMessageType },
                                                                                                     { typeof(StreamingDataProcessedMessage), PayloadMessageType.StreamingDataProcessedMessageType },
                                                                                                     { typeof(StreamingSubscriptionReadyMessage), PayloadMessageType.StreamingSubscriptionReadyMessageType },
                                                                                                     { typeof(StreamingCompleteMessage), PayloadMessageType.StreamingCompleteMessageType },
                                                                                                     { typeof(StreamingDataMessage), PayloadMessageType.StreamingDataMessageType },
                                                                                                     { typeof(StreamingDisposeMessage), PayloadMessageType.StreamingDisposeMessageType },
                                                                                                     { typeof(DiscoverByActionRequestMessage), PayloadMessageType.DiscoverByActionRequestMessageType },
                                                                                                     { typeof(DiscoverByApplicationRequestMessage), PayloadMessageType.DiscoverByApplicationRequestMessageType },
                                                                                                     { typeof(DiscoverByParametersRequestMessage), PayloadMessageType.DiscoverByParametersRequestMessageType },
                                                                                                     { typeof(DiscoveryResponseMessage), PayloadMessageType.DiscoveryResponseMessageType },
                                                                                                     { typeof(FaultMessage), PayloadMessageType.FaultMessageType },
                                                                                                     { typeof(HeartbeatMessage), PayloadMessageType.HeartbeatMessageType },
                                                                                                     { typeof(ReadyMessage), PayloadMessageType.ReadyMessageType },
                                                                                                     { typeof(CredentialMessage), PayloadMessageType.CredentialMessageType },
                                                                                                     { typeof(AuthenticationSucceededMessage), PayloadMessageType.AuthenticationSucceededMessageType }
                                                                                                 };

        /// <summary>
        /// This is the reverse lookup used by the untyped ReadMessage, built from the forward table
        /// so the two cannot drift apart. Static initializers run in textual order, so it must stay
        /// below TypeToPayloadTypeMappings or that table would still be null here.
        /// </summary>
        private static readonly Dictionary<PayloadMessageType, Type> PayloadTypeToTypeMappings = TypeToPayloadTypeMappings.ToDictionary(x => x.Value, x => x.Key);

        #endregion


        #region Fields

        /// <summary>
        /// Stamped as RequestId on every written envelope and used in log lines; reads do not
        /// compare it with incoming envelopes.
        /// </summary>
        private readonly Guid _id;
        private readonly IProtocolSerializer _protocolSerializer;
        private readonly IProtocolChannel _protocolChannel;
        /// <summary>
        /// Supplies the lock and the cancellation token used by each read and write, and both
        /// dispose methods delegate to it.
        /// </summary>
        private readonly Disposer _disposer;

        #endregion


        #region Constructors

        /// <summary>
        /// No argument is checked here, so a null channel or serializer shows up only on the first
        /// read or write.
        /// </summary>
        public MessagingChannel(Guid id, IProtocolChannel protocolChannel, IProtocolSerializer protocolSerializer)
        {
            _id = id;
            _protocolSerializer = protocolSerializer;
            _protocolChannel = protocolChannel;
            _disposer = new Disposer(this);
        }

        #endregion


        #region Implementation of IMessagingChannel

        public Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Accepts any of the given types and returns the deserialized object. With no expected
        /// types, every message except a fault throws.
        /// </summary>
        public async Task<object> ReadMessage(CancellationToken cancellationToken, params Type[] expectedTypes)
        {
            // Reads and writes are serialized through the disposer lock. Cancellation from either
            // the caller or disposal aborts the wait on the underlying channel.
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            using (var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
            {
                // The envelope is consumed before any check, so a fault or an unexpected message
                // is removed from the channel even when this method then throws.
                var envelopeMessage = await _protocolChannel.ReadMessage(combinedCancellation.Token);
                // This overload logs at Debug level, while the typed overload and writes log at
                // Trace.
                Log.DebugFormat("Topic {0} reading message of type {1}", _id, envelopeMessage.PayloadType);

                // A fault is checked before the type check, so a remote fault always surfaces as a
                // remote exception, even when it was not expected.
                ThrowIfFaultMessage(envelopeMessage);

                // Payload types missing from the table are reported the same way as unexpected
                // ones.
                if (!PayloadTypeToTypeMappings.TryGetValue(envelopeMessage.PayloadType, out var type) || !expectedTypes.Contains(type))
                {
                    // For example, with expectedTypes holding only DiscoveryResponseMessage, a
                    // Heartbeat envelope maps to HeartbeatMessage, which is not in the list, so
                    // this throws.
                    throw new ProtocolException($"Unexpected message type received: {envelopeMessage.PayloadType}");
                }

                // Deserializes to the mapped runtime type, so the caller has to cast the returned
                // object.
                return _protocolSerializer.Deserialize(envelopeMessage.PayloadData, type);
            }
        }

        /// <summary>
        /// Accepts exactly one message type and compares payload types rather than CLR types.
        /// </summary>
        public async Task<T> ReadMessage<T>(CancellationToken cancellationToken)
        {
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            using (var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
            {
                var envelopeMessage = await _protocolChannel.ReadMessage(combinedCancellation.Token);
                Log.TraceFormat("Topic {0} reading message of type {1}", _id, envelopeMessage.PayloadType);

                ThrowIfFaultMessage(envelopeMessage);

                // This throws ArgumentOutOfRangeException for an unmapped T, but only after an
                // envelope has already been consumed from the channel.
                var expectedPayloadType = GetPayloadType(typeof(T));
                // For example, ReadMessage<ReadyMessage> expects ReadyMessageType, so a Heartbeat
                // envelope fails here after it has already been read.
                if (envelopeMessage.PayloadType != expectedPayloadType)
                {
                    throw new ProtocolException($"Unexpected message type received: {envelopeMessage.PayloadType}");
                }

                // Deserialization uses T directly, because the payload type check has already
                // matched T.
                return _protocolSerializer.Deserialize<T>(envelopeMessage.PayloadData);
            }
        }

        /// <summary>
        /// Serializes the message into a new envelope and hands it to the underlying channel, all
        /// while holding the disposer lock.
        /// </summary>
        public async Task WriteMessage<T>(T message, CancellationToken cancellationToken)
        {
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            using (var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
            {
                // The type is resolved from the static type T, not the runtime type of the
                // message.
                var payloadType = GetPayloadType(typeof(T));
                // The payload type is resolved before anything is serialized, so an unsupported T
                // fails without touching the channel.
                Log.TraceFormat("Topic {0} writing message of type {1}", _id, payloadType);

                // Each envelope written by this instance carries the same RequestId, derived from
                // the channel id through Convert.
                var envelopeMessage = new EnvelopeMessage
                                      {
                                          RequestId = _id.Convert(),
                                          PayloadType = payloadType,
                                          PayloadData = _protocolSerializer.Serialize(message)
                                      };
                // If the combined token fires during the write, the exception propagates, and the
                // using blocks still release the lock and the combined token source.
                await _protocolChannel.WriteMessage(envelopeMessage, combinedCancellation.Token);
            }
        }

        #endregion


        #region Implementation of IDisposable

        /// <summary>
        /// Forwards to the disposer, whose token is part of every combined token, so a read or
        /// write that is waiting can be aborted by disposal.
        /// </summary>
        public void Dispose()
        {
            _disposer.Dispose();
        }

        #endregion


        #region Implementation of IAsyncDisposable

        /// <summary>
        /// Asynchronous counterpart of Dispose, delegating to the same disposer.
        /// </summary>
        public async Task DisposeAsync()
        {
            await _disposer.DisposeAsync();
        }

        #endregion


        #region Methods

        /// <summary>
        /// Lookup is by exact Type, so a subclass of a mapped message type is rejected just like an
        /// unrelated type.
        /// </summary>
        private static PayloadMessageType GetPayloadType(Type messageType)
        {
            if (!TypeToPayloadTypeMappings.TryGetValue(messageType, out var payloadType))
            {
                throw new ArgumentOutOfRangeException(nameof(messageType), $"Message of type {messageType} not supported");
            }

            return payloadType;
        }

        /// <summary>
        /// Called by both reads before their type checks, so a fault envelope never reaches the
        /// expected-type comparison.
        /// </summary>
        private void ThrowIfFaultMessage(EnvelopeMessage envelopeMessage)
        {
            if (envelopeMessage.PayloadType == PayloadMessageType.FaultMessageType)
            {
                // The fault payload is always deserialized as FaultMessage and wrapped, so the
                // remote details reach the caller inside the exception.
                throw new RemoteProtocolException(_protocolSerializer.Deserialize<FaultMessage>(envelopeMessage.PayloadData));
            }
        }

        #endregion
    }
}
