/*
 * Runs a remote streaming action from the caller's side over a messaging channel. It first sends
 * the request and completes a subscription handshake, then returns an observable that is shared
 * through Publish and RefCountConnectOnce. The listener behind that observable runs on the thread
 * pool: it reads data messages, passes each one to the observer and acknowledges it, and stops
 * when a complete message arrives. Completion reports when that listening ends, not when the base
 * handler ends, except that a canceled or faulted base run is passed on. If all listeners
 * unsubscribe, a dispose message is sent; any other local failure sends a fault message.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;
using JetBrains.Annotations;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class RemoteStreamingActionInvocationHandler : MessagingHandlerBase<IObservable<byte[]>>
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        private readonly RemoteActionMetadata _metadata;

        private readonly byte[] _inputMessage;

        /// <summary>
        /// Finished either by HandleCompletedResult when listening ends or by the constructor's
        /// continuation when the base run is canceled or faulted. Both paths use a Try method, so
        /// whichever result arrives first is kept.
        /// </summary>
        private readonly TaskCompletionSource _streamingCompleted = new TaskCompletionSource();

        public RemoteStreamingActionInvocationHandler(RemoteActionMetadata metadata, byte[] inputMessage)
        {
            _metadata = metadata;
            _inputMessage = inputMessage;

            // A successful base run only means the observable was produced. In that case
            // Completion stays pending until the stream itself ends.
            base.Completion
                .SynchronouslyContinueWith(
                    t =>
                    {
                        if (t.IsCanceled || t.IsFaulted)
                        {
                            _streamingCompleted.TryCompleteFromCompletedTaskWithBackgroundContinuations(t);
                        }
                    })
                .IgnoreContinuation();
        }

        public override Task Completion
        {
            get { return _streamingCompleted.Task; }
        }

        protected override ILog Logger
        {
            get { return Log; }
        }

        protected override async Task<IObservable<byte[]>> PerformCore(
            IMessagingChannel channel, CancellationToken cancellationToken)
        {
            // The handshake finishes before the observable exists, so subscribers only ever
            // receive data messages.
            await InitializeStreamingChannel(channel, cancellationToken).ConfigureAwait(false);

            // Observable.Create calls ListenToStreamingChannel once per underlying subscription.
            // Publish shares one subscription so that several listeners do not read the same
            // channel at the same time.
            var observable = ObserveMessagesFromInitializedStreamingChannel(channel)
                .Publish()
                .RefCountConnectOnce();

            return observable;
        }

        private async Task InitializeStreamingChannel(IMessagingChannel channel, CancellationToken cancellationToken)
        {
            Log.InfoFormat("Request {0} initializing streaming channel", channel.Id);

            // 1. Producer requests activation with own message
            Log.TraceFormat("Request {0}: sending invocation request message", channel.Id);
            var message = new StreamingRequestMessage
            {
                InputMessageData = _inputMessage,
                InputMessageReference = _metadata.Action.InputMessageReference.ToDto(),
                Route = new RouteMessage
                {
                    ActionReference = _metadata.Action.Reference.ToDto(),
                    Application = _metadata.Host.ToDto(),
                },
            };
            await channel.WriteMessage(message, cancellationToken).ConfigureAwait(false);

            // 3. Consumer sends subscription message to activate streaming
            Log.TraceFormat("Request {0}: waiting for subscription message", channel.Id);
            // The content of the subscription message is discarded; only its arrival is needed
            // before the reply is sent.
            await channel.ReadMessage<StreamingSubscriptionMessage>(cancellationToken).ConfigureAwait(false);

            Log.TraceFormat("Request {0}: sending subscription ready message", channel.Id);
            await channel.WriteMessage(new StreamingSubscriptionReadyMessage(), cancellationToken)
                .ConfigureAwait(false);

            Log.InfoFormat("Request {0}: streaming channel initialized", channel.Id);
        }

        private IObservable<byte[]> ObserveMessagesFromInitializedStreamingChannel(IMessagingChannel channel)
        {
            // Rx cancels the token passed here when the shared subscription is disposed. The
            // listener depends on that signal to recognise that everyone has unsubscribed.
            return Observable.Create<byte[]>(
                async (observer, cancellationToken) =>
                {
                    // HandleCompletedResult receives the listener's finished task, whether it
                    // succeeded, faulted or was canceled.
                    await Task.Factory
                        .ScheduleOnThreadPool(
                            () => ListenToStreamingChannel(channel, observer, cancellationToken), cancellationToken)
                        .SynchronouslyContinueWith(HandleCompletedResult)
                        .ConfigureAwait(false);
                });
        }

        private async Task ListenToStreamingChannel(
            IMessagingChannel channel, IObserver<byte[]> observer, CancellationToken cancellationToken)
        {
            var channelId = channel.Id;
            Log.InfoFormat("Request {0}: start listening to streaming channel", channelId);

            Exception exception;
            try
            {
                // * Wait for next items or completed message.
                for (;;)
                {
                    Log.TraceFormat("Request {0}: waiting for next item", channelId);
                    // Only these two message types are accepted at this point in the protocol.
                    var received = await channel.ReadMessage(
                        cancellationToken,
                        typeof(StreamingCompleteMessage),
                        typeof(StreamingDataMessage)).ConfigureAwait(false);

                    if (received is StreamingCompleteMessage)
                    {
                        Log.InfoFormat("Request {0}: streaming channel completed", channelId);
                        return;
                    }

                    Log.TraceFormat("Request {0}: handling the received item", channelId);
                    var response = (StreamingDataMessage)received;
                    var value = response.OutputMessageData;
                    // The processed acknowledgement is written only after OnNext returns, so the
                    // remote side is paced one item at a time by the consumer.
                    observer.OnNext(value);

                    Log.TraceFormat("Request {0}: sending data processed message", channelId);
                    var consumerObservedMessage = new StreamingDataProcessedMessage();
                    await channel.WriteMessage(consumerObservedMessage, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (RemoteProtocolException ex)
            {
                Log.InfoFormat(
                    "Request {0}: streaming failed because of exception on remote side: {1}",
                    channelId, ex.OriginalMessage.Reason);

                // A fault that came from the remote side is rethrown as is, and no fault message
                // is sent back for it.
                throw;
            }
            catch (Exception ex)
            {
                // The exception is stored so that the reply message can be written after the catch
                // block has ended.
                exception = ex.PreserveStackTrace();
            }

            // An OperationCanceledException counts as unsubscription only when this subscription's
            // own token was cancelled. Any other cancellation goes to the fault path below.
            if (exception is OperationCanceledException && cancellationToken.IsCancellationRequested)
            {
                try
                {
                    Log.InfoFormat(
                        "Request {0}: streaming cancelled because all the listeners unsubscribed. " +
                        "Sending dispose message.",
                        channelId);

                    StreamingDisposeMessage toSend = new StreamingDisposeMessage();
                    // CancellationToken.None is used because the subscription token is already
                    // cancelled and would stop this write.
                    await channel.WriteMessage(toSend, CancellationToken.None).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // If sending fails, it is only logged; the original cancellation is still
                    // rethrown below.
                    Log.ErrorFormat("Request {0}: exception while sending dispose message", ex, channelId);
                }

                throw exception;
            }

            try
            {
                Log.InfoFormat(
                    "Request {0}: exception happened during listening to streaming channel. Sending fault message.",
                    channelId);

                // The remote side receives the local exception's message and stack trace.
                FaultMessage toSend = new FaultMessage
                {
                    Reason = exception.Message,
                    StackTrace = exception.StackTrace,
                };
                await channel.WriteMessage(toSend, CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.WarnFormat("Request {0}: exception while sending fault message", ex, channelId);
            }
            
            // Local failures reach the observer wrapped, with the original exception as the inner
            // exception.
            throw new ProtocolException("Exception during listening to streaming channel", exception);
        }

        private void HandleCompletedResult(Task t)
        {
            _streamingCompleted.TryCompleteFromCompletedTaskWithBackgroundContinuations(t);
        }
    }
}
