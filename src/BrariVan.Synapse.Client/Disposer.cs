/*
 * Coordinates shutdown of an owning object with its in-flight operations and owned resources. Each
 * operation holds a reader lock from AccureDisposableLock or AccureDisposableLockAsync, which
 * throw ObjectDisposedException once disposal has begun. DisposeAsync cancels CancellationToken,
 * then takes the writer lock so it waits for every held reader lock to be released. It then runs
 * the dispose callback and disposes registered resources in reverse order of registration.
 * Disposed completes when that sequence ends, whether it succeeded or threw.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

using Common.Logging;

using Nito.AsyncEx;
using Nito.AsyncEx.Synchronous;

using JetBrains.Annotations;
using System.Reactive.Disposables;

namespace BrariVan.Synapse.Client
{
    public class Disposer : IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<Disposer>();
        private readonly ConcurrentStack<IAsyncDisposable> _disposables = new ConcurrentStack<IAsyncDisposable>();
        private readonly AsyncReaderWriterLock _readerWriterLock = new AsyncReaderWriterLock();
        private readonly TaskCompletionSource _disposed = new TaskCompletionSource();
        private readonly CancellationTokenSource _disposeCancellation = new CancellationTokenSource();

        private readonly Func<Task> _disposeCore;
        private readonly string _objName;
        /// <summary>
        /// Only the call that raises this from 0 to 1 disposes; any nonzero value makes
        /// ThrowIfDisposed throw.
        /// </summary>
        private int _disposeCalled;
        private object _obj;

        public Disposer(object obj)
            : this(obj, () => TaskConstants.Completed)
        {
        }

        public Disposer(object obj, Action disposeCore)
            : this(obj, () =>
                        {
                            disposeCore();
                            return TaskConstants.Completed;
                        })
        {
        }

        public Disposer(object obj, Func<Task> disposeCore)
        {
            _obj = obj;
            // The name is captured now because _obj is cleared at the end of disposal, while logs
            // and ObjectDisposedException still need it.
            _objName = _obj.GetType().FullName;
            _disposeCore = disposeCore;
        }

        public CancellationToken CancellationToken => _disposeCancellation.Token;

        public Task Disposed => _disposed.Task;

        /// <summary>
        /// Runs DisposeAsync on a pool thread and blocks until it finishes, rethrowing its original
        /// exception; starting on the pool keeps its awaits from needing a synchronization context
        /// this blocked caller may own.
        /// </summary>
        public void Dispose()
        {
            TaskFactoryExtensions.ScheduleOnThreadPool(Task.Factory,
                                                       () => DisposeAsync(),
                                                       CancellationToken.None)
                                 .WaitAndUnwrapException(CancellationToken.None);
        }

        public async Task DisposeAsync()
        {
            // Later calls return at once, without waiting for the first disposal to finish.
            if (Interlocked.Increment(ref _disposeCalled) > 1)
            {
                Log.DebugFormat("{0} was disposed more than 1 time", _objName);
                return;
            }

            using (_disposeCancellation)
            {
                Log.TraceFormat("Dispose called for {0}. Waiting while all active calls will complete.", _objName);
                // Canceling before requesting the writer lock tells operations that hold reader
                // locks and watch CancellationToken to finish, so the wait below can end.
                _disposeCancellation.Cancel();

                using (await _readerWriterLock.WriterLockAsync())
                {
                    try
                    {
                        Log.TraceFormat("Disposing {0}", _objName);

                        await _disposeCore();

                        // Popping is last-in-first-out, so resources go in reverse order of
                        // AddResource; if one throws, the rest are skipped here and then cleared
                        // in finally.
                        IAsyncDisposable disposable;
                        while (_disposables.TryPop(out disposable))
                        {
                            await disposable.DisposeAsync();
                        }
                        Log.TraceFormat("{0} disposed", _objName);
                        _disposed.TrySetResult();
                    }
                    finally
                    {
                        // Runs even when the callback or a resource threw, so Disposed always
                        // completes while the exception still reaches the caller.
                        _disposed.TrySetResult();
                        _disposables.Clear();
                        _obj = null;
                    }
                }
            }
        }

        public IDisposable AccureDisposableLock(CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfDisposed();

            IDisposable locker = _readerWriterLock.ReaderLock(cancellationToken);
            try
            {
                // Rechecked after acquiring the lock because disposal may have started during the
                // wait; the catch then releases the reader lock before rethrowing.
                ThrowIfDisposed();

                // Rx's Disposable.Create runs its action only on the first Dispose, so a doubly
                // disposed handle releases the lock once.
                return Disposable.Create(() => locker.Dispose());
            }
            catch
            {
                locker.Dispose();
                throw;
            }
        }

        public AwaitableDisposable<IDisposable> AccureDisposableLockAsync(
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return new AwaitableDisposable<IDisposable>(AccureDisposableLockInternalAsync(cancellationToken));
        }

        private async Task<IDisposable> AccureDisposableLockInternalAsync(
            CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfDisposed();

            IDisposable locker = await _readerWriterLock.ReaderLockAsync(cancellationToken);
            try
            {
                ThrowIfDisposed();

                return Disposable.Create(() => locker.Dispose());
            }
            catch
            {
                locker.Dispose();
                throw;
            }
        }

        public void AddResource(IAsyncDisposable asyncDisposable)
        {
            // The reader lock keeps this push from overlapping the drain in DisposeAsync; after
            // disposal has begun this throws and the resource is neither registered nor disposed
            // here.
            using (AccureDisposableLock())
            {
                _disposables.Push(asyncDisposable);
            }
        }

        public void AddResource(IDisposable disposable)
        {
            using (AccureDisposableLock())
            {
                _disposables.Push(new PseudoAsyncDisposable(disposable));
            }
        }

        private void ThrowIfDisposed()
        {
            if (_disposeCalled > 0)
            {
                throw new ObjectDisposedException(_objName);
            }
        }
    }
}
