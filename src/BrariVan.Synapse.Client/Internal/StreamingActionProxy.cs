/*
 * Invokes a remote streaming action over a messaging connection and exposes its replies as an
 * observable of deserialized messages. Each Invoke overload runs InvokeInternal, which builds the
 * stream in GetObservable as a task and flattens it, then maps failures. A cancellation from the
 * overload's own token becomes a cancellation or timeout error, and every other failure is wrapped
 * by RequestExceptionHelper. GetObservable checks the message types against the action metadata,
 * serializes the input, calls InvokeStreaming and deserializes each reply. Each result passes
 * through Publish and RefCountConnectOnce, so its subscribers share one underlying stream.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Serialization;

namespace BrariVan.Synapse.Client.Internal
{
    internal sealed class StreamingActionProxy : ActionProxyBase, IStreamingActionProxy
    {
        #region Constructors

        public StreamingActionProxy(
            IMessagingConnection messagingConnection,
            IMessageSerializer messageSerializer,
            IMessageTypeMapper messageTypeMapper,
            ITimeService timeService,
            ApplicationInstanceReference host,
            ActionMetadata action,
            TimeSpan? defaultTimeout = null)
            : base(messagingConnection, host, action, defaultTimeout)
        {
            // The base class also receives the connection; this copy is the one GetObservable uses
            // for InvokeStreaming.
            _messagingConnection = messagingConnection;
            _messageSerializer = messageSerializer;
            _messageTypeMapper = messageTypeMapper;
            _timeService = timeService;
        }

        #endregion

        #region Synapse API

        public IObservable<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage)
        {
            // With a default timeout set, the call is routed to the timeout overload, so a slow
            // stream fails with TimeoutException. Without one there is no time limit and no token,
            // so any error, including a cancellation, is wrapped.
            if (DefaultTimeout.HasValue)
            {
                return Invoke<TInputMessage, TOutputMessage>(inputMessage, DefaultTimeout.Value);
            }

            return InvokeInternal<TInputMessage, TOutputMessage>(inputMessage, CancellationToken.None)
                .Catch<TOutputMessage, Exception>(WrapExceptionToObservable<TOutputMessage>)
                .Publish()
                .RefCountConnectOnce();
        }

        public IObservable<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(
            TInputMessage inputMessage,
            CancellationToken cancellationToken)
        {
            // An OperationCanceledException counts as caller cancellation only when this token
            // really was cancelled, and it is then passed on unchanged. A cancellation raised
            // while the token is still live is handled as an ordinary failure and wrapped.
            return InvokeInternal<TInputMessage, TOutputMessage>(inputMessage, cancellationToken)
                .Catch<TOutputMessage, Exception>
                (rawException =>
                    rawException is OperationCanceledException && cancellationToken.IsCancellationRequested
                        ? HandleCancellationException<TOutputMessage>(rawException)
                        : WrapExceptionToObservable<TOutputMessage>(rawException))
                .Publish()
                .RefCountConnectOnce();
        }

        public IObservable<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(
            TInputMessage inputMessage,
            TimeSpan timeout)
        {
            // A fresh cancellation source ties the time limit to this one invocation. Its token is
            // the only one InvokeInternal sees, so this overload has no caller token.
            var timeoutSource = _timeService.GetTimeoutCancellationSource(timeout);

            // Example: with a 5 s timeout, the source fires and the invocation fails with
            // OperationCanceledException while the token is cancelled. The subscriber then gets a
            // TimeoutException with the raw exception as its inner exception.
            return InvokeInternal<TInputMessage, TOutputMessage>(inputMessage, timeoutSource.Token)
                .Catch<TOutputMessage, Exception>
                (rawException =>
                    rawException is OperationCanceledException && timeoutSource.Token.IsCancellationRequested
                        ? HandleTimeout<TOutputMessage>(rawException)
                        : WrapExceptionToObservable<TOutputMessage>(rawException))
                .Publish()
                .RefCountConnectOnce();
        }

        #endregion

        #region Overrides of Object

        public override string ToString()
            => $"TargetAction: {Action.Reference}, TargetApplication: {Host}";

        #endregion

        #region Private Methods

        private IObservable<TOutputMessage> InvokeInternal<TInputMessage, TOutputMessage>(
            TInputMessage inputMessage,
            CancellationToken cancellationToken)
        {
            // GetObservable runs as a task through RunOnThreadPool with the same token.
            // ToObservable turns that task into a one-item observable carrying the built stream,
            // or the task's exception as an error.
            var asyncCreation = Task.Factory
                .RunOnThreadPool(() => GetObservable<TInputMessage, TOutputMessage>(inputMessage, cancellationToken), cancellationToken)
                .ToObservable();

            // The two from clauses flatten that one stream into its messages, so type mismatches,
            // connection failures and stream errors all arrive on the same error path the Invoke
            // overloads catch.
            var syncOperation =
                from observable in asyncCreation
                from message in observable
                select message;
            
            return syncOperation;
        }

        private async Task<IObservable<TOutputMessage>> GetObservable<TInputMessage, TOutputMessage>(TInputMessage inputMessage, CancellationToken cancellationToken)
        {
            var inputMessageReference = _messageTypeMapper.Map(typeof(TInputMessage));
            // A null reference in the metadata accepts any type; otherwise the mapped type must
            // match. Example: the metadata expects message A and TInputMessage maps to B, so this
            // throws before anything is serialized or sent, and the Invoke overload wraps the
            // error.
            if (Action.InputMessageReference != null && Action.InputMessageReference != inputMessageReference)
            {
                throw new InvalidOperationException($"Action expects input message of type {Action.InputMessageReference}, but message of type {inputMessageReference} provided");
            }

            var outputMessageReference = _messageTypeMapper.Map(typeof(TOutputMessage));
            if (Action.OutputMessageReference != null && Action.OutputMessageReference != outputMessageReference)
            {
                throw new InvalidOperationException($"Action {Action.Reference} expects output message of type {Action.OutputMessageReference}, but message of type {outputMessageReference} provided");
            }

            // The metadata sent is rebuilt from the mapped types, so it carries concrete
            // references even where the stored metadata left them null, and it is always marked
            // Streaming.
            var remoteAction = new RemoteActionMetadata(Host,
                new ActionMetadata(Action.Reference, inputMessageReference, outputMessageReference, ActionKind.Streaming));

            Log.InfoFormat("Starting remote streaming action {0}", remoteAction);
            var serializedInput = _messageSerializer.Serialize(inputMessage);
            var result = await _messagingConnection.InvokeStreaming(remoteAction, serializedInput, cancellationToken);
            // Each reply is deserialized only as it arrives; a failure there ends the stream with
            // an error.
            return result.Select(m => _messageSerializer.Deserialize<TOutputMessage>(m));
        }

        /// <summary>
        /// Replaces the raw cancellation with a TimeoutException naming the action and host, and
        /// keeps the raw exception as its inner exception.
        /// </summary>
        private IObservable<TOutputMessage> HandleTimeout<TOutputMessage>(Exception rawException)
        {
            var timeoutException = new TimeoutException(
                $"Timeout exception occurred while invoking action {Action.Reference} hosted by {Host}",
                rawException);

            Log.ErrorFormat("Rethrowing timeout exception to the client", timeoutException);

            return Observable.Throw<TOutputMessage>(timeoutException);
        }

        /// <summary>
        /// A cancellation the caller requested is logged as a warning and passed on unwrapped, so
        /// callers can catch OperationCanceledException directly.
        /// </summary>
        private IObservable<TOutputMessage> HandleCancellationException<TOutputMessage>(Exception rawException)
        {
            Log.WarnFormat("Cancelled invocation of action {0} hosted by {1}",
                rawException, Action.Reference, Host);

            return Observable.Throw<TOutputMessage>(rawException);
        }

        /// <summary>
        /// Every failure that is neither a timeout nor a caller cancellation goes through
        /// RequestExceptionHelper, which tags it with the action reference and host.
        /// </summary>
        private IObservable<TOutputMessage> WrapExceptionToObservable<TOutputMessage>(Exception rawException)
        {
            var wrappedException = RequestExceptionHelper.WrapInvocationException(rawException, Action.Reference, Host);

            Log.ErrorFormat("Rethrowing exception to the client", wrappedException);

            return Observable.Throw<TOutputMessage>(wrappedException);
        }

        #endregion

        #region Fields

        private static readonly ILog Log = LogManager.GetLogger<StreamingActionProxy>();

        private readonly IMessagingConnection _messagingConnection;
        private readonly IMessageSerializer _messageSerializer;
        private readonly IMessageTypeMapper _messageTypeMapper;
        private readonly ITimeService _timeService;

        #endregion
    }
}
