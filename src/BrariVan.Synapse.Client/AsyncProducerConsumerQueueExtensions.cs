/*
 * Takes an item from an AsyncEx queue and then yields, so the caller's code after the await runs
 * as a freshly scheduled continuation instead of possibly inline where DequeueAsync completed; the
 * token only limits the wait for an item.
 */
using System.Threading;
using System.Threading.Tasks;

using Nito.AsyncEx;

namespace BrariVan.Synapse.Client
{
    public static class AsyncProducerConsumerQueueExtensions
    {
        public static async Task<T> DequeueOnNewThreadAsync<T>(this AsyncProducerConsumerQueue<T> queue,
                                                               CancellationToken cancellationToken = default(CancellationToken))
        {
            T item = await queue.DequeueAsync(cancellationToken);
            await Task.Yield();
            return item;
        }
    }
}
