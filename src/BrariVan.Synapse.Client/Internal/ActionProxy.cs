/*
 * Invokes a remote action over the messaging connection. Each public Invoke overload queues its
 * work on the thread pool, calls InvokeInternal, and turns failures into the exception the caller
 * sees. InvokeInternal checks the requested message types against the action metadata, serializes
 * the input, sends it with the host and action reference, and deserializes the reply. The
 * overloads differ only in where the cancellation token comes from: none, the caller, or a timeout
 * source from the time service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Serialization;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
	internal sealed class ActionProxy : ActionProxyBase, IActionProxy
	{
		private static readonly ILog Log = LogManager.GetLogger<ActionProxy>();

		private readonly IMessagingConnection _messagingConnection;
		private readonly IMessageSerializer _messageSerializer;
		private readonly IMessageTypeMapper _messageTypeMapper;
		private readonly ITimeService _timeService;

		public ActionProxy(
			[NotNull] IMessagingConnection messagingConnection,
			[NotNull] IMessageSerializer messageSerializer,
			[NotNull] IMessageTypeMapper messageTypeMapper,
			[NotNull] ITimeService timeService,
			[NotNull] ApplicationInstanceReference host,
			[NotNull] ActionMetadata action,
			[CanBeNull] TimeSpan? defaultTimeout = null) : base(messagingConnection, host, action, defaultTimeout) {
			_messagingConnection = messagingConnection;
			_messageSerializer = messageSerializer;
			_messageTypeMapper = messageTypeMapper;
			_timeService = timeService;
		}

		/// <summary>
		/// With a default timeout set, the call is routed through the timeout overload, so a
		/// default of 5 seconds behaves exactly like Invoke(message, TimeSpan.FromSeconds(5)),
		/// including its TimeoutException. Without one, the call has no time limit and every
		/// failure is wrapped.
		/// </summary>
		public Task<TOutputMessage> Invoke<TInputMessage, TOutputMessage>([NotNull] TInputMessage inputMessage) {
			return Task.Factory.RunOnThreadPool(async () => {
				if (DefaultTimeout.HasValue) {
					return await Invoke<TInputMessage, TOutputMessage>(inputMessage, DefaultTimeout.Value);
				} else {
					try {
						return await InvokeInternal<TInputMessage, TOutputMessage>(inputMessage, CancellationToken.None);
					} catch (Exception ex) {
						var e = RequestExceptionHelper.WrapInvocationException(ex, Action.Reference, Host);
						Log.Error(@"Rethrowing exception to the client", e);
						throw e;
					}
				}
			});
		}

		public Task<TOutputMessage> Invoke<TInputMessage, TOutputMessage>([NotNull] TInputMessage inputMessage, CancellationToken cancellationToken) {
			return Task.Factory.RunOnThreadPool(async () => {
				try {
					return await InvokeInternal<TInputMessage, TOutputMessage>(inputMessage, cancellationToken);
				} catch (Exception ex) {
					// A cancellation exception is passed on unwrapped only when the caller's own
					// token was cancelled. An OperationCanceledException from any other source
					// goes through the wrapping branch like any other failure.
					if (ex is OperationCanceledException && cancellationToken.IsCancellationRequested) {
						Log.WarnFormat(@"Cancelled invocation of action {0} hosted by {1}", ex, Action.Reference, Host);
						throw;
					} else {
						var e = RequestExceptionHelper.WrapInvocationException(ex, Action.Reference, Host);
						Log.Error(@"Rethrowing exception to the client", e);
						throw e;
					}
				}
			}, cancellationToken);
		}

		public Task<TOutputMessage> Invoke<TInputMessage, TOutputMessage>([NotNull] TInputMessage inputMessage, TimeSpan timeout) {
			return Task.Factory.RunOnThreadPool(async () => {
				// Disposed when the lambda exits, whether on success or on the exception path.
				using (var timeoutSource = _timeService.GetTimeoutCancellationSource(timeout)) {
					try {
						return await InvokeInternal<TInputMessage, TOutputMessage>(inputMessage, timeoutSource.Token);
					} catch (Exception ex) {
						Exception e;
						// Checking the timeout token, not just the exception type, separates an
						// elapsed timeout from a cancellation raised elsewhere. Only an elapsed
						// timeout becomes a TimeoutException, which keeps the original exception
						// as inner.
						if ((ex is OperationCanceledException) && timeoutSource.Token.IsCancellationRequested) {
							e = new TimeoutException(string.Format(@"Timeout occurred while executing action {0} hosted by {1}", Action.Reference, Host), ex);
						} else {
							e = RequestExceptionHelper.WrapInvocationException(ex, Action.Reference, Host);
						}
						Log.Error(@"Rethrowing exception to the client", e);
						throw e;
					}
				}
			});
		}

		public override string ToString() {
			return String.Format("TargetApplication: {0}, TargetAction: {1}", Host, Action.Reference);
		}

		/// <summary>
		/// Cancellation is checked before each step, so a token cancelled during mapping or
		/// serialization stops the call before anything is sent.
		/// </summary>
		private async Task<TOutputMessage> InvokeInternal<TInputMessage, TOutputMessage>([NotNull] TInputMessage inputMessage, CancellationToken cancellationToken) {
			cancellationToken.ThrowIfCancellationRequested();
			var actualInputMessageReference = _messageTypeMapper.Map(typeof(TInputMessage));
			// A null reference in the metadata accepts any type. Otherwise the mapped type must
			// match: metadata expecting type A while TInputMessage maps to B fails here, before
			// sending.
			if (Action.InputMessageReference != null && Action.InputMessageReference != actualInputMessageReference) {
				throw new InvalidOperationException(string.Format(@"Action {0} expects input message of type {1}, but message of type {2} provided", Action.Reference, Action.InputMessageReference, actualInputMessageReference));
			}

			cancellationToken.ThrowIfCancellationRequested();
			var actualOutputMessageReference = _messageTypeMapper.Map(typeof(TOutputMessage));
			if (Action.OutputMessageReference != null && Action.OutputMessageReference != actualOutputMessageReference) {
				throw new InvalidOperationException(string.Format(@"Action {0} expects output message of type {1}, but message of type {2} provided", Action.Reference, Action.OutputMessageReference, actualOutputMessageReference));
			}

			cancellationToken.ThrowIfCancellationRequested();
			// The metadata sent uses the references mapped from the generic types, not those
			// stored in Action, which may be null, and always marks the action as Main.
			var targetAction = new RemoteActionMetadata(Host, new ActionMetadata(Action.Reference, actualInputMessageReference, actualOutputMessageReference, ActionKind.Main));

			Log.InfoFormat(@"Invoking remote action {0}", targetAction);
			var inputMessageBytes = _messageSerializer.Serialize(inputMessage);

			cancellationToken.ThrowIfCancellationRequested();
			var outputMessageBytes = await _messagingConnection.Invoke(targetAction, inputMessageBytes, cancellationToken);

			cancellationToken.ThrowIfCancellationRequested();
			var output = _messageSerializer.Deserialize<TOutputMessage>(outputMessageBytes);

			Log.InfoFormat(@"Successfully invoked action {0}", targetAction);
			return output;
		}
	}
}
