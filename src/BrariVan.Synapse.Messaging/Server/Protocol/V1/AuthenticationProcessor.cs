/*
 * Runs the server side of the authentication handshake for newly accepted messaging connections.
 * RegisterConnection creates a per-connection Context keyed by connection id and starts an
 * authentication timeout; incoming bytes are then processed as envelopes on the supplied
 * scheduler. A credential envelope records the application on the context and publishes an
 * authentication Request. Handle consumes the resulting IAuthenticationResponse and marks the
 * context Authenticated. A later ready envelope removes the context, adds the connection to the
 * connectivity model and raises the done-processing and authenticated events, while timeouts,
 * unknown envelopes and drops remove the context and stop its timer.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Synapse.Exceptions;
using BrariVan.Synapse.Messaging.ProtocolV1;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model;
using BrariVan.Synapse.Messaging.Server.Model.Authentication;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Messaging.Server.Utility;
using BrariVan.Synapse.Model.References;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrariVan.Synapse.Threading;
using Common.Logging;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;
using Disposable = System.Reactive.Disposables.Disposable;
using Guid = System.Guid;
using FaultMessage = BrariVan.Synapse.Messaging.ProtocolV1.FaultMessage;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    internal sealed class AuthenticationProcessor : DisposableObject, IAuthenticationProcessor
    {
        private static readonly ILog Logger = LogManager.GetLogger<AuthenticationProcessor>();

        private readonly IMessagingServerSettings _settings;
        private readonly ITimeoutManager _timeoutManager;
        /// <summary>
        /// Raised once a connection has finished the handshake, just before it is added to the
        /// connectivity model.
        /// </summary>
        private readonly Subject<IMessagingConnection> _doneProcessingSubject;
        /// <summary>
        /// Raised after the Ready reply has been sent to an authenticated connection.
        /// </summary>
        private readonly Subject<IMessagingConnection> _authenticatedSubject;
        /// <summary>
        /// Carries authentication requests built from credential messages to subscribers.
        /// </summary>
        private readonly Subject<Model.Request.Request> _requestSubject;
        /// <summary>
        /// All envelope processing is started through this factory, so it runs on the scheduler
        /// passed to the constructor.
        /// </summary>
        private readonly TaskFactory _taskFactory;
        /// <summary>
        /// Pending handshakes keyed by connection id; an entry lives from RegisterConnection until
        /// the ready message, a timeout, a protocol violation or a drop removes it.
        /// </summary>
        private readonly ConcurrentDictionary<long, Context> _contexts;
        private readonly IConnectivityModel _connectivityModel;

        public AuthenticationProcessor(IMessagingServerSettings settings, ITimeoutManager timeoutManager, TaskScheduler scheduler, IConnectivityModel connectivityModel)
        {
            _settings = settings;
            _timeoutManager = timeoutManager;
            _connectivityModel = connectivityModel;
            _taskFactory = new TaskFactory(scheduler);
            _contexts = new ConcurrentDictionary<long, Context>();
            // On disposal all pending timeout subscriptions are disposed together and the map is
            // emptied, so pending timeouts are released along with the processor.
            Anchors.Add(Disposable.Create(() =>
                        {
                            new CompositeDisposable(_contexts.Values.Select(x => x.TimeoutSubscription)).Dispose();
                            _contexts.Clear();
                        }));
            _doneProcessingSubject = new Subject<IMessagingConnection>();
            Anchors.Add(_doneProcessingSubject);
            _authenticatedSubject = new Subject<IMessagingConnection>();
            Anchors.Add(_authenticatedSubject);
            _requestSubject = new Subject<Model.Request.Request>();
            Anchors.Add(_requestSubject);
        }

        /// <summary>
        /// Handles the specified connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="model">The model.</param>
        public void Handle(IMessagingConnection connection, ITransit model)
        {
            // Any model that is not an authentication response is answered as a failed
            // authentication, which also disposes the connection.
            var response = model as IAuthenticationResponse;
            var requestId = model.Id;
            if (response == null)
            {
                Logger.ErrorFormat("Authentication response is not of type {0} but {1}", typeof(IAuthenticationResponse), model.GetType());

                AuthenticationFailure(connection, requestId);
                return;
            }
            if (response.Success)
            {
                Context context;
                // A success reply is sent even when no context is found; only a context still
                // present is marked Authenticated, and HandleReadyMessage checks that flag later.
                if (_contexts.TryGetValue(connection.Id, out context))
                {
                    context.Authenticated = true;
                }
                AuthenticationSuccess(connection, requestId);
            }
            else
            {
                // A rejected response sends a fault and closes the connection;
                // AuthenticationFailure does not remove the context itself.
                AuthenticationFailure(connection, requestId);
            }
        }

        /// <summary>
        /// Registers the connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="ServerModelException"></exception>
        public void RegisterConnection(IMessagingConnection connection, IClientSettings settings)
        {
            using (AccureDisposableLock())
            {
                // Example: an AuthenticationTimeoutMs of 5000 gives a 5-second window. The watch
                // is set up to call OnTimeout with this connection, and completing the ready step
                // disposes the subscription.
                var timespan = TimeSpan.FromMilliseconds(_settings.AuthenticationTimeoutMs);
                var timeoutSubscription = _timeoutManager.StartWatch<IMessagingConnection>(timespan, OnTimeout, connection);
                var context = new Context(settings, timeoutSubscription);
                // The timer is started before the insert, so on a duplicate registration the new
                // subscription has to be disposed here before throwing; the first registration and
                // its timer stay untouched.
                if (!_contexts.TryAdd(connection.Id, context))
                {
                    timeoutSubscription.Dispose();
                    throw new ServerModelException($"Cannot register the same connection {connection}");
                }
            }
        }

        /// <summary>
        /// Handles the data asynchronously.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public Task HandleDataAsync(IMessagingConnection connection, byte[] message)
        {
            using (AccureDisposableLock())
            {
                // Each message becomes a separate task on the configured scheduler, with
                // HandleFault passed to SafeCall.Invoke as the error callback for ProcessEnvelope.
                return _taskFactory.StartNew(() => SafeCall.Invoke(() => ProcessEnvelope(connection, message), ex => HandleFault(connection, ex)));
            }
        }

        /// <summary>
        /// Subscribes the done processing.
        /// </summary>
        /// <param name="observer">The observer.</param>
        /// <returns></returns>
        public IDisposable SubscribeDoneProcessing(IObserver<IMessagingConnection> observer)
        {
            using (AccureDisposableLock())
            {
                return _doneProcessingSubject.Subscribe(observer);
            }
        }

        /// <summary>
        /// Subscribes for authenticated event specifying the observer.
        /// </summary>
        /// <param name="observer">The observer.</param>
        /// <returns></returns>
        public IDisposable SubscribeAuthenticated(IObserver<IMessagingConnection> observer)
        {
            using (AccureDisposableLock())
            {
                return _authenticatedSubject.Subscribe(observer);
            }
        }

        /// <summary>
        /// Subscribes for requests specifying the observer.
        /// </summary>
        /// <param name="observer">The observer.</param>
        /// <returns></returns>
        public IDisposable Subscribe(IObserver<Model.Request.Request> observer)
        {
            using (AccureDisposableLock())
            {
                return _requestSubject.Subscribe(observer);
            }
        }

        /// <summary>
        /// Called when connection drops.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public void Drop(IMessagingConnection connection)
        {
            Logger.WarnFormat("OnDrop");
            // The connection itself is not disposed here; only its pending context and timeout
            // subscription are released.
            RemoveContext(connection);
        }

        private static void AuthenticationSuccess(IMessagingConnection connection, Guid requestId)
        {
            // The reply reuses the request id of the authentication response.
            var bytes = new AuthenticationSucceededMessage().Convert(requestId);
            connection.SendMessage(bytes);
        }

        private static void AuthenticationFailure(IMessagingConnection connection, Guid requestId)
        {
            // A failed authentication always ends the connection after the fault is sent, and the
            // fault text is the same whatever the cause.
            var bytes = new FaultMessage("Authentication failed: unknown application.").Convert(requestId);
            connection.SendMessage(bytes);
            connection.Dispose();
        }

        private void HandleFault(IMessagingConnection connection, System.Exception ex)
        {
            using (AccureDisposableLock())
            {
                try
                {
                    // Faults for exceptions carry the full exception text and a fresh request id
                    // rather than the id of the message that failed; the connection is left open.
                    var bytes = new FaultMessage(ex.ToString()).Convert(Guid.NewGuid());
                    connection.SendMessage(bytes);
                }
                catch (System.Exception sendEx)
                {
                    // A failure to send is logged and swallowed, so a broken transport cannot
                    // throw out of this error path.
                    Logger.ErrorFormat("Failed to send fault messsage to {0}", sendEx, connection);
                }
            }
        }

        private void HandleUnknownMessage(IMessagingConnection connection, Guid requestId)
        {
            Logger.WarnFormat("Unknown message received from connection {0}", connection);
            try
            {
                // The fault is sent before the context is removed and the connection disposed; an
                // exception at any step is only logged, and the steps after it are skipped.
                var bytes = new FaultMessage("Authentication protocol flow violation.").Convert(requestId);
                connection.SendMessage(bytes);
                RemoveContext(connection);
                connection.Dispose();
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private Context GetContext(IMessagingConnection connection)
        {
            Context context;
            // An unregistered connection yields ServerModelException, which
            // HandleCredentialMessage catches and turns into a fault reply.
            if (!_contexts.TryGetValue(connection.Id, out context))
            {
                throw new ServerModelException($"Cannot find context for connection {connection}");
            }
            return context;
        }

        private void RemoveContext(IMessagingConnection connection)
        {
            Context context;
            // Removing the entry also disposes its timeout subscription; a missing entry, for
            // example one the ready step already removed, is only logged.
            if (_contexts.TryRemove(connection.Id, out context))
            {
                context.TimeoutSubscription.Dispose();
            }
            else
            {
                Logger.WarnFormat("Failed to remove messaging connection {0}. Not found.", connection);
            }
        }

        private void OnTimeout(IMessagingConnection connection)
        {
            Logger.WarnFormat("Timeout occured for connection {0}", connection);
            using (AccureDisposableLock())
            {
                // The context is removed before the connection is disposed, so a ready message
                // processed after this point finds no context and ends in a fault reply.
                SafeCall.Invoke(
                    () =>
                    {
                        RemoveContext(connection);
                        connection.Dispose();
                    },
                    ex => Logger.Error("Failed to send FaultMessage because of transport error", ex));
            }
        }

        private void ProcessEnvelope(IMessagingConnection connection, byte[] message)
        {
            // Deserialization errors are not caught here; they escape to the SafeCall.Invoke
            // wrapper set up in HandleDataAsync.
            var envelope = EnvelopeMessage.Deserialize(message);
            var requestId = Converter.Convert(envelope.RequestId);

            HandleEnvelopeMessage(envelope, connection, requestId);
        }

        private void HandleEnvelopeMessage(EnvelopeMessage envelope, IMessagingConnection connection, Guid requestId)
        {
            Logger.InfoFormat("Envelope of type {0} received", envelope.PayloadType);

            // Only credential and ready envelopes are valid during the handshake; anything else is
            // treated as a protocol violation and closes the connection.
            switch (envelope.PayloadType)
            {
                case PayloadMessageType.CredentialMessageType:
                    HandleCredentialMessage(envelope, connection, requestId);
                    break;
                case PayloadMessageType.ReadyMessageType:
                    HandleReadyMessage(connection, requestId);
                    break;
                default:
                    HandleUnknownMessage(connection, requestId);
                    break;
            }
        }

        private void HandleCredentialMessage(EnvelopeMessage envelope, IMessagingConnection connection, Guid requestId)
        {
            try
            {
                // Any failure from parsing the payload, converting the application or finding the
                // context is reported through HandleFault, and the connection stays open.
                var credentialMessage = envelope.DeserializePayload<CredentialMessage>();
                var reference = credentialMessage.Application.Convert();

                var context = GetContext(connection);
                // The reference and instance id are kept on the context because HandleReadyMessage
                // needs them to add the connection to the connectivity model.
                context.ApplicationReference = reference;
                context.ApplicationInstanceId = credentialMessage.ApplicationInstanceId;

                var authenticationRequest = new AuthenticationRequest(requestId, reference, context.Settings, credentialMessage.ApplicationInstanceId);
                var request = new Model.Request.Request(connection, authenticationRequest);
                _requestSubject.OnNext(request);
            }
            catch (System.Exception ex)
            {
                HandleFault(connection, ex);
            }
        }

        private void HandleReadyMessage(IMessagingConnection connection, Guid requestId)
        {
            Logger.InfoFormat("Ready message received");
            try
            {
                Context context;
                // Two checks: a context that exists but is not authenticated is rejected, and a
                // missing context passes this test but fails the TryRemove below, so both cases
                // throw and end in a fault reply.
                if (_contexts.TryGetValue(connection.Id, out context) && !context.Authenticated)
                {
                    throw new MessagingServerException($"Failed to handle ready event for messaging connection {connection} as it is not authenticated");
                }
                // Removing the context ends the handshake state for this connection and releases
                // its timeout subscription before anything is published.
                if (_contexts.TryRemove(connection.Id, out context))
                {
                    context.TimeoutSubscription.Dispose();
                }
                else
                {
                    throw new MessagingServerException($"Failed to handle ready event for messaging connection {connection} as there is no associated context");
                }

                // Observers see this order: done-processing fires before the connection enters the
                // connectivity model, and authenticated fires only after the Ready reply has been
                // sent.
                _doneProcessingSubject.OnNext(connection);
                _connectivityModel.Add(connection, context.ApplicationReference, context.ApplicationInstanceId, context.Settings);
                var bytes = new ReadyMessage().Convert(requestId);
                connection.SendMessage(bytes);
                _authenticatedSubject.OnNext(connection);
            }
            catch (System.Exception ex)
            {
                HandleFault(connection, ex);
            }
        }

        /// <summary>
        /// Per-connection handshake state. Settings and TimeoutSubscription are fixed at
        /// registration, while the application details and the Authenticated flag are filled in as
        /// credential and response messages arrive.
        /// </summary>
        private class Context
        {
            public Context(IClientSettings settings, IDisposable timeoutSubscription)
            {
                Settings = settings;
                TimeoutSubscription = timeoutSubscription;
            }

            public IClientSettings Settings { get; }
            public IDisposable TimeoutSubscription { get; }
            public IApplicationReference ApplicationReference { get; set; }
            public string ApplicationInstanceId { get; set; }
            public bool Authenticated { get; set; }
        }
    }
}
