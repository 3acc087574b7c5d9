using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class EnumerableAsyncExtensions
    {
        /// <summary>
        /// Runs the body for every item with at most degreeOfParallelism bodies running at once;
        /// completes when all have finished, and faults with the bodies' failures.
        /// </summary>
        public static Task ForEachAsync<T>(this IEnumerable<T> source, int degreeOfParallelism, Func<T, Task> body, CancellationToken cancellationToken)
        {
            var queue = new ConcurrentQueue<T>(source);
            return Task.WhenAll(Enumerable.Range(0, degreeOfParallelism).Select(async _ =>
            {
                while (queue.TryDequeue(out var item))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await body(item).ConfigureAwait(false);
                }
            }));
        }
    }
}
