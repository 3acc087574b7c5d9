/*
 * Serves a streaming call of a locally hosted streaming implementation over a messaging channel.
 * After reading the request it runs a handshake: it sends a subscription message and reads a ready
 * message. It then looks up the implementation, invokes it to get an observable and subscribes to
 * it. The observer pushes each item, an error or completion into a small bounded AsyncCollection
 * of tasks. A separate consumer loop takes items out, sends each as a streaming data message and
 * waits for the invoker's processed or dispose reply. The subscription stays open until that
 * consumer loop has ended.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;
using JetBrains.Annotations;
using Nito.AsyncEx;
using Nito.AsyncEx.Synchronous;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class LocalStreamingInvocationHandler : MessagingHandlerBase<Unit>
    {
        #region Constants

        /// <summary>
        /// With capacity one, the observer's next add waits until the consumer has taken the
        /// previous item, which holds the observable back to the pace of the channel.
        /// </summary>
        private const int BufferSize = 1;

        #endregion


        #region Static Fields

        private static readonly ILog Log = LogManager.GetLogger<LocalStreamingInvocationHandler>();

        #endregion


        #region Fields

        private readonly IActionHost _actionHost;

        #endregion


        #region Constructors

        public LocalStreamingInvocationHandler(IActionHost actionHost)
        {
            _actionHost = actionHost;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Each callback runs its work on the thread pool and blocks the observable's thread with
        /// WaitAndUnwrapException until that work is done, so a full buffer slows the producer
        /// instead of queueing items without bound. Items are wrapped in completed tasks and an
        /// error in a faulted task, so the consumer meets the error when it awaits the item.
        /// </summary>
        private static IDisposable SubscribeToStreaming(Guid channelId, IObservable<byte[]> streaming, AsyncCollection<Task<byte[]>> producedItems)
        {
            return streaming.SubscribeSafe(Observer.Create<byte[]>(item =>
                                           {
                                               Task.Factory
                                                   .RunOnThreadPool(() =>
                                                                    {
                                                                        Log.TraceFormat("Request {0}: streaming implementation produced item", channelId);
                                                                        return producedItems.TryAddAsync(Task.Factory.CreateCompleted(item));
                                                                    })
                                                   .WaitAndUnwrapException();
                                           },
                                           exception =>
                                           {
                                               Task.Factory
                                                   .RunOnThreadPool(async () =>
                                                                    {
                                                                        Log.WarnFormat("Request {0}: streaming implementation completed with exception", channelId);

                                                                        await producedItems.TryAddAsync(Task.Factory.CreateFaulted<byte[]>(exception)).ConfigureAwait(false);
                                                                        // Completing after the faulted item means the
                                                                        // consumer stops taking once it has that item.
                                                                        producedItems.CompleteAdding();
                                                                    })
                                                   .WaitAndUnwrapException();
                                           },
                                           () =>
                                           {
                                               Task.Factory
                                                   .RunOnThreadPool(() =>
                                                                    {
                                                                        Log.InfoFormat("Request {0}: streaming implementation completed", channelId);

                                                                        // Completion of the observable closes the
                                                                        // collection; the consumer's take then reports no
                                                                        // item and its loop ends normally.
                                                                        producedItems.CompleteAdding();
                                                                    })
                                                   .WaitAndUnwrapException();
                                           }));
        }


        /// <summary>
        /// Each pass starts both a take from the collection and a read of the invoker's next
        /// message, then acts on whichever finishes first. When an item comes first it is sent and
        /// the pass then waits for the matching processed or dispose message. When a message comes
        /// first, no data is sent in that pass.
        /// </summary>
        private static async Task ConsumeProducedItems(IMessagingChannel channel,
                                                       AsyncCollection<Task<byte[]>> producedItems,
                                                       MessageReferenceMessage outputMessageReference,
                                                       CancellationToken cancellationToken)
        {
            var channelId = channel.Id;
            // Cancelled when the invoker sends a dispose message; joined with the caller's token,
            // it stops both the pending take and the pending read.
            var disposeCancellation = new CancellationTokenSource();
            var combinedCancellation = disposeCancellation.Token.Combine(cancellationToken);

            try
            {
                while (true)
                {
                    Log.TraceFormat("Request {0}: waiting for next produced item", channelId);

                    // SuppressUnhandledExceptions keeps a task that ends up cancelled or
                    // unobserved from raising an unobserved task exception.
                    var nextItemTask = producedItems.TryTakeAsync(combinedCancellation.Token).WithBackgroundContinuations().SuppressUnhandledExceptions();
                    Task<object> nextMessageTask = channel.ReadMessage(combinedCancellation.Token, typeof(StreamingDisposeMessage), typeof(StreamingDataProcessedMessage)).WithBackgroundContinuations().SuppressUnhandledExceptions();

                    bool isNextItemCompleted = await Task.WhenAny(nextMessageTask, nextItemTask).ConfigureAwait(false) == nextItemTask;
                    if (isNextItemCompleted)
                    {
                        // Verify the data is available
                        var nextItem = await nextItemTask.ConfigureAwait(false);
                        // A failed take means adding was completed and the buffer is empty, which
                        // is how completion of the observable reaches this loop.
                        if (!nextItem.Success)
                        {
                            // Sequence terminated successfully
                            break;
                        }

                        // Send to the invoker
                        var outputData = await nextItem.Item.ConfigureAwait(false);
                        // Awaiting the item above rethrows the implementation's exception for a
                        // faulted item; this check keeps a dispose or cancellation that came
                        // during that wait from sending more data.
                        combinedCancellation.Token.ThrowIfCancellationRequested();

                        Log.TraceFormat("Request {0}: sending produced item", channelId);

                        var streamingData = new StreamingDataMessage
                                            {
                                                OutputMessageData = outputData,
                                                OutputMessageReference = outputMessageReference
                                            };
                        await channel.WriteMessage(streamingData, combinedCancellation.Token).ConfigureAwait(false);
                    }

                    Log.TraceFormat("Request {0}: waiting for data processed message or dispose message", channelId);

                    // Message is for the enumerable (or maybe the invoker is requesting end of action)
                    if ((await nextMessageTask.ConfigureAwait(false)) is StreamingDisposeMessage)
                    {
                        Log.TraceFormat("Request {0}: dispose message received. Cancelling streaming.", channelId);
                        disposeCancellation.Cancel();
                    }
                    else
                    {
                        Log.TraceFormat("Request {0}: item processed response received", channelId);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // When the cancellation came from a dispose message, the method returns without
                // sending a completion message; otherwise execution carries on past the catch to
                // the completion message below.
                if (disposeCancellation.IsCancellationRequested)
                {
                    Log.InfoFormat("Request {0}: cancelled by the invoker", channelId);
                    return;
                }
            }
            finally
            {
                // Completing the collection on every exit makes later adds from the observer
                // return at once instead of waiting on a full buffer that nobody drains.
                producedItems.CompleteAdding();
            }

            // Sequence terminated successfully
            Log.InfoFormat("Request {0}: streaming sequence completed. Sending completed message.", channelId);

            var streamingCompleteMessage = new StreamingCompleteMessage();
            // Written with the caller's token alone, since the combined token may already be
            // cancelled here.
            await channel.WriteMessage(streamingCompleteMessage, cancellationToken).ConfigureAwait(false);
        }

        #endregion


        #region Override

        protected override ILog Logger
        {
            get { return Log; }
        }

        /// <summary>
        /// The order is fixed by the protocol: read the request, send the subscription message,
        /// receive the ready message, and only then invoke the implementation.
        /// </summary>
        protected override async Task<Unit> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var channelId = channel.Id;


            // Read streaming action request message
            Log.TraceFormat("Request {0}: reading request message", channelId);

            var streamingRequestMessage = await channel.ReadMessage<StreamingRequestMessage>(cancellationToken).ConfigureAwait(false);


            // Subscription message
            Log.TraceFormat("Request {0}: sending subscription message", channelId);

            var streamingSubscriptionMessage = new StreamingSubscriptionMessage();
            await channel.WriteMessage(streamingSubscriptionMessage, cancellationToken).ConfigureAwait(false);


            // Subscription ready message
            Log.TraceFormat("Request {0}: receiving ready message", channelId);

            // Only the arrival of the ready message matters; its content is not used.
            await channel.ReadMessage<StreamingSubscriptionReadyMessage>(cancellationToken).ConfigureAwait(false);


            // Get host action
            Log.TraceFormat("Request {0}: retrieving streaming implementation", channelId);

            // Get streaming implementation
            var actionReference = streamingRequestMessage.Route.ActionReference.FromDto();
            var action = _actionHost.GetStreaming(actionReference);


            // Streaming Loop

            Log.TraceFormat("Request {0}: starting consumer task", channelId);

            var producedItems = new AsyncCollection<Task<byte[]>>(BufferSize);
            // The consumer is scheduled before the producer subscribes, so items pushed during
            // Subscribe can be taken and the observer is not left waiting on the one-slot buffer.
            var consumerTask = Task.Factory.ScheduleOnThreadPool(() => ConsumeProducedItems(channel, producedItems, action.Metadata.OutputMessageReference.ToDto(), cancellationToken), cancellationToken);

            Log.TraceFormat("Request {0}: starting producer task", channelId);

            await Task.Factory
                      .ScheduleOnThreadPool(async () =>
                                            {
                                                // The subscription is kept in a SerialDisposable so
                                                // that leaving this block unsubscribes only after
                                                // the consumer has finished.
                                                using (var subscription = new SerialDisposable())
                                                {
                                                    try
                                                    {
                                                        Log.InfoFormat("Request {0}: invoking streaming implementation", channelId);

                                                        var context = new InvocationContext(streamingRequestMessage.Originator.FromDto());
                                                        var streaming = action.Invoke(streamingRequestMessage.InputMessageData, context);

                                                        Log.TraceFormat("Request {0}: subscribing to streaming implementation", channelId);

                                                        subscription.Disposable = SubscribeToStreaming(channelId, streaming, producedItems);
                                                    }
                                                    catch (Exception exception)
                                                    {
                                                        Log.WarnFormat("Request {0}: exception while subscribing to streaming implementation", channelId);
                                                        // An exception from Invoke or from subscribing
                                                        // becomes a faulted item, so the consumer raises it
                                                        // as it would an error from the observable; this
                                                        // synchronous add blocks while the buffer is full.
                                                        producedItems.TryAdd(Task.Factory.CreateFaulted<byte[]>(exception), cancellationToken);
                                                    }

                                                    // Awaiting the consumer here keeps the subscription
                                                    // alive for the whole stream, and an exception from
                                                    // the consumer leaves PerformCore through this
                                                    // await.
                                                    await consumerTask.ConfigureAwait(false);

                                                    Log.InfoFormat("Request {0}: unsubscribing from streaming implementation", channelId);
                                                }
                                            },
                                            cancellationToken)
                      .ConfigureAwait(false);

            return Unit.Default;
        }

        #endregion
    }
}
