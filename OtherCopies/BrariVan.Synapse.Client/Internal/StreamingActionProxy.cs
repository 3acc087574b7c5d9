/*
 * Invokes a remote request-streaming action on a given host and exposes its replies as a typed
 * observable. Each public Invoke overload calls InvokeInternal, which runs GetObservable on the
 * thread pool to check message types, serialize the input, call the messaging connection and
 * deserialize each reply. The overloads differ in which cancellation token they pass and how they
 * turn failures into errors. Failures not handled specially go through WrapExceptionToObservable,
 * which wraps them with the action reference and host.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Serialization;
using JetBrains.Annotations;
using Nito.AsyncEx;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive.Subjects;

namespace BrariVan.Synapse.Client.Internal
{
    internal sealed class StreamingActionProxy : ActionProxyBase, IStreamingActionProxy
    {
        [NotNull] private static readonly ILog Log = LogManager.GetCurrentClassLogger();
        [NotNull] private readonly IMessagingConnection _messagingConnection;
        [NotNull] private readonly IMessageSerializer _messageSerializer;
        [NotNull] private readonly IMessageTypeMapper _messageTypeMapper;
        /// <summary>
        /// Supplies the cancellation source that the timeout overload uses to end a call after the
        /// given span.
        /// </summary>
        [NotNull] private readonly ITimeService _timeService;

        public StreamingActionProxy(
            [NotNull] IMessagingConnection messagingConnection, 
            [NotNull] IMessageSerializer messageSerializer, 
            [NotNull] IMessageTypeMapper messageTypeMapper,
            [NotNull] ITimeService timeService, 
            [NotNull] ApplicationInstanceReference host,
            [NotNull] ActionMetadata action,
            TimeSpan? defaultTimeout = null)
            : base(messagingConnection, host, action, defaultTimeout)
        {
            _messagingConnection = messagingConnection;
            _messageSerializer = messageSerializer;
            _messageTypeMapper = messageTypeMapper;
            _timeService = timeService;
        }

        /// <summary>
        /// With a default timeout set, the call is routed through the timeout overload so the
        /// stream can end in a TimeoutException; otherwise it runs with no cancellation and every
        /// failure is wrapped.
        /// </summary>
        public IObservable<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage)
        {
            return DefaultTimeout.HasValue ? 
                    Invoke<TInputMessage, TOutputMessage>(inputMessage, DefaultTimeout.Value) :
                    InvokeInternal<TInputMessage, TOutputMessage>(inputMessage, CancellationToken.None)
                        .Catch<TOutputMessage, Exception>(WrapExceptionToObservable<TOutputMessage>)
                        .Publish()
                        .RefCountConnectOnce();
        }

        public IObservable<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage, CancellationToken cancellationToken)
        {
            return InvokeInternal<TInputMessage, TOutputMessage>(inputMessage, cancellationToken)
                        .Catch<TOutputMessage, Exception>(
                            (Exception rawException) =>
                                {
                                    // Only a cancellation caused by the caller's own token is
                                    // passed on unchanged; an OperationCanceledException while the
                                    // token is not cancelled is wrapped like any other failure.
                                    if (rawException is OperationCanceledException &&
                                        cancellationToken.IsCancellationRequested)
                                    {
                                        Log.WarnFormat("Cancelled invocation of action {0} hosted by {1}", rawException,
                                                       Action.Reference, Host);
                                        return Observable.Throw<TOutputMessage>(rawException);
                                    }
                                    return WrapExceptionToObservable<TOutputMessage>(rawException);
                                })
                        .Publish()
                        .RefCountConnectOnce();
        }

        public IObservable<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage, TimeSpan timeout)
        {
            // The token of this source is what InvokeInternal is given; when it fires, the
            // resulting OperationCanceledException is turned into a TimeoutException below.
            var timeoutSource = _timeService.GetTimeoutCancellationSource(timeout);
            
            return InvokeInternal<TInputMessage, TOutputMessage>(inputMessage, timeoutSource.Token)
                .Catch<TOutputMessage, Exception>(
                    (Exception rawException) =>
                        {
                            if (rawException is OperationCanceledException)
                            {
                                // The token check tells a timeout apart from a cancellation raised
                                // for another reason, which falls through to the generic wrapping.
                                if (timeoutSource.Token.IsCancellationRequested)
                                {
                                    var propagatedException = new TimeoutException(string.Format("Timeout exception occurred while invoking action {0} hosted by {1}", Action.Reference, Host), rawException);
                                    Log.ErrorFormat("Rethrowing timeout exception to the client", propagatedException);
                                    return Observable.Throw<TOutputMessage>(propagatedException);
                                }
                            }
                            return WrapExceptionToObservable<TOutputMessage>(rawException);
                        })
                .Publish()
                .RefCountConnectOnce();
        }

        public override string ToString()
        {
            return string.Format("TargetAction: {0}, TargetApplication: {1}", Action.Reference, Host);
        }

        /// <summary>
        /// GetObservable returns a task of an observable; ToObservable turns that into an
        /// observable of one observable, and SelectMany flattens it into the reply stream.
        /// Exceptions thrown in GetObservable, such as a type mismatch, therefore reach subscribers
        /// as OnError, where each Invoke overload's Catch handles them.
        /// </summary>
        private IObservable<TOutputMessage> InvokeInternal<TInputMessage, TOutputMessage>(TInputMessage inputMessage, CancellationToken cancellationToken)
        {
            return Task.Factory.RunOnThreadPool(() => GetObservable<TInputMessage, TOutputMessage>(inputMessage, cancellationToken), cancellationToken)
                       .ToObservable()
                       .SelectMany(x => x);
        }

        private async Task<IObservable<TOutputMessage>> GetObservable<TInputMessage, TOutputMessage>(TInputMessage inputMessage, CancellationToken cancellationToken)
        {
            // Both message types are mapped and compared with the action's declared types, and a
            // null declared type accepts whatever is mapped; for example, with
            // InputMessageReference null any TInputMessage passes and its mapped type is what is
            // sent.
            var inputType = _messageTypeMapper.Map(typeof(TInputMessage));

            if (Action.InputMessageReference != null && Action.InputMessageReference != inputType)
                throw new InvalidOperationException(string.Format("Action expects input message of type {0}, but message of type {1} provided", Action.InputMessageReference, inputType));

            var outputType = _messageTypeMapper.Map(typeof (TOutputMessage));

            if (Action.OutputMessageReference != null && Action.OutputMessageReference != outputType)
                throw new InvalidOperationException(string.Format("Action {0} expects output message of type {1}, but message of type {2} provided", Action.Reference, Action.OutputMessageReference, outputType));

            // The request carries the mapped types of this call rather than the action's declared
            // ones, so it holds concrete types even when the declared ones are null.
            var tailoredMetadata = new RemoteActionMetadata(Host,
                                                            new ActionMetadata(Action.Reference, inputType, outputType,
                                                                               ActionKind.RequestStreaming));

            Log.InfoFormat("Starting remote streaming action {0}", tailoredMetadata);

            var bytes = _messageSerializer.Serialize(inputMessage);

            var result = await _messagingConnection.InvokeStreaming(tailoredMetadata, bytes, cancellationToken);
            
            // Each reply is deserialized only as it arrives, so a reply that fails to deserialize
            // ends the stream with an error that the overloads' Catch wraps.
            return result.Select(m => _messageSerializer.Deserialize<TOutputMessage>(m));
        }

        private IObservable<TOutputMessage> WrapExceptionToObservable<TOutputMessage>(Exception rawException)
        {
            // Used for all failures except the caller's own cancellation and a timeout; the
            // wrapped exception is logged before being raised to subscribers.
            var propagatedException = RequestExceptionHelper.WrapInvocationException(rawException, Action.Reference, Host);
            Log.ErrorFormat("Rethrowing exception to the client", propagatedException);
            return Observable.Throw<TOutputMessage>(propagatedException);
        }
    }
}
