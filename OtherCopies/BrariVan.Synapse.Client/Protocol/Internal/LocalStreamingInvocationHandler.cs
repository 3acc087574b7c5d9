using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using JetBrains.Annotations;
using Nito.AsyncEx;
using Nito.AsyncEx.Synchronous;
using BrariVan.Synapse.Messaging.ProtocolV1;
using BrariVan.Synapse.Model.Dto;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    /// <summary>
    /// Performs an streaming action invocation for a local action.
    /// Reads the request message from a channel, invokes the action, and writes the response to the same channel.
    /// </summary>
    internal sealed class LocalStreamingInvocationHandler : MessagingHandlerBase<Unit>
    {
        [NotNull]
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// With a capacity of 1, the producer can have one item queued while the consumer waits for
        /// the caller to confirm the previous one.
        /// </summary>
        private const int BufferSize = 1;      // allowing action producer to read ahead by 1 item

        private readonly IActionHost _actionHost;

        public LocalStreamingInvocationHandler(IActionHost actionHost)
        {
            _actionHost = actionHost;
        }

        protected override ILog Logger
        {
            get { return Log; }
        }

        protected override async Task<Unit> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var channelId = channel.Id;


            // Receive the request message
            Log.TraceFormat("Request {0}: reading request message", channelId);
            // The order is fixed: request, subscription, then ready. Only after that is the action
            // invoked, so the caller is listening before any data is written.
            var streamingRequestMessage = await channel.ReadMessage<StreamingRequestMessage>(cancellationToken).ConfigureAwait(false);

            // Send the subscription message
            Log.TraceFormat("Request {0}: sending subscription message", channelId);
            var streamingSubscriptionMessage = new StreamingSubscriptionMessage
            {
            };
            await channel.WriteMessage(streamingSubscriptionMessage, cancellationToken).ConfigureAwait(false);

            // Wait for the ready message
            Log.TraceFormat("Request {0}: receiving ready message", channelId);
            await channel.ReadMessage<StreamingSubscriptionReadyMessage>(cancellationToken).ConfigureAwait(false);


            // Get the streaming implementation from the local action host
            Log.TraceFormat("Request {0}: retrieving streaming implementation", channelId);
            var actionReference = streamingRequestMessage.Route.ActionReference.FromDto();
            var streaming = _actionHost.GetStreaming(actionReference);

            // Use a bounded buffer to allow the streaming producer to read ahead while this action waits for responses
            var producedItems = new AsyncCollection<Task<byte[]>>(BufferSize);

            // Start a consumer task that processes items from producedItems and sends the results
            Log.TraceFormat("Request {0}: starting consumer task", channelId);

            var consumerTask = Task.Factory.ScheduleOnThreadPool(
                () => ConsumeProducedItems(channel, producedItems, streaming.Metadata.OutputMessageReference.ToDto(), cancellationToken),
                cancellationToken);

            // Start the producer task that feeds producedItems
            Log.TraceFormat("Request {0}: starting producer task", channelId);
            // Awaiting the producer, which itself awaits the consumer, makes PerformCore finish
            // only after the completion message or the cancellation.
            await Task.Factory.ScheduleOnThreadPool(async () =>
            {
                // Subscribe to the streaming observable, feeding produced items into producedItems.
                using (var subscription = new SerialDisposable())
                {
                    try
                    {
                        Log.InfoFormat("Request {0}: invoking streaming implementation", channelId);
                        var invocationContext = new InvocationContext(streamingRequestMessage.Originator.FromDto());
                        var inputMessageData = streamingRequestMessage.InputMessageData;
                        var produced = streaming.Invoke(inputMessageData, invocationContext);
                        Log.TraceFormat("Request {0}: subscribing to streaming implementation", channelId);
                        subscription.Disposable = SubscribeToStreaming(channelId, produced, producedItems);
                    }
                    catch (Exception ex)
                    {
                        Log.WarnFormat("Request {0}: exception while subscribing to streaming implementation", channelId);
                        // Errors from Invoke or Subscribe reach the consumer the same way as a
                        // stream fault. Adding is not closed here, so the consumer ends only on
                        // that fault or on cancellation.
                        producedItems.TryAdd(Task.Factory.CreateFaulted<byte[]>(ex), cancellationToken);
                    }

                    // Wait until the consumer task has handled all produced items or the cancellation token is requested.
                    await consumerTask.ConfigureAwait(false);

                    Log.InfoFormat("Request {0}: unsubscribing from streaming implementation", channelId);
                }

            }, cancellationToken).ConfigureAwait(false);

            return Unit.Default;
        }


        private static IDisposable SubscribeToStreaming(Guid channelId, IObservable<byte[]> streaming, AsyncCollection<Task<byte[]>> producedItems)
        {
            // Each callback blocks until its add finishes. A full buffer therefore holds up the
            // observable's own thread, which is the backpressure that keeps read-ahead to one
            // item.
            return streaming.SubscribeSafe(Observer.Create<byte[]>(
                item => Task.Factory.RunOnThreadPool(async () =>
                {
                    Log.TraceFormat("Request {0}: streaming implementation produced item", channelId);
                    await producedItems.TryAddAsync(Task.Factory.CreateCompleted(item));
                }).WaitAndUnwrapException(),
                ex => Task.Factory.RunOnThreadPool(async () =>
                {
                    Log.WarnFormat("Request {0}: streaming implementation completed with exception", channelId);
                    // The fault is queued as an item so the consumer rethrows it in order after
                    // any items already buffered. Adding is then closed so nothing follows it.
                    await producedItems.TryAddAsync(Task.Factory.CreateFaulted<byte[]>(ex));
                    producedItems.CompleteAdding();
                }).WaitAndUnwrapException(),
                () => Task.Factory.RunOnThreadPool(() =>
                {
                    Log.InfoFormat("Request {0}: streaming implementation completed", channelId);
                    producedItems.CompleteAdding();
                }).WaitAndUnwrapException()));
        }

        // Continually reads from producedItems, writing the results to the channel.
        // Also continually watches for a StreamingDataProcessedMessage.
        // Terminates when either producedItems completes or a StreamingDataProcessedMessage is read.
        private static async Task ConsumeProducedItems(IMessagingChannel channel, AsyncCollection<Task<byte[]>> producedItems, MessageReferenceMessage outputMessageReference, CancellationToken cancellationToken)
        {
            var channelId = channel.Id;
            // Allow this method to cancel if a disposing message is received.
            var disposingCancellationTokenSource = new CancellationTokenSource();
            // The combined token lets a dispose message stop the take and the read without
            // cancelling the outer token. The outer token is still used for the final completion
            // message.
            var localCancellationToken = CancellationTokenExtensions.Combine(disposingCancellationTokenSource.Token, cancellationToken);

            // Loop until either we run out of produced items or a disposing message is received.
            try
            {
                // Each pass starts a fresh take and a fresh read of the caller's next message, so
                // one item goes out per confirmation. A dispose message cancels the local token,
                // which makes the next wait throw, and the loop then ends in the catch below.
                while (true)
                {
                    Log.TraceFormat("Request {0}: waiting for next produced item", channelId);
                    var takeTask = producedItems.TryTakeAsync(localCancellationToken.Token)
                        .WithBackgroundContinuations().SuppressUnhandledExceptions();
                    var watchTask =
                        channel.ReadMessage(localCancellationToken.Token, typeof (StreamingDisposeMessage),
                            typeof (StreamingDataProcessedMessage))
                            .WithBackgroundContinuations().SuppressUnhandledExceptions();
                    // Whichever finishes first decides the pass. If the read wins, no item is
                    // sent, and the message is still handled below.
                    var completedTask = await TaskEx.WhenAny(watchTask, takeTask).ConfigureAwait(false);

                    if (completedTask == takeTask)
                    {
                        // Check for no more produced items
                        var takenTask = await takeTask.ConfigureAwait(false);
                        // Success is false once CompleteAdding has been called and the collection
                        // is drained. That is the normal end of the stream.
                        if (!takenTask.Success) //No more produced items
                            break;

                        // Awaiting a faulted item rethrows the action's exception here. It is not
                        // an OperationCanceledException, so it leaves this method without a
                        // completion message.
                        var outputMessageData = await takenTask.Item.ConfigureAwait(false);

                        // Check for cancellation
                        localCancellationToken.Token.ThrowIfCancellationRequested();

                        // Send the produced item
                        Log.TraceFormat("Request {0}: sending produced item", channelId);
                        var streamingDataMessage = new StreamingDataMessage
                        {
                            OutputMessageData = outputMessageData,
                            OutputMessageReference = outputMessageReference
                        };
                        await channel.WriteMessage(streamingDataMessage, localCancellationToken.Token).ConfigureAwait(false);
                    }

                    // Wait until the client confirms processing of the data or a dispose message
                    Log.TraceFormat("Request {0}: waiting for data processed message or dispose message", channelId);
                    // When the take won, this waits for the confirmation of the item just written.
                    // Sending the next item only after it arrives is what gives the one-at-a-time
                    // pacing.
                    var watchedMessage = await watchTask.ConfigureAwait(false);
                    if (watchedMessage is StreamingDisposeMessage)
                    {
                        Log.TraceFormat("Request {0}: dispose message received. Cancelling streaming.", channelId);
                        disposingCancellationTokenSource.Cancel();
                    }
                    else
                    {
                        Log.TraceFormat("Request {0}: item processed response received", channelId);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Check for normal termination
                if (disposingCancellationTokenSource.IsCancellationRequested)
                {
                    Log.InfoFormat("Request {0}: cancelled by the invoker", channelId);
                    return;
                }
            }
            finally
            {
                producedItems.CompleteAdding();
            }

            Log.InfoFormat("Request {0}: streaming sequence completed. Sending completed message.", channelId);
            var streamingCompleteMessage = new StreamingCompleteMessage();
            await channel.WriteMessage(streamingCompleteMessage, cancellationToken).ConfigureAwait(false);
        }
    }
}
