/*
 * Runs the server side of the connection handshake. Start takes over a connection's data handling,
 * arms a timeout and sends a greeting carrying this assembly's version. The client's first reply
 * arrives through HandleDataAsync and is processed on the supplied scheduler. A reply that is a
 * protocol-version envelope with a known serialization kind is published as a HandshakeRequest to
 * subscribers, who answer through Handle with a HandshakeResponse that either accepts the
 * connection or rejects and drops it. Malformed replies, unknown serialization kinds and timeouts
 * all end with the connection disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Exceptions;
using BrariVan.Synapse.Messaging.Handshake;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Protocol.Invariant.Handshake.Extensions;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Messaging.Server.Utility;
using BrariVan.Synapse.Serialization;
using BrariVan.Synapse.Threading;

namespace BrariVan.Synapse.Messaging.Server.Protocol.Invariant.Handshake
{
    /// <exception cref="ServerModelException">Application state is malformed</exception>
    internal sealed class HandshakeProcessor : DisposableObject, IHandshakeProcessor
    {
        private static readonly ILog Logger = LogManager.GetLogger<HandshakeProcessor>();
        private readonly IMessagingServerSettings _settings;
        private readonly ITimeoutManager _timeoutManager;

        private readonly Subject<HandshakeRequest> _subject;

        /// <summary>
        /// Holds one pending timeout watch per connection still in handshake. A watch is removed on
        /// first data, on timeout or on connection drop, and any that remain are disposed with the
        /// processor.
        /// </summary>
        private readonly ConcurrentDictionary<IMessagingConnection, IDisposable> _timeouts;
        /// <summary>
        /// Runs HandleData on the scheduler passed to the constructor rather than on the caller's
        /// thread.
        /// </summary>
        private readonly TaskFactory _factory;

        public HandshakeProcessor(IConnectionManager connectionManager,
                                  IMessagingServerSettings settings,
                                  ITimeoutManager timeoutManager,
                                  TaskScheduler scheduler)
        {
            _settings = settings;
            _timeoutManager = timeoutManager;
            _factory = new TaskFactory(scheduler);

            _subject = new Subject<HandshakeRequest>();
            _timeouts = new ConcurrentDictionary<IMessagingConnection, IDisposable>();

            // A dropped connection has its timeout cancelled so that the timeout doesn't fire
            // later for it.
            Anchors.Add(connectionManager.SubscribeConnectionDrop(Observer.Create<IMessagingConnection>(HandleConnectionDrop)));
            Anchors.Add(_subject);

            // Disposes every timeout still pending when the processor is disposed.
            Anchors.Add(
                Disposable.Create(() =>
                                  {
                                      new CompositeDisposable(_timeouts.Values).Dispose();
                                  }));
        }

        public void Start(IMessagingConnection connection)
        {
            using (AccureDisposableLock())
            {
                Logger.InfoFormat("Handshaking {0}", connection);

                // The data handler is switched to this processor before message processing starts,
                // so the client's first reply is routed to HandleDataAsync.
                connection.Connect();
                connection.SwitchDataHandler(this);
                connection.StartMessageProcessing();

                var timeout = TimeSpan.FromMilliseconds(_settings.HandshakeTimeoutMs);
                // The timeout is stored before the greeting goes out, so a prompt reply finds it
                // and can cancel it. Starting the same connection twice makes AddTimeout throw.
                AddTimeout(connection, timeout);
                var greetingMessage = new ServerGreetingMessage(Assembly.GetExecutingAssembly().GetName().Version.ToString());

                Logger.InfoFormat("Sending greeting message to {0}", connection);
                connection.Send(HandshakePayloadType.ServerGreetingMessageType, greetingMessage);
            }
        }

        public async Task HandleDataAsync(IMessagingConnection connection, byte[] message)
        {
            // Acquires and at once releases the lock from AccureDisposableLock before scheduling
            // the work; HandleData itself runs without holding it.
            AccureDisposableLock().Dispose();
            await _factory.StartNew(() => HandleData(connection, message));
        }

        /// <summary>
        /// Called by whoever consumed the HandshakeRequest. Acceptance leaves the connection open,
        /// while rejection tells the client and disposes the connection.
        /// </summary>
        public void Handle(HandshakeResponse response)
        {
            var connection = response.Connection;
            if (response.Result)
            {
                connection.Send(HandshakePayloadType.VersionAcceptedMessageType, new VersionAcceptedMessage());
                Logger.DebugFormat("Requested protocol version: {0}", response.Request.Version);
            }
            else
            {
                connection.Send(HandshakePayloadType.VersionNotAcceptedMessageType, new VersionNotAcceptedMessage());
                connection.Dispose();
                Logger.InfoFormat("{0} is dropped due to unsupported protocol version: {1}", connection, response.Request.Version);
            }
        }

        public IDisposable Subscribe(IObserver<HandshakeRequest> observer)
        {
            return _subject.Subscribe(observer);
        }

        private static void HandleInvalidMessage(IMessagingConnection connection)
        {
            Logger.Debug("Client does not follow handshake protocol, rejecting");
            connection.Dispose();
        }

        /// <summary>
        /// On an unknown kind, the client is told its version is not accepted and the connection is
        /// dropped; the caller continues only when this returns true.
        /// </summary>
        private static bool ProcessSerializationInfo(IMessagingConnection connection, SerializationKind kind, out SerializationInfo info)
        {
            if (GetSerializationInfo(kind, out info))
            {
                return true;
            }

            connection.Send(HandshakePayloadType.VersionNotAcceptedMessageType, new VersionNotAcceptedMessage());
            connection.Dispose();
            Logger.InfoFormat("{0} is dropped due to unsupported serialization type: {1}", connection, kind);
            return false;
        }

        /// <summary>
        /// Maps Binary, Json, VerboseJson and CefJson to their SerializationInfo; any other kind
        /// leaves info null and returns false.
        /// </summary>
        private static bool GetSerializationInfo(SerializationKind kind, out SerializationInfo info)
        {
            return (info = (kind == SerializationKind.Binary
                                ? SerializationInfo.GenericBinary
                                : kind == SerializationKind.Json
                                    ? SerializationInfo.GenericJson
                                    : kind == SerializationKind.VerboseJson
                                        ? SerializationInfo.VerboseJson
                                        : kind == SerializationKind.CefJson
                                            ? SerializationInfo.CefJson
                                            : null)) != null;
        }

        /// <summary>
        /// Called by the timeout manager with the connection as state. Sending the fault and
        /// disposing go through SafeCall, so a transport error is logged instead of propagating.
        /// </summary>
        private void OnConnectionTimeout(IMessagingConnection connection)
        {
            using (AccureDisposableLock())
            {
                SafeCall.Invoke(() =>
                                {
                                    UnsubscribeTimeout(connection);
                                    connection.Send(HandshakePayloadType.ServerFaultedMessageType, new ServerFaultedMessage("Handshake has timed out."));
                                    connection.Dispose();
                                },
                                ex => Logger.Error("Failed to send ServerFaultedMessage because of transport error", ex));
            }
        }

        private void HandleConnectionDrop(IMessagingConnection connection)
        {
            UnsubscribeTimeout(connection);
        }

        private void HandleData(IMessagingConnection connection, byte[] message)
        {
            // Any data, valid or not, ends the timeout, because every branch below either
            // publishes a request or disposes the connection.
            UnsubscribeTimeout(connection);

            EnvelopeMessage envelope;
            try
            {
                envelope = EnvelopeMessage.Deserialize(message);
                // Only a ClientProtocolVersionMessage is accepted as the first message; any other
                // type, or bytes that fail to deserialize, cause the client to be rejected.
                if (envelope.PayloadType != HandshakePayloadType.ClientProtocolVersionMessageType)
                {
                    HandleInvalidMessage(connection);
                    return;
                }
            }
            catch
            {
                HandleInvalidMessage(connection);
                return;
            }

            var clientProtocol = ClientProtocolVersionMessage.Deserialize(envelope.PayloadData);

            SerializationInfo info;
            // Once the serialization kind is known, the request goes to subscribers. They make the
            // version decision, and the answer comes back through Handle.
            if (ProcessSerializationInfo(connection, clientProtocol.SerializationType, out info))
            {
                var handshakeRequest = new HandshakeRequest(clientProtocol.Version, connection, info);
                Logger.InfoFormat("Sending handshake request");
                _subject.OnNext(handshakeRequest);
            }
        }

        private void AddTimeout(IMessagingConnection connection, TimeSpan timeout)
        {
            IDisposable timeoutWatch = _timeoutManager.StartWatch(timeout, OnConnectionTimeout, connection);
            // A second registration for the same connection is an error and is thrown as a
            // ServerModelException.
            if (!_timeouts.TryAdd(connection, timeoutWatch))
            {
                var reason = new ServerModelException($"Cannot process the same connection {connection} twice");
                Logger.Error(reason);

                throw reason;
            }
        }

        private void UnsubscribeTimeout(IMessagingConnection connection)
        {
            IDisposable timeout;
            if (_timeouts.TryRemove(connection, out timeout))
            {
                timeout.Dispose();
            }
        }
    }
}
