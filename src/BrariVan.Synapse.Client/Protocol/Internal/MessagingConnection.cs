/*
 * Runs one client's messaging session over a protocol channel. After Initialize creates the
 * channel and a messaging context, each outgoing call is turned into a handler by the handler
 * factory and run through the context. Outgoing calls are remote invocations, streaming
 * invocations and discovery queries. Meanwhile a background loop reads incoming envelopes:
 * requests start a local invocation, while replies, stream traffic and faults are routed by
 * request id to the matching open request. Initialize must finish before any other call, because
 * _messagingContext and _protocolChannel are null until then. Disposal goes through _disposer,
 * whose CancellationToken the loop and requests observe, and DisposeInternalAsync then waits for
 * the loop task to end.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using DB.ProtoBuf.Common;
using Guid = System.Guid;
using Common.Logging;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    using ProtocolV1 = Messaging.ProtocolV1;

    internal sealed class MessagingConnection : IMessagingConnection
    {
        private static readonly ILog Log = LogManager.GetLogger<MessagingConnection>();

        /// <summary>
        /// Passed to the protocol channel factory in Initialize and included in loop log lines.
        /// </summary>
        private readonly ClientIdentity _clientIdentity;
        /// <summary>
        /// Handed to every local invocation handler, so requests arriving from the other side are
        /// executed against this host.
        /// </summary>
        private readonly IActionHost _actionHost;
        private readonly IMessagingHandlerFactory _messagingHandlerFactory;
        /// <summary>
        /// After Initialize it owns the Disconnected subscription, the protocol channel and the
        /// messaging context. It also supplies the lock and cancellation token that the public
        /// operations and the receiving loop use.
        /// </summary>
        private readonly Disposer _disposer;

        /// <summary>
        /// _messagingContext and _protocolChannel stay null until Initialize, and _loopTask stays
        /// null until the loop starts, which DisposeInternalAsync checks.
        /// </summary>
        private IMessagingContext _messagingContext;
        private IProtocolChannel _protocolChannel;
        private Task _loopTask;

        public MessagingConnection(
            ClientIdentity clientIdentity,
            IActionHost actionHost,
            IMessagingHandlerFactory messagingHandlerFactory)
        {
            _clientIdentity = clientIdentity;
            _actionHost = actionHost;
            _messagingHandlerFactory = messagingHandlerFactory;

            // DisposeInternalAsync is given to the disposer as its extra dispose step, where it
            // waits for the receiving loop.
            _disposer = new Disposer(this, DisposeInternalAsync);
        }

        /// <summary>
        /// Throws until Initialize has created the channel; each channel disconnect value is
        /// replaced by this connection, so subscribers learn which connection dropped.
        /// </summary>
        public IObservable<IMessagingConnection> Disconnected
        {
            get
            {
                if (_protocolChannel == null)
                {
                    throw new InvalidOperationException("Connection not initialized yet");
                }

                return _protocolChannel.Disconnected.Select(_ => this);
            }
        }

        /// <summary>
        /// Turns the action metadata and input bytes into a one-shot handler and runs it through
        /// the context. The context opens a topic under a fresh random request id and returns the
        /// raw response bytes.
        /// </summary>
        public async Task<byte[]> Invoke(
            RemoteActionMetadata remoteAction,
            byte[] inputMessage,
            CancellationToken cancellationToken
        )
        {
            // The combined token ends the wait for the response when either the caller's token or
            // the disposer's token is cancelled.
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            using (var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
            {
                var handlerMetadata = _messagingHandlerFactory.CreateRemoteActionInvocationHandler(
                    remoteActionMetadata: remoteAction,
                    inputMessage: inputMessage
                );
                return await _messagingContext.PerformRequest(handlerMetadata, combinedCancellation.Token)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same path as Invoke but with a streaming handler; the later stream messages for this
        /// request arrive through RouteToActiveTopic.
        /// </summary>
        public async Task<IObservable<byte[]>> InvokeStreaming(
            RemoteActionMetadata remoteAction,
            byte[] inputMessage,
            CancellationToken cancellationToken
        )
        {
            // Like Invoke, this takes the lock asynchronously, so the calling thread is not
            // blocked until the lock is granted.
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            using (var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
            {
                var handlerMetadata = _messagingHandlerFactory.CreateRemoteStreamingInvocationHandler(
                    remoteActionMetadata: remoteAction,
                    inputMessage: inputMessage
                );
                return await _messagingContext.PerformRequest(handlerMetadata, combinedCancellation.Token)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Discovery queries take no caller token, so only the disposer's token can cancel them;
        /// the overloads differ only in which handler the factory builds.
        /// </summary>
        public async Task<IDiscoveryCandidate[]> DiscoveryByApplication(
            ApplicationReference applicationReference,
            DiscoveryLocation location
        ) {
            using(await _disposer.AccureDisposableLockAsync())
            {
                var handlerMetadata = _messagingHandlerFactory.GetDiscoveryHandler(applicationReference, location);
                return await _messagingContext.PerformRequest(
                    handlerMetadata,
                    _disposer.CancellationToken 
                ).ConfigureAwait(false);
            }
        }

        public async Task<IDiscoveryCandidate[]> DiscoveryByAction(
            ActionReference actionReference,
            DiscoveryLocation location
        ) {
            using(await _disposer.AccureDisposableLockAsync())
            {
                var handlerMetadata = _messagingHandlerFactory.GetDiscoveryHandler(actionReference, location);
                return await _messagingContext.PerformRequest(
                    handlerMetadata,
                    _disposer.CancellationToken 
                ).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Input-only lookup; the factory passes null as the output reference.
        /// </summary>
        public async Task<IDiscoveryCandidate[]> DiscoveryByMessage(
            MessageReference inputMessage,
            DiscoveryLocation location
        ) {
            using(await _disposer.AccureDisposableLockAsync())
            {
                var handlerMetadata = _messagingHandlerFactory.GetDiscoveryHandler(inputMessage, location);
                return await _messagingContext.PerformRequest(
                    handlerMetadata,
                    _disposer.CancellationToken
                ).ConfigureAwait(false);
            }
        }

        public async Task<IDiscoveryCandidate[]> DiscoveryByMessage(
            MessageReference inputMessage,
            MessageReference outputMessage,
            DiscoveryLocation location
            ) {
            using(await _disposer.AccureDisposableLockAsync())
            {
                var handlerMetadata = _messagingHandlerFactory.GetDiscoveryHandler(
                    inputMessage, 
                    outputMessage,
                    location
                );
                return await _messagingContext.PerformRequest(
                    handlerMetadata, 
                    _disposer.CancellationToken
                ).ConfigureAwait(false);
            }
        }

        #region Initialization and Disposing

        public void Dispose() => _disposer.Dispose();

        public async Task DisposeAsync() => await _disposer.DisposeAsync().ConfigureAwait(false);

        /// <summary>
        /// Must run once before any other member. It creates the protocol channel, registers it and
        /// a logging subscription with the disposer, builds the messaging context, then starts the
        /// receiving loop. Each resource is registered as soon as it exists, so a cancellation
        /// thrown between steps still leaves what was created owned by the disposer.
        /// </summary>
        internal async Task Initialize(
            IProtocolChannelFactory protocolChannelFactory,
            IMessagingContextFactory messagingContextFactory,
            CancellationToken cancellationToken)
        {
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            {
                Log.DebugFormat("Initializing");

                var protocolChannel = await protocolChannelFactory.Create(_clientIdentity, cancellationToken)
                    .ConfigureAwait(false);
                _protocolChannel = protocolChannel;

                // The subscription only logs: an error on Disconnected gives a warning, completion
                // a debug line.
                _disposer.AddResource(
                    _protocolChannel.Disconnected.Subscribe(
                        _ => { },
                        ex => Log.WarnFormat("Protocol channel unexpectedly disconnected", ex),
                        () => Log.DebugFormat("Protocol channel disconnected")
                    ));

                _disposer.AddResource(_protocolChannel);

                // Checked between steps, so a cancelled initialization stops before creating the
                // context or starting the loop.
                cancellationToken.ThrowIfCancellationRequested();

                _messagingContext = messagingContextFactory.Create(_protocolChannel);
                _disposer.AddResource(_messagingContext);

                cancellationToken.ThrowIfCancellationRequested();

                // Started last because the loop reads from _protocolChannel and routes through
                // _messagingContext, both set just above.
                StartMessageReceivingLoop();

                Log.DebugFormat("Initialized");
            }
        }

        /// <summary>
        /// Nothing to wait for if the loop never started. Otherwise it awaits the loop so message
        /// handling in progress ends before disposal completes; a loop failure is logged, not
        /// rethrown.
        /// </summary>
        private async Task DisposeInternalAsync()
        {
            if (_loopTask != null)
            {
                Log.TraceFormat("Waiting for message receiving loop cancellation {0}", _clientIdentity);
                try
                {
                    await _loopTask.ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("Exception while cancelling message receiving loop", ex);
                }

                Log.DebugFormat("Message receiving loop canceled");
            }
        }

        #endregion

        #region Message receiving loop
        
        /// <summary>
        /// Reads envelopes one at a time on the thread pool and awaits each one's handling before
        /// reading the next, so routing keeps arrival order. The loop leaves only through an
        /// exception: OperationCanceledException ends it quietly, and any other is logged by
        /// LogAndIgnoreExceptions.
        /// </summary>
        private void StartMessageReceivingLoop() =>
            _loopTask = Task.Factory
                .ScheduleOnThreadPool(
                    async () =>
                    {
                        try
                        {
                            while (true)
                            {
                                var incomingMessage = await _protocolChannel
                                    .ReadMessage(_disposer.CancellationToken)
                                    .ConfigureAwait(false);

                                // Awaited, so routing waits for the topic's inbox; local
                                // invocations are only started here and run on their own.
                                await HandleReceivedMessage(incomingMessage).ConfigureAwait(false);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                        }

                        Log.TraceFormat("Message receiving loop canceled");
                    },
                    _disposer.CancellationToken
                )
                .LogAndIgnoreExceptions(Log, "Exception in message receiving loop");

        /// <summary>
        /// Dispatches by payload type. Incoming invocation requests start local work under their
        /// request id. Replies, streaming messages and faults share one routing branch. Heartbeats
        /// are dropped without logging, and any other type is logged as unexpected.
        /// </summary>
        private async Task HandleReceivedMessage([NotNull] ProtocolV1.EnvelopeMessage message)
        {
            var messageType = message.PayloadType;
            var requestId = message.RequestId.Convert();
            if (messageType != ProtocolV1.PayloadMessageType.HeartbeatMessageType)
                Log.DebugFormat("Message received: type={0}, requestId={1}, client={2}", messageType, requestId, _clientIdentity);

            switch (messageType)
            {
                case ProtocolV1.PayloadMessageType.ActionInvocationRequestMessageType:
                    StartLocalActionInvocation(requestId, message);
                    break;
                case ProtocolV1.PayloadMessageType.StreamingRequestMessageType:
                    StartLocalActionStreamingInvocation(requestId, message);
                    break;

                // All cases down to the fault type share this body: the message belongs to a
                // request already open in the context, found by the envelope's request id.
                case ProtocolV1.PayloadMessageType.ActionInvocationResponseMessageType:
                case ProtocolV1.PayloadMessageType.DiscoveryResponseMessageType:

                // Streaming related
                case ProtocolV1.PayloadMessageType.StreamingSubscriptionMessageType:
                case ProtocolV1.PayloadMessageType.StreamingSubscriptionReadyMessageType:
                case ProtocolV1.PayloadMessageType.StreamingCompleteMessageType:
                case ProtocolV1.PayloadMessageType.StreamingDisposeMessageType:
                case ProtocolV1.PayloadMessageType.StreamingDataMessageType:
                case ProtocolV1.PayloadMessageType.StreamingDataProcessedMessageType:
                    
                // Fault message that might be related to any failures on the remote side
                case ProtocolV1.PayloadMessageType.FaultMessageType:

                    // Routing errors are logged and swallowed, so one bad message does not end the
                    // receiving loop.
                    await RouteToActiveTopic(message).LogAndIgnoreExceptions(Log, "Exception while routing message to topic")
                        .ConfigureAwait(false);

                    break;

                case ProtocolV1.PayloadMessageType.HeartbeatMessageType:
                    // ignore
                    break;

                default:
                    Log.WarnFormat("Unexpected message received: payload type={0}, requestId={1}", message.PayloadType, requestId);
                    break;
            }
            
        }

        #endregion
        #region Message Routting

        /// <summary>
        /// A message whose request id has no open topic is logged and dropped inside the context.
        /// </summary>
        private async Task RouteToActiveTopic([NotNull] ProtocolV1.EnvelopeMessage message) => 
            await _messagingContext.RouteToActiveRequest(message).ConfigureAwait(false);

        #endregion

        #region Local Action Invocations Orchestration

        /// <summary>
        /// Runs an incoming streaming request as an untracked thread-pool task. The context opens a
        /// topic keyed by the request id and seeded with initMessage, and the local streaming
        /// handler drives it against _actionHost. A target disconnect is only warned about; other
        /// failures are logged by LogWarnAndIgnoreExceptions.
        /// </summary>
        private void StartLocalActionStreamingInvocation(Guid id, [NotNull] ProtocolV1.EnvelopeMessage initMessage) =>
            Task.Factory.ScheduleOnThreadPool(
                async () =>
                {
                    Log.DebugFormat("Starting local streaming invocation {0}", id);

                    try
                    {
                        var handlerMetadata =
                            _messagingHandlerFactory.CreateLocalStreamingInvocationHandler(_actionHost);
                        await _messagingContext.PerformRequest(handlerMetadata, initMessage, _disposer.CancellationToken)
                            .ConfigureAwait(false);

                        Log.DebugFormat("Local streaming invocation {0} completed successfully", id);
                    }
                    catch (RemoteProtocolException rex) when (rex.RemoteFaultType == RemoteFaultType.TargetDisconnected)
                    {
                        Log.WarnFormat("Local streaming invocation {0} terminated with exception message '{1}', because the target has disconnected", id, rex.Message);
                    }
                })
                .LogWarnAndIgnoreExceptions(Log, "Exception while performing local streaming action invocation {0}", id)
                .IgnoreContinuation();

        /// <summary>
        /// Same shape for a one-shot local action; the loop does not wait for it, so several local
        /// invocations can run at once.
        /// </summary>
        private void StartLocalActionInvocation(Guid id, [NotNull] ProtocolV1.EnvelopeMessage initMessage) =>
            Task.Factory.ScheduleOnThreadPool(
                async () =>
                {
                    Log.DebugFormat("Starting local action invocation {0}", id);

                    try
                    {
                        var handlerMetadata =
                            _messagingHandlerFactory.CreateLocalActionInvocationHandler(_actionHost);
                        await _messagingContext.PerformRequest(handlerMetadata, initMessage, _disposer.CancellationToken)
                            .ConfigureAwait(false);

                        Log.DebugFormat("Local action invocation {0} completed successfully", id);
                    }
                    catch (RemoteProtocolException rex) when (rex.RemoteFaultType == RemoteFaultType.TargetDisconnected)
                    {
                        Log.WarnFormat("Local action invocation {0} terminated with exception message '{1}', because the target has disconnected", id, rex.Message);
                    }
                })
                .LogWarnAndIgnoreExceptions(Log, "Exception while performing local action invocation {0}", id)
                .IgnoreContinuation();

        #endregion
    }
}
