using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

using Nito.AsyncEx;

namespace BrariVan.Synapse.Client
{
    internal static class AsyncProducerConsumerQueueExtensions
    {
        /// <summary>
        /// Dequeues element to the new thread
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="queue"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static async Task<T> DequeueOnNewThreadAsync<T>([NotNull] this AsyncProducerConsumerQueue<T> queue, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The element is taken first, so cancellation only affects the wait, never an element
            // that was already dequeued.
            T element = await queue.DequeueAsync(cancellationToken);
            // Yield moves the rest of the caller's code off the thread that completed the dequeue,
            // so a slow consumer does not hold up that thread.
            await TaskEx.Yield();
            return element;
        }
    }
}
