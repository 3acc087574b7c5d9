// Stand-in for Nito.AsyncEx v4's non-generic TaskCompletionSource and its TrySet*WithBackgroundContinuations extensions.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Nito.AsyncEx
{
    /// <summary>A completion source for a Task without result.</summary>
    public sealed class TaskCompletionSource
    {
        private readonly TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();

        public Task Task => _tcs.Task;

        public bool TrySetResult() => _tcs.TrySetResult(null);

        public bool TrySetException(IEnumerable<Exception> exceptions) => _tcs.TrySetException(exceptions);

        public bool TrySetCanceled() => _tcs.TrySetCanceled();
    }

    /// <summary>
    /// Completes a source on a thread-pool thread, so continuations that run synchronously run there
    /// and not on the caller's thread; returns once the source is set.
    /// </summary>
    public static class BackgroundContinuationExtensions
    {
        public static bool TrySetResultWithBackgroundContinuations<TResult>(this TaskCompletionSource<TResult> tcs, TResult result)
            => Task.Run(() => tcs.TrySetResult(result)).GetAwaiter().GetResult();

        public static bool TrySetCanceledWithBackgroundContinuations<TResult>(this TaskCompletionSource<TResult> tcs)
            => Task.Run(() => tcs.TrySetCanceled()).GetAwaiter().GetResult();

        public static bool TrySetExceptionWithBackgroundContinuations<TResult>(this TaskCompletionSource<TResult> tcs, Exception exception)
            => Task.Run(() => tcs.TrySetException(exception)).GetAwaiter().GetResult();

        public static bool TrySetCanceledWithBackgroundContinuations(this TaskCompletionSource tcs)
            => Task.Run(() => tcs.TrySetCanceled()).GetAwaiter().GetResult();

        public static bool TrySetExceptionWithBackgroundContinuations(this TaskCompletionSource tcs, IEnumerable<Exception> exceptions)
            => Task.Run(() => tcs.TrySetException(exceptions)).GetAwaiter().GetResult();
    }
}
