/*
 * Invokes a remote streaming action and exposes its results as an observable of raw byte items.
 * PerformCore first runs a fixed opening exchange on the channel, then returns a published
 * observable whose subscription starts a loop on the thread pool that reads data items, pushes
 * each one to the observer and acknowledges it, until a completion message arrives. The loop's
 * outcome, or a base completion that was cancelled or faulted, settles a private completion
 * source, and Completion reports that source rather than the base task. Cancellation is answered
 * with a dispose message and other local failures with a fault message, while remote faults are
 * only logged and rethrown.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Protocol.Internal;
using BrariVan.Synapse.Messaging.ProtocolV1;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class RemoteStreamingActionInvocationHandler : MessagingHandlerBase<IObservable<byte[]>>
    {
        private static readonly ILog Log = LogManager.GetLogger<RemoteStreamingActionInvocationHandler>();

        /// <summary>
        /// Settled from two places: the listening loop and the constructor's continuation on
        /// base.Completion.
        /// </summary>
        private readonly TaskCompletionSource _streamingCompleted = new TaskCompletionSource();
        private readonly RemoteActionMetadata _metadata;
        private readonly byte[] _inputMessage;
        
        public RemoteStreamingActionInvocationHandler(RemoteActionMetadata metadata, byte[] inputMessage)
        {
            _metadata = metadata;
            _inputMessage = inputMessage;

            base.Completion.SynchronouslyContinueWith(t =>
                                                   {
                                                       // A successful base completion is not forwarded, so
                                                       // Completion stays pending until the listening loop
                                                       // ends; only cancellation or failure of
                                                       // base.Completion settles it here.
                                                       if (t.IsCanceled || t.IsFaulted)
                                                       {
                                                           _streamingCompleted.TryCompleteFromCompletedTaskWithBackgroundContinuations(t);
                                                       }
                                                   })
                      .IgnoreContinuation();
        }

        public override Task Completion => _streamingCompleted.Task;

        protected override ILog Logger => Log;

        protected override async Task<IObservable<byte[]>> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken)
        {
            await InitializeStreamingChannel(channel, cancellationToken);

            // Publish makes all subscribers share one source subscription, so the channel is read
            // by a single loop however many observers attach.
            return ObserveMessagesFromInitializedStreamingChannel(channel)
                   .Publish()
                   .RefCountConnectOnce();
        }

        /// <summary>
        /// The request, the wait for the remote subscription message and the ready reply run in
        /// this order, each awaited before the next, and data is read only after all three.
        /// </summary>
        private async Task InitializeStreamingChannel(IMessagingChannel channel, CancellationToken cancellationToken)
        {
            Log.InfoFormat("Request {0} initializing streaming channel", channel.Id);
            
            Log.TraceFormat("Request {0}: sending invocation request message", channel.Id);
            var requestMessage = new StreamingRequestMessage
                                 {
                                     InputMessageData = _inputMessage,
                                     InputMessageReference = _metadata.Action.InputMessageReference.ToDto(),
                                     Route = new RouteMessage
                                             {
                                                 ActionReference = _metadata.Action.Reference.ToDto(),
                                                 Application = _metadata.Host.ToDto()
                                             }
                                 };

            await channel.WriteMessage(requestMessage, cancellationToken);
            
            Log.TraceFormat("Request {0}: waiting for subscription message", channel.Id);

            await channel.ReadMessage<StreamingSubscriptionMessage>(cancellationToken);

            Log.TraceFormat("Request {0}: sending subscription ready message", channel.Id);

            await channel.WriteMessage(new StreamingSubscriptionReadyMessage(), cancellationToken);
            
            Log.InfoFormat("Request {0}: streaming channel initialized", channel.Id);
        }

        private IObservable<byte[]> ObserveMessagesFromInitializedStreamingChannel(IMessagingChannel channel)
        {
            // Rx cancels the token passed to this async overload when the subscription is
            // disposed, and the loop treats that as all listeners having unsubscribed.
            return Observable.Create<byte[]>(async (observer, cancellationToken) =>
                                             {
                                                 // However the loop task ends, whether it completes,
                                                 // faults or is cancelled, its outcome is passed to
                                                 // the private completion source that Completion
                                                 // reports.
                                                 await Task.Factory.ScheduleOnThreadPool(
                                                                       () => ListenToStreamingChannel(channel, observer, cancellationToken), 
                                                                       cancellationToken)
                                                           .SynchronouslyContinueWith(t => _streamingCompleted.TryCompleteFromCompletedTaskWithBackgroundContinuations(t));
                                             });
        }

        private async Task ListenToStreamingChannel(IMessagingChannel channel, IObserver<byte[]> observer, CancellationToken cancellationToken)
        {
            var channelId = channel.Id;
            Log.InfoFormat("Request {0}: start listening to streaming channel", channelId);
            try
            {
                while (true)
                {
                    Log.TraceFormat("Request {0}: waiting for next item", channelId);
                    var message = await channel.ReadMessage(cancellationToken, typeof(StreamingCompleteMessage), typeof(StreamingDataMessage));

                    if (message is StreamingCompleteMessage)
                    {
                        Log.InfoFormat("Request {0}: streaming channel completed", channelId);
                        return;
                    }

                    Log.TraceFormat("Request {0}: handling the received item", channelId);
                    var dataMessage = (StreamingDataMessage)message;

                    // If the observer's OnNext throws, the exception goes to the general catch
                    // below, so a fault message is sent back and the exception is wrapped in a
                    // ProtocolException.
                    observer.OnNext(dataMessage.OutputMessageData);

                    Log.TraceFormat("Request {0}: sending data processed message", channelId);
                    // The loop reads the next item only after this acknowledgement has been
                    // written.
                    await channel.WriteMessage(new StreamingDataProcessedMessage(), cancellationToken);
                }
            }
            catch (RemoteProtocolException ex)
            {
                // A fault reported by the remote side is logged and rethrown as it is, with
                // nothing sent back, and this catch comes first so the general handler never sees
                // it.
                Log.InfoFormat("Request {0}: streaming failed because of exception on remote side: {1}", channelId, ex.OriginalMessage.Reason);
                throw;
            }
            catch (Exception caughtException)
            {
                var exception = caughtException.PreserveStackTrace();

                // Cancellation counts as an unsubscribe only when this loop's token was cancelled;
                // an OperationCanceledException raised while the token is not cancelled takes the
                // fault path instead.
                if (exception is OperationCanceledException && cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        Log.InfoFormat("Request {0}: streaming cancelled because all the listeners unsubscribed. Sending dispose message.", channelId);
                        // CancellationToken.None is passed because the loop token is already
                        // cancelled and could abort this last write at once.
                        await channel.WriteMessage(new StreamingDisposeMessage(), CancellationToken.None);
                    }
                    catch (Exception disposeException)
                    {
                        Log.ErrorFormat("Request {0}: exception while sending dispose message", disposeException, channelId);
                    }
                    throw exception;
                }

                try
                {
                    Log.InfoFormat("Request {0}: exception happened during listening to streaming channel. Sending fault message.", channelId);
                    var fault = new FaultMessage
                                {
                                    Reason = exception.Message,
                                    StackTrace = exception.StackTrace
                                };

                    // Sent with no token for the same reason; if this write fails, a warning is
                    // logged and the original exception is still wrapped and thrown.
                    await channel.WriteMessage(fault, CancellationToken.None);
                }
                catch (Exception faultException)
                {
                    Logger.WarnFormat("Request {0}: exception while sending fault message", faultException, channelId);
                }
                throw new ProtocolException("Exception during listening to streaming channel", exception);
            }
        }
    }
}
