namespace BrariVan.Synapse.Client
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Nito.AsyncEx;

    using JetBrains.Annotations;

    /// <summary>
    /// Extensions for promise producer consumer queues 
    /// </summary>
    internal static class AsyncProducerConsumerQueueExtensions
    {
        /// <summary>
        /// Dequeues the on new thread asynchronous.
        /// </summary>
        /// <typeparam name="T">The type in the queue</typeparam>
        /// <param name="queue">The queue (not <c>null</c>).</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task that potentially returns the element from the queue.</returns>
        /// <exception cref="System.ArgumentNullException">queue</exception>
        [NotNull]
        public static async Task<T> DequeueOnNewThreadAsync<T>(
            [NotNull] this AsyncProducerConsumerQueue<T> queue, 
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (queue == null)
            {
                throw new ArgumentNullException(nameof(queue));
            }

            // Cancellation or a queue that is complete and empty ends here with an exception
            // before the yield.
            var item = await queue.DequeueAsync(cancellationToken);

            // The yield makes the rest of the caller run as a new continuation, so code after the
            // await does not run inline on the thread that completed the dequeue.
            await TaskEx.Yield();
            
            return item;
        }
    }
}
