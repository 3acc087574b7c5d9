// Stand-in for Nito.AsyncEx v4's AsyncCollection<T>.TryAdd/TryAddAsync/TryTakeAsync, handed on to the
// served v5 AsyncCollection<T> (whose Add/AddAsync/TakeAsync throw InvalidOperationException where v4
// answered false).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Nito.AsyncEx
{
    /// <summary>v4's AsyncCollection&lt;T&gt;.TakeResult: Success is false once the collection is completed and empty.</summary>
    public sealed class AsyncCollectionTakeResult<T>
    {
        internal AsyncCollectionTakeResult(bool success, T item)
        {
            Success = success;
            Item = item;
        }

        public bool Success { get; }

        public T Item { get; }
    }

    public static class AsyncCollectionExtensions
    {
        public static bool TryAdd<T>(this AsyncCollection<T> collection, T item, CancellationToken cancellationToken)
        {
            try
            {
                collection.Add(item, cancellationToken);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public static async Task<bool> TryAddAsync<T>(this AsyncCollection<T> collection, T item, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                await collection.AddAsync(item, cancellationToken).ConfigureAwait(false);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public static async Task<AsyncCollectionTakeResult<T>> TryTakeAsync<T>(this AsyncCollection<T> collection, CancellationToken cancellationToken)
        {
            try
            {
                return new AsyncCollectionTakeResult<T>(true, await collection.TakeAsync(cancellationToken).ConfigureAwait(false));
            }
            catch (InvalidOperationException)
            {
                return new AsyncCollectionTakeResult<T>(false, default(T));
            }
        }
    }
}
