/*
 * Exposes the multi-machine Synapse client as a send method and a cold observable of received
 * messages. Sending passes straight through to the lazily created client. Each subscription to
 * ReceiveMessages starts its own receive loop on the thread pool. The loop pushes every received
 * byte array to the observer, waits longer after each consecutive failure, and completes the
 * observer once disposal of the subscription cancels its token.
 */
namespace BrariVan.Toolbar.Foundation.Model.Synapse.MultiMachine
{
    using System;
    using System.Reactive.Linq;

    using global::Common.Logging;
    using DataAccess.SynapseMultiMachineService;
    using Foundation.Threading;

    internal sealed class MultiMachineInteropChannel : IMultiMachineInteropChannel
    {
        private static readonly ILog Log = LogManager.GetLogger<MultiMachineInteropChannel>();

        /// <summary>
        /// Backoff in milliseconds, indexed by consecutive failures minus one and capped at the
        /// last entry.
        /// </summary>
        private static readonly int[] DelayAfterExceptionMs =
        {
            0, 250, 500, 1000, 2000, 4000, 8000, 16000, 32000, 64000
        };

        /// <summary>
        /// The client is created on the first send or receive, not at construction.
        /// </summary>
        private readonly Lazy<IMultiMachineSynapseServiceClient> _multiMachineSynapseServiceClient;

        private readonly ITimedTaskFactory _timedTaskFactory;

        public MultiMachineInteropChannel(
            Lazy<IMultiMachineSynapseServiceClient> multiMachineSynapseServiceClient,
            ITimedTaskFactory timedTaskFactory)
        {
            _timedTaskFactory = timedTaskFactory;
            _multiMachineSynapseServiceClient = multiMachineSynapseServiceClient;
        }

        public async System.Threading.Tasks.Task<bool> TrySendMessage(
            string currentBrokerId,
            string remoteBrokerId,
            byte[] bytes)
        {
            return await _multiMachineSynapseServiceClient.Value.TrySendMessage(currentBrokerId, remoteBrokerId, bytes);
        }

        public IObservable<byte[]> ReceiveMessages()
        {
            return Observable.Create<byte[]>(observer =>
            {
                // One token source per subscription, so each subscriber's loop is cancelled
                // independently.
                var cancellationTokenSource = new System.Threading.CancellationTokenSource();
                TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
                {
                    Log.InfoFormat("Starting multi-machine message read loop");
                    var iteration = 0;
                    var exceptionsInRow = 0;

                    // Cancellation is checked between iterations; the delay and the receive call
                    // also take the token so they can end early.
                    while (!cancellationTokenSource.Token.IsCancellationRequested)
                    {
                        try
                        {
                            iteration++;
                            if (exceptionsInRow > 0)
                            {
                                // Example: the first failure gives index 0, so 0 ms; the third
                                // gives 500 ms; the tenth and any later one give min(n, 10) − 1 =
                                // 9, so 64000 ms.
                                var delayMs = DelayAfterExceptionMs[Math.Min(exceptionsInRow, DelayAfterExceptionMs.Length) - 1];
                                Log.InfoFormat("Waiting {0}ms before looping for the next message", delayMs);
                                await _timedTaskFactory.Delay(delayMs, cancellationTokenSource.Token);
                            }

                            var serializedResponse =
                                await _multiMachineSynapseServiceClient.Value.ReceiveMessage(cancellationTokenSource.Token);
                            Log.DebugFormat(
                                "Received multi-machine request {0} bytes on iteration #{1}",
                                serializedResponse.Length,
                                iteration);

                            // The counter resets only after OnNext returns, so an exception thrown
                            // by the observer is caught below and counts as a failure.
                            observer.OnNext(serializedResponse);
                            exceptionsInRow = 0;
                        }
                        catch (Exception ex)
                        {
                            // Any exception once cancellation is requested, including a cancelled
                            // delay or receive, ends the loop instead of being counted.
                            if (cancellationTokenSource.Token.IsCancellationRequested)
                            {
                                break;
                            }

                            exceptionsInRow++;
                            Log.ErrorFormat(
                                "Exception while receiving multi-machine message ({0} in row) on iteration #{1}",
                                ex,
                                exceptionsInRow,
                                iteration);
                        }
                    }

                    Log.InfoFormat("Multi-machine message receiving loop completed");
                    // The loop ends only through cancellation, and failures are never passed to
                    // OnError, so subscribers see only completion.
                    observer.OnCompleted();
                }, cancellationTokenSource.Token));

                // Disposing the subscription only signals cancellation; the loop completes the
                // observer on its own thread afterwards.
                return System.Reactive.Disposables.Disposable.Create(
                    () =>
                    {
                        Log.InfoFormat("Cancelling multi-machine message receiving loop");
                        cancellationTokenSource.Cancel();
                    });
            });
        }
    }
}
