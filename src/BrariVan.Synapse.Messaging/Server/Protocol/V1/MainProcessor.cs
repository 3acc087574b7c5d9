/*
 * Takes over a connection's incoming data once the connection is in its main phase, turns each
 * protocol envelope into a server model object, and publishes it to subscribers as a request tied
 * to the connection it came from. Start must run first so that the connection routes its bytes to
 * HandleDataAsync. Each message is decoded on the thread pool, dispatched on its payload type to a
 * per-type decoder, and pushed through a subject to every current observer. Heartbeats and unknown
 * types publish nothing, and an unknown type gets a fault reply. Outgoing models take the reverse
 * path through Handle, which encodes them and writes them to the connection.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Utility;
using DB.ProtoBuf.Common;
using Guid = System.Guid;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    /// <summary>
    /// Acts as the connection's data handler for inbound bytes and as the outbound sender, and is
    /// also the observable stream of decoded requests that the rest of the server subscribes to.
    /// </summary>
    internal sealed class MainProcessor : IMainProcessor
    {
        private static readonly ILog Logger = LogManager.GetLogger<MainProcessor>();
        private readonly IMetadataModel _metadataModel;
        /// <summary>
        /// Fans each decoded request out to all observers subscribed at the moment it is published;
        /// observers that subscribe later do not get earlier requests.
        /// </summary>
        private readonly Subject<Model.Request.Request> _requestSubject;
        /// <summary>
        /// Set once by Dispose and checked by GuardDisposed at the start of every public handler.
        /// </summary>
        private bool _disposed;

        public MainProcessor(IMetadataModel metadataModel)
        {
            _metadataModel = metadataModel;
            _requestSubject = new Subject<Model.Request.Request>();
        }

        #region IDisposable Members
        /// <summary>
        /// Only marks the instance as disposed, so later calls to Handle, Start, HandleDataAsync or
        /// Drop throw; calling it again returns early.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
        }
        #endregion

        #region IObservable<Request> Members
        /// <summary>
        /// Passes the observer to the subject, and the returned handle ends that subscription when
        /// disposed.
        /// </summary>
        public IDisposable Subscribe(IObserver<Model.Request.Request> observer)
        {
            return _requestSubject.Subscribe(observer);
        }
        #endregion

        #region IProtocolProcessor Member

        /// <summary>
        /// Encodes an outgoing model with the converter, which has access to the metadata model,
        /// and writes the resulting bytes to the given connection.
        /// </summary>
        public void Handle(IMessagingConnection connection, ITransit model)
        {
            GuardDisposed();

            Logger.DebugFormat("Sending {0} to {1}", model.GetType(), connection);
            // A new converter is built for each send, so converters hold no state between
            // messages.
            var converter = new ModelRequestConverter(_metadataModel);
            var bytes = converter.Convert(model);
            connection.SendMessage(bytes);
        }

        #endregion

        #region IProcessor Member
        /// <summary>
        /// Swaps the connection's data handler for this instance, so every later inbound message
        /// for that connection arrives at HandleDataAsync.
        /// </summary>
        public void Start(IMessagingConnection connection)
        {
            GuardDisposed();

            connection.SwitchDataHandler(this);
            Logger.DebugFormat("Data handler switched for {0} to main processor", connection);
        }
        #endregion

        #region IMessageHandler Member
        /// <summary>
        /// Inbound entry point: the disposed check runs on the caller's thread before any work is
        /// queued, and the returned task finishes when the scheduled decode-and-publish work ends.
        /// </summary>
        public async Task HandleDataAsync(IMessagingConnection connection, byte[] message)
        {
            GuardDisposed();

            // Deserialization, dispatch and publishing all run inside the queued delegate, so
            // observers receive OnNext on the thread that runs this work, not on the caller's
            // thread.
            await TaskHelper.ScheduleOnThreadPool(() =>
                                                      {
                                                          var envelope = EnvelopeMessage.Deserialize(message);
                                                          Logger.TraceFormat("Handling {0} bytes of {1} for connection {2}",
                                                                             envelope.PayloadData.Length,
                                                                             envelope.PayloadType,
                                                                             connection);

                                                          // The envelope's request id is converted to a Guid
                                                          // once and then passed to every decoder and fault
                                                          // reply, which keeps a reply or response linked to
                                                          // the request it answers.
                                                          var requestId = envelope.RequestId.Convert();
                                                          var model = HandleEnvelopeMessage(connection, envelope, requestId);
                                                          // A null model means a heartbeat or an unknown
                                                          // payload type, and neither is published as a
                                                          // request.
                                                          if (model == null)
                                                          {
                                                              return;
                                                          }

                                                          // Pairs the decoded model with its source connection
                                                          // so that subscribers know where to send any reply.
                                                          var request = new Model.Request.Request(connection, model);
                                                          SendRequest(request);
                                                      });
        }

        /// <summary>
        /// Only performs the disposed check and keeps no per-connection state to release.
        /// </summary>
        public void Drop(IMessagingConnection connection)
        {
            GuardDisposed();
        }
        #endregion

        /// <summary>
        /// Logs a warning and sends the peer a fault that carries the same request id, so the
        /// sender can match the rejection to its message.
        /// </summary>
        private static void HandleUnknownMessage(IMessagingConnection connection, EnvelopeMessage envelope, Guid requestId)
        {
            var reason = string.Format("Unknown payload type: {0}", envelope.PayloadType);
            Logger.Warn(reason);

            var fault = new ProtocolV1.FaultMessage(reason);
            connection.SendMessage(fault.Convert(requestId));
        }

        /// <summary>
        /// A fault received from the peer is logged and then converted and returned like any other
        /// model, so it is still published to subscribers.
        /// </summary>
        private static ITransit HandleFaultMessage(EnvelopeMessage envelope, Guid requestId)
        {
            var fault = envelope.DeserializePayload<ProtocolV1.FaultMessage>();
            Logger.WarnFormat("Received FaultMessage Reason={0}", fault.Reason);

            return fault.ToModel(requestId);
        }

        private static ITransit HandleDiscoverByParametersRequestMessage(EnvelopeMessage envelope, Guid requestId)
        {
            var request = envelope.DeserializePayload<DiscoverByParametersRequestMessage>();
            return request.ToModel(requestId);
        }

        private static ITransit HandleDiscoverByActionRequestMessage(EnvelopeMessage envelope, Guid requestId)
        {
            var request = envelope.DeserializePayload<DiscoverByActionRequestMessage>();
            return request.ToModel(requestId);
        }

        private static ITransit HandleDiscoverByApplicationRequestMessage(EnvelopeMessage envelope, Guid requestId)
        {
            var request = envelope.DeserializePayload<DiscoverByApplicationRequestMessage>();
            return request.ToModel(requestId);
        }

        private static ITransit HandleStreamingSubscriptionReadyMessage(EnvelopeMessage envelope, Guid requestId)
        {
            var response = envelope.DeserializePayload<StreamingSubscriptionReadyMessage>();
            return response.ToModel(requestId);
        }

        private static ITransit HandleStreamingSubscriptionMessage(EnvelopeMessage envelope, Guid requestId)
        {
            var response = envelope.DeserializePayload<StreamingSubscriptionMessage>();
            return response.ToModel(requestId);
        }

        private static ITransit HandleStreamingCompleteMessage(EnvelopeMessage envelope, Guid requestId)
        {
            var response = envelope.DeserializePayload<StreamingCompleteMessage>();
            return response.ToModel(requestId);
        }

        private static ITransit HandleStreamingDataMessage(EnvelopeMessage envelope, Guid requestId)
        {
            var response = envelope.DeserializePayload<StreamingDataMessage>();
            return response.ToModel(requestId);
        }

        private static ITransit HandleStreamingDataProcessed(EnvelopeMessage envelope, Guid requestId)
        {
            var response = envelope.DeserializePayload<StreamingDataProcessedMessage>();
            return response.ToModel(requestId);
        }

        private static ITransit HandleStreamingDisposeMessage(EnvelopeMessage envelope, Guid requestId)
        {
            var request = envelope.DeserializePayload<StreamingDisposeMessage>();
            return request.ToModel(requestId);
        }

        private static ITransit HandleStreamingRequestMessage(EnvelopeMessage envelope, Guid requestId)
        {
            var request = envelope.DeserializePayload<StreamingRequestMessage>();
            return request.ToModel(requestId);
        }

        private static ITransit HandleActionInvocationResponseMessage(EnvelopeMessage envelope, Guid requestId)
        {
            var response = envelope.DeserializePayload<ActionInvocationResponseMessage>();
            return response.ToModel(requestId);
        }

        private static ITransit HandleActionInvocationRequestMessageType(EnvelopeMessage envelope, Guid id)
        {
            var request = envelope.DeserializePayload<ActionInvocationRequestMessage>();
            return request.ToModel(id);
        }

        /// <summary>
        /// Maps each known payload type to the decoder for its message class and returns the
        /// decoded model. For example, a StreamingDataMessageType envelope is decoded as a
        /// StreamingDataMessage and returned as a streaming data response with the same id.
        /// </summary>
        private ITransit HandleEnvelopeMessage(IMessagingConnection connection, EnvelopeMessage envelope, Guid requestId)
        {
            switch (envelope.PayloadType)
            {
                case PayloadMessageType.ActionInvocationRequestMessageType:
                    return HandleActionInvocationRequestMessageType(envelope, requestId);
                case PayloadMessageType.ActionInvocationResponseMessageType:
                    return HandleActionInvocationResponseMessage(envelope, requestId);
                case PayloadMessageType.StreamingRequestMessageType:
                    return HandleStreamingRequestMessage(envelope, requestId);
                case PayloadMessageType.StreamingDisposeMessageType:
                    return HandleStreamingDisposeMessage(envelope, requestId);
                case PayloadMessageType.StreamingDataMessageType:
                    return HandleStreamingDataMessage(envelope, requestId);
                case PayloadMessageType.StreamingDataProcessedMessageType:
                    return HandleStreamingDataProcessed(envelope, requestId);
                case PayloadMessageType.StreamingCompleteMessageType:
                    return HandleStreamingCompleteMessage(envelope, requestId);
                case PayloadMessageType.StreamingSubscriptionMessageType:
                    return HandleStreamingSubscriptionMessage(envelope, requestId);
                case PayloadMessageType.StreamingSubscriptionReadyMessageType:
                    return HandleStreamingSubscriptionReadyMessage(envelope, requestId);
                case PayloadMessageType.DiscoverByApplicationRequestMessageType:
                    return HandleDiscoverByApplicationRequestMessage(envelope, requestId);
                case PayloadMessageType.DiscoverByActionRequestMessageType:
                    return HandleDiscoverByActionRequestMessage(envelope, requestId);
                case PayloadMessageType.DiscoverByParametersRequestMessageType:
                    return HandleDiscoverByParametersRequestMessage(envelope, requestId);
                case PayloadMessageType.FaultMessageType:
                    return HandleFaultMessage(envelope, requestId);
                // Heartbeats return null with no reply, so they are dropped after deserialization.
                case PayloadMessageType.HeartbeatMessageType:
                    return null;
                // Any payload type not listed above gets a fault reply and then returns null, so
                // nothing is published for it.
                default:
                    HandleUnknownMessage(connection, envelope, requestId);
                    return null;
            }
        }

        /// <summary>
        /// Publishes synchronously through the subject, so this call returns only after every
        /// observer's OnNext has returned.
        /// </summary>
        private void SendRequest(Model.Request.Request request)
        {
            _requestSubject.OnNext(request);
        }

        /// <summary>
        /// Raises ObjectDisposedException with the concrete type name once Dispose has run.
        /// </summary>
        private void GuardDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }
    }
}
