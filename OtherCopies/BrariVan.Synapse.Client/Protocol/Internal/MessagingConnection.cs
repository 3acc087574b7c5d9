/*
 * Wraps one client connection around a protocol channel and a messaging context. Initialize
 * creates the channel, registers the channel and the context with the Disposer, and starts a
 * background loop that reads envelope messages. Incoming requests start local invocation handlers
 * on the thread pool, while responses, streaming, discovery and fault messages are routed through
 * the messaging context. Outgoing calls each take the Disposer's lock, build a handler from the
 * factory and await the messaging context. Initialize must complete first, because the channel and
 * context stay null until then.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;
using DB.ProtoBuf.Common;
using BrariVan.Synapse.Model;
using Nito.AsyncEx;
using ObservableExtensions = System.ObservableExtensions;
using Unit = System.Reactive.Unit;


namespace BrariVan.Synapse.Client.Protocol.Internal
{
	internal sealed class MessagingConnection : IMessagingConnection
	{
		private static readonly ILog Log = LogManager.GetCurrentClassLogger();

		private readonly ClientIdentity _clientIdentity;
		private readonly IActionHost _actionHost;
		private readonly IMessagingHandlerFactory _messagingHandlerFactory;
		/// <summary>
		/// Provides the lock taken by every public call and the cancellation token passed to
		/// requests and the receiving loop. It also owns the subscription, channel and context
		/// added in Initialize.
		/// </summary>
		private readonly Disposer _disposer;

		/// <summary>
		/// Together with _protocolChannel, this is assigned once in Initialize and is null before
		/// that.
		/// </summary>
		private IMessagingContext _messagingContext;
		private IProtocolChannel _protocolChannel;
		/// <summary>
		/// Keeps the receiving loop's task so that disposal can await it. It stays null if
		/// Initialize never reached StartMessageReceivingLoop.
		/// </summary>
		private Task _loopTask;

		public MessagingConnection(ClientIdentity clientIdentity, IActionHost actionHost, IMessagingHandlerFactory messagingHandlerFactory)
		{
			_clientIdentity = clientIdentity;
			_actionHost = actionHost;
			_messagingHandlerFactory = messagingHandlerFactory;

			// Passing DisposeInternalAsync lets disposal wait for the receiving loop to stop.
			_disposer = new Disposer(this, DisposeInternalAsync);
		}

		public IObservable<IMessagingConnection> Disconnected
		{
			get
			{
				// Throws until Initialize has created the channel, so callers must subscribe only
				// after initialization.
				if (_protocolChannel == null)
					throw new InvalidOperationException("Connection not initialized yet");
				// Maps each disconnect notification to this connection, so a subscriber watching
				// several connections can tell which one dropped.
				return _protocolChannel.Disconnected.Select(_ => this);
			}
		}

		public async Task<byte[]> Invoke(RemoteActionMetadata remoteAction, byte[] inputMessage, CancellationToken cancellationToken)
		{
			// The combined token cancels the request if either the caller cancels or the
			// Disposer's token fires. The lock is held until the response arrives.
			using (await _disposer.AccureDisposableLockAsync(cancellationToken).ConfigureAwait(false))
			using (var localCancellationTokenSource = cancellationToken.Combine(_disposer.CancellationToken))
			{
				var messagingHandler = _messagingHandlerFactory.CreateRemoteActionInvocationHandler(remoteAction, inputMessage);
				return await _messagingContext.PerformRequest(messagingHandler, localCancellationTokenSource.Token).ConfigureAwait(false);
			}
		}

		public async Task<IObservable<byte[]>> InvokeStreaming(RemoteActionMetadata remoteAction, byte[] inputMessage, CancellationToken cancellationToken)
		{
			// Like Invoke, this takes the lock asynchronously, so the calling thread is not
			// blocked until the lock is acquired.
			using (await _disposer.AccureDisposableLockAsync(cancellationToken).ConfigureAwait(false))
			using (var localCancellationTokenSource = cancellationToken.Combine(_disposer.CancellationToken))
			{
				// The awaited result is the observable that later carries the streamed data, not
				// the data itself.
				var messagingHandler = _messagingHandlerFactory.CreateRemoteStreamingInvocationHandler(remoteAction, inputMessage);
				return await _messagingContext.PerformRequest(messagingHandler, localCancellationTokenSource.Token).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Runs detached from the receiving loop so that a long stream does not block reading.
		/// Failures are only logged.
		/// </summary>
		private void StartLocalActionStreamingInvocation(Guid id, EnvelopeMessage initMessage)
		{
			// Don't care about cancellation. Operation completion depends on 
			// remote subscription end
			Task.Factory.ScheduleOnThreadPool(
					async () =>
					{
						Log.DebugFormat("Starting local streaming invocation {0}", id);
						try
						{
							var messagingHandler = _messagingHandlerFactory.CreateLocalStreamingInvocationHandler(_actionHost);
							await _messagingContext.PerformRequest(messagingHandler, initMessage, _disposer.CancellationToken).ConfigureAwait(false);
							Log.DebugFormat("Local streaming invocation {0} completed successfully", id);
						}
						catch (RemoteProtocolException exception)
						{
							// A TargetDisconnected fault is logged as a warning. Any other remote
							// fault is rethrown, so LogWarnAndIgnoreExceptions logs it with the
							// invocation id.
							if (exception.RemoteFaultType == RemoteFaultType.TargetDisconnected)
								Log.WarnFormat("Local streaming invocation {0} terminated with exception message '{1}', because the target has disconnected", id, exception.Message);
							else
								throw;
						}
					})
					.LogWarnAndIgnoreExceptions(Log, "Exception while performing local streaming action invocation {0}", id)
					.IgnoreContinuation();
		}

		public async Task<IDiscoveryCandidate[]> DiscoveryByApplication(ApplicationReference applicationReference, DiscoveryLocation location)
		{
			// Discovery takes no caller token, so only the Disposer's token can cancel it.
			using (await _disposer.AccureDisposableLockAsync().ConfigureAwait(false))
			{
				var messagingHandler = _messagingHandlerFactory.GetDiscoveryHandler(applicationReference, location);
				return await _messagingContext.PerformRequest(messagingHandler, _disposer.CancellationToken).ConfigureAwait(false);
			}
		}

		public async Task<IDiscoveryCandidate[]> DiscoveryByAction(ActionReference actionReference, DiscoveryLocation location)
		{
			using (await _disposer.AccureDisposableLockAsync().ConfigureAwait(false))
			{
				var messagingHandler = _messagingHandlerFactory.GetDiscoveryHandler(actionReference, location);
				return await _messagingContext.PerformRequest(messagingHandler, _disposer.CancellationToken).ConfigureAwait(false);
			}
		}

		public async Task<IDiscoveryCandidate[]> DiscoveryByMessage(MessageReference inputMessage, DiscoveryLocation location)
		{
			using (await _disposer.AccureDisposableLockAsync().ConfigureAwait(false))
			{
				var messagingHandler = _messagingHandlerFactory.GetDiscoveryHandler(inputMessage, location);
				return await _messagingContext.PerformRequest(messagingHandler, _disposer.CancellationToken).ConfigureAwait(false);
			}
		}

		public async Task<IDiscoveryCandidate[]> DiscoveryByMessage(MessageReference inputMessage, MessageReference outputMessage, DiscoveryLocation location)
		{
			using (await _disposer.AccureDisposableLockAsync().ConfigureAwait(false))
			{
				var messagingHandler = _messagingHandlerFactory.GetDiscoveryHandler(inputMessage, outputMessage, location);
				return await _messagingContext.PerformRequest(messagingHandler, _disposer.CancellationToken).ConfigureAwait(false);
			}
		}

		public void Dispose()
		{
			_disposer.Dispose();
		}

		public async Task DisposeAsync()
		{
			await _disposer.DisposeAsync().ConfigureAwait(false);
		}

		internal async Task Initialize(IProtocolChannelFactory protocolChannelFactory, IMessagingContextFactory messagingContextFactory, CancellationToken cancellationToken)
		{
			using (await _disposer.AccureDisposableLockAsync(cancellationToken).ConfigureAwait(false))
			{
				Log.DebugFormat("Initializing");

				_protocolChannel = await protocolChannelFactory.Create(_clientIdentity, cancellationToken).ConfigureAwait(false);

				// The subscription only logs. Adding it to the Disposer ties its lifetime to this
				// connection.
				_disposer.AddResource(
						// Just log
						_protocolChannel.Disconnected.Subscribe
								(
										_ => { },
										ex => Log.WarnFormat("Protocol channel unexpectedly disconnected", ex),
										() => Log.DebugFormat("Protocol channel disconnected")
								)
				);
				_disposer.AddResource(_protocolChannel);

				// Checked between steps, so an abandoned Initialize stops before creating the
				// context or the loop. Resources already added remain owned by the Disposer.
				cancellationToken.ThrowIfCancellationRequested();

				_messagingContext = messagingContextFactory.Create(_protocolChannel);
				_disposer.AddResource(_messagingContext);

				cancellationToken.ThrowIfCancellationRequested();

				// Started last, because handling received messages uses _messagingContext.
				StartMessageReceivingLoop();

				Log.DebugFormat("Initialized");
			}
		}

		private async Task DisposeInternalAsync()
		{
			if (_loopTask != null)
			{
				Log.TraceFormat("Waiting for message receiving loop cancellation {0}", _clientIdentity);
				try
				{
					// Loop failures are logged instead of thrown, so disposal still completes.
					await _loopTask.ConfigureAwait(false);
				}
				catch (Exception exception)
				{
					Log.ErrorFormat("Exception while cancelling message receiving loop", exception);
				}
				Log.DebugFormat("Message receiving loop canceled");
			}
		}

		private void StartMessageReceivingLoop()
		{
			// Passing the Disposer's token also lets the scheduling itself be cancelled.
			// Exceptions other than cancellation are logged by LogAndIgnoreExceptions.
			_loopTask = Task.Factory.ScheduleOnThreadPool(
					async () =>
					{
						try
						{
							// Runs until ReadMessage or HandleReceivedMessage throws. Each message
							// is awaited before the next read, so messages are handled in arrival
							// order.
							while (true)
							{
								var message = await _protocolChannel.ReadMessage(_disposer.CancellationToken).ConfigureAwait(false);
								await HandleReceivedMessage(message).ConfigureAwait(false);
							}
						}
						catch (OperationCanceledException) { }
						// Reached only after an OperationCanceledException. Other exceptions skip
						// this line and are logged by the continuation.
						Log.TraceFormat("Message receiving loop canceled");
					},
					_disposer.CancellationToken
			).LogAndIgnoreExceptions(Log, "Exception in message receiving loop");
		}

		private async Task HandleReceivedMessage(EnvelopeMessage message)
		{
			var messageType = message.PayloadType;
			// The request id is converted once and used both for logging and for the local
			// invocation helpers.
			var id = message.RequestId.Convert();

			// Heartbeats are left out of the debug log because they carry nothing to route.
			if (messageType != PayloadMessageType.HeartbeatMessageType)
				Log.DebugFormat("Message received: type={0}, requestId={1}, client={2}", messageType, id, _clientIdentity);

			switch (messageType)
			{
				case PayloadMessageType.HeartbeatMessageType:
					break;

				case PayloadMessageType.ActionInvocationRequestMessageType:
					// Scheduled rather than awaited, so a slow local action does not stall the
					// receiving loop.
					StartLocalActionInvocation(id, message);
					break;

				case PayloadMessageType.StreamingRequestMessageType:
					StartLocalActionStreamingInvocation(id, message);
					break;

				case PayloadMessageType.ActionInvocationResponseMessageType:
				case PayloadMessageType.DiscoveryResponseMessageType:
				case PayloadMessageType.StreamingSubscriptionMessageType:
				case PayloadMessageType.StreamingSubscriptionReadyMessageType:
				case PayloadMessageType.StreamingCompleteMessageType:
				case PayloadMessageType.StreamingDisposeMessageType:
				case PayloadMessageType.StreamingDataMessageType:
				case PayloadMessageType.StreamingDataProcessedMessageType:
				case PayloadMessageType.FaultMessageType:
				// Routing errors are logged and swallowed, so one message that cannot be routed
				// does not end the loop for the whole connection.
				await RouteToActiveTopic(message).LogAndIgnoreExceptions(Log, "Exception while routing message to topic").ConfigureAwait(false);
					break;

				default:
					// Unknown payload types are logged and dropped, and the loop keeps reading.
					Log.WarnFormat("Unexpected message received: payload type={0}, requestId={1}", message.PayloadType, id);
					break;
			}
		}

		/// <summary>
		/// Mirrors StartLocalActionStreamingInvocation for single-response actions. It uses the
		/// same detached scheduling and the same TargetDisconnected handling.
		/// </summary>
		void StartLocalActionInvocation(Guid id, EnvelopeMessage initMessage)
		{
			// No need to support invocation cancellation. Cancellation drives request processing and 
			// only applicable to the processing side.
			Task.Factory.ScheduleOnThreadPool(
					async () =>
					{
						Log.DebugFormat("Starting local action invocation {0}", id);
						try
						{
							// A new handler is created for each incoming request, so concurrent
							// invocations do not share handler state.
							var messagingHandler = _messagingHandlerFactory.CreateLocalActionInvocationHandler(_actionHost);
							await _messagingContext.PerformRequest(messagingHandler, initMessage, _disposer.CancellationToken).ConfigureAwait(false);
							Log.DebugFormat("Local action invocation {0} completed successfully", id);
						}
						catch (RemoteProtocolException exception)
						{
							if (exception.RemoteFaultType == RemoteFaultType.TargetDisconnected)
								Log.WarnFormat("Local action invocation {0} terminated with exception message '{1}', because the target has disconnected", id, exception.Message);
							else
								throw;
						}
					})
					.LogWarnAndIgnoreExceptions(Log, "Exception while performing local action invocation {0}", id)
					.IgnoreContinuation();
		}

		private async Task RouteToActiveTopic(EnvelopeMessage message)
		{
			// Delegates to the messaging context. HandleReceivedMessage awaits this call, so
			// routing finishes before the next message is read.
			await _messagingContext.RouteToActiveRequest(message).ConfigureAwait(false);
		}
	}
}
