/*
 * Invokes a remote request/response action by serializing a typed input message, sending it over a
 * messaging connection and deserializing the reply. The three public Invoke overloads run their
 * work on the thread pool and differ only in how the call is cancelled: not at all, by a caller
 * token, or by a timeout. The first overload switches to the timeout overload when DefaultTimeout
 * is set. All three funnel into InvokeInternal. Failures are logged and rethrown: a caller
 * cancellation is rethrown as is, an expired timeout becomes a TimeoutException, and anything else
 * is wrapped by RequestExceptionHelper.
 */
namespace BrariVan.Synapse.Client.Internal
{
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Nito.AsyncEx;
using Protocol;
using Serialization;

internal sealed class ActionProxy : ActionProxyBase, IActionProxy
{
    private static readonly ILog Log = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// The connection is also handed to the base class.
    /// </summary>
    private readonly IMessagingConnection _messagingConnection;
    private readonly IMessageSerializer _messageSerializer;
    private readonly IMessageTypeMapper _messageTypeMapper;
    private readonly ITimeService _timeService;

    public ActionProxy(
        IMessagingConnection messagingConnection,
        IMessageSerializer messageSerializer,
        IMessageTypeMapper messageTypeMapper,
        ITimeService timeService,
        ApplicationInstanceReference host,
        ActionMetadata action,
        TimeSpan? defaultTimeout = null)
        : base(messagingConnection, host, action, defaultTimeout)
    {
        this._messagingConnection = messagingConnection;
        this._messageSerializer = messageSerializer;
        this._messageTypeMapper = messageTypeMapper;
        this._timeService = timeService;
    }

    public Task<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage)
    {
        return Task.Factory.RunOnThreadPool(async () =>
        {
            // This call sits outside the try below, so exceptions already converted by the timeout
            // overload are not wrapped a second time.
            if (this.DefaultTimeout.HasValue)
            {
                return await this.Invoke<TInputMessage, TOutputMessage>(inputMessage, this.DefaultTimeout.Value);
            }

            try
            {
                // With no default timeout and no token, nothing on this side can stop a call that
                // never replies.
                return await this.InvokeInternal<TInputMessage, TOutputMessage>(inputMessage, CancellationToken.None);
            }
            catch (Exception ex)
            {
                var exception = RequestExceptionHelper.WrapInvocationException(ex, this.Action.Reference, this.Host);
                Log.Error("Rethrowing exception to the client", exception);
                throw exception;
            }
        });
    }

    public Task<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage, CancellationToken cancellationToken)
    {
        return Task.Factory.RunOnThreadPool(
            async () =>
            {
                try
                {
                    return await this.InvokeInternal<TInputMessage, TOutputMessage>(inputMessage, cancellationToken);
                }
                catch (Exception ex)
                {
                    // The exception passes through unchanged only when the caller's own token was
                    // cancelled. An OperationCanceledException raised while that token is not
                    // cancelled is wrapped like any other failure.
                    if (ex is OperationCanceledException && cancellationToken.IsCancellationRequested)
                    {
                        Log.WarnFormat("Cancelled invocation of action {0} hosted by {1}", ex, this.Action.Reference, this.Host);
                        throw;
                    }

                    var exception = RequestExceptionHelper.WrapInvocationException(ex, this.Action.Reference, this.Host);
                    Log.Error("Rethrowing exception to the client", exception);
                    throw exception;
                }
            },
            cancellationToken
        );
    }

    public Task<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage, TimeSpan timeout)
    {
        return Task.Factory.RunOnThreadPool(
            async () =>
            {
                // The timeout source is disposed after the invocation succeeds or fails, so its
                // timer does not outlive the call.
                using (var cancellationSource = this._timeService.GetTimeoutCancellationSource(timeout))
                {
                    try
                    {
                        return await this.InvokeInternal<TInputMessage, TOutputMessage>(inputMessage, cancellationSource.Token);
                    }
                    catch (Exception ex)
                    {
                        // A cancellation seen after the timeout token fired is reported as a
                        // TimeoutException that keeps the original exception as its inner
                        // exception. Every other failure goes through the usual wrapper.
                        var exception = ex is OperationCanceledException && cancellationSource.Token.IsCancellationRequested
                                            ? new TimeoutException(
                                                string.Format("Timeout occurred while executing action {0} hosted by {1}", this.Action.Reference, this.Host), ex)
                                            : RequestExceptionHelper.WrapInvocationException(ex, this.Action.Reference, this.Host);
                        Log.Error("Rethrowing exception to the client", exception);
                        throw exception;
                    }
                }
            }
        );
    }

    public override string ToString()
    {
        return string.Format("TargetApplication: {0}, TargetAction: {1}", this.Host, this.Action.Reference);
    }

    /// <summary>
    /// Checks the cancellation token between each step, so a cancelled call stops at the next
    /// checkpoint instead of carrying on. The type-mismatch InvalidOperationExceptions thrown here
    /// reach the callers' catch blocks and are wrapped there.
    /// </summary>
    private async Task<TOutputMessage> InvokeInternal<TInputMessage, TOutputMessage>(TInputMessage inputMessage, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var inputMessageReference = this._messageTypeMapper.Map(typeof(TInputMessage));
        // A null reference in the metadata accepts any input type. A non-null reference must equal
        // the mapped type, otherwise the call fails before anything is sent.
        if (this.Action.InputMessageReference != null && this.Action.InputMessageReference != inputMessageReference)
        {
            throw new InvalidOperationException($"Action {this.Action.Reference} expects input message of type {this.Action.InputMessageReference}, but message of type {inputMessageReference} provided");
        }

        cancellationToken.ThrowIfCancellationRequested();
        var outputMessageReference = this._messageTypeMapper.Map(typeof(TOutputMessage));
        if (this.Action.OutputMessageReference != null && this.Action.OutputMessageReference != outputMessageReference)
        {
            throw new InvalidOperationException($"Action {this.Action.Reference} expects output message of type {this.Action.OutputMessageReference}, but message of type {outputMessageReference} provided");
        }

        cancellationToken.ThrowIfCancellationRequested();
        // The metadata sent uses the mapped message references rather than those in Action, so the
        // actual types go out even when Action leaves them null. The kind is always
        // RequestResponse.
        var remoteActionMetadata = new RemoteActionMetadata(this.Host, new ActionMetadata(this.Action.Reference, inputMessageReference, outputMessageReference, ActionKind.RequestResponse));
        Log.InfoFormat("Invoking remote action {0}", remoteActionMetadata);
        var inputMessageBuffer = this._messageSerializer.Serialize(inputMessage);
        cancellationToken.ThrowIfCancellationRequested();
        var outputMessageBuffer = await this._messagingConnection.Invoke(remoteActionMetadata, inputMessageBuffer, cancellationToken);
        // If cancellation arrives after the reply, the reply is discarded without being
        // deserialized.
        cancellationToken.ThrowIfCancellationRequested();
        var outputMessage = this._messageSerializer.Deserialize<TOutputMessage>(outputMessageBuffer);
        Log.InfoFormat("Successfully invoked action {0}", remoteActionMetadata);
        return outputMessage;
    }
}
}
