using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

using Common.Logging;

using JetBrains.Annotations;

using Nito.AsyncEx;
using Nito.AsyncEx.Synchronous;

using System.Reactive.Disposables;

namespace BrariVan.Synapse.Client {
    /// <summary>
    /// Simplifies Dispose implementation.
    /// Ensures that resources are disposed only once... if necessary (via <see cref="Interlocked"/>).
    /// Exclusively locks object on disposing to ensure it will not be disposed while some operation in progress.
    /// Stores disposable resources and disposes them on the disposing.
    /// </summary>

    internal class Disposer : IDisposable {
        /// <summary>
        /// A stack, so resources are disposed in reverse order of adding: the last one added is
        /// disposed first.
        /// </summary>
        readonly ConcurrentStack<IAsyncDisposable> _disposables;
        readonly Func<Task> _disposeCore;
        readonly AsyncReaderWriterLock _readerWriterLock;
        readonly TaskCompletionSource _disposed;
        readonly CancellationTokenSource _disposeCancellation;
        readonly string _objName;
        /// <summary>
        /// Goes above zero on the first DisposeAsync and never goes back down; ThrowIfDisposed
        /// reads it.
        /// </summary>
        int _disposeCalled = 0;

        static readonly ILog Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initializes a new instance of the <see cref="Disposer"/> class.
        /// </summary>
        /// <param name="obj">Disposable object</param>
        /// <param name="disposeCore">Performs disposal</param>
        public Disposer(object obj, Func<Task> disposeCore) {
            if (obj == null) {
                throw new ArgumentNullException("obj");
            }
            if (disposeCore == null) {
                throw new ArgumentNullException("disposeCore");
            }
            _disposables = new ConcurrentStack<IAsyncDisposable>();
            _readerWriterLock = new AsyncReaderWriterLock();
            _disposed = new TaskCompletionSource();
            _disposeCancellation = new CancellationTokenSource();

            _obj = obj;
            _objName = _obj.GetType().FullName;
            _disposeCore = disposeCore;
        }

        /// <summary>
        /// "Dispose" cancellation token. Canceled on disposal.
        /// </summary>
        [NotNull]
        public CancellationToken CancellationToken {
            get { return _disposeCancellation.Token; }
        }

        /// <summary>
        /// "Dispose" task. Completes on disposal.
        /// </summary>
        [NotNull]
        public Task Disposed {
            get { return _disposed.Task; }
        }

        /// <summary>
        /// Returns an exclusive lock for the operations with this object.
        /// Lock will throw <see cref="ObjectDisposedException"/> after disposal happened (similar to calling <see cref="ThrowIfDisposed"/>)
        /// <remarks>You should call <see cref="ThrowIfDisposed"/> if on some point you got lock, but failed somehow.</remarks>
        /// </summary>
        /// <param name="cancellationToken"></param>
        public IDisposable AccureDisposableLock(CancellationToken cancellationToken = default(CancellationToken)) {
            // Checked before and after taking the reader lock, because disposal can begin while
            // the caller waits for the lock.
            ThrowIfDisposed();
            var locker = _readerWriterLock.ReaderLock(cancellationToken);
            try {
                ThrowIfDisposed();
                // The reader lock is only released when the returned object is disposed; holding
                // it makes DisposeAsync wait at the writer lock.
                return Disposable.Create(() => locker.Dispose());
            } catch {
                locker.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns an exclusive lock for the operations with this objet
        /// </summary>
        /// <param name="cancellationToken"></param>
        public AwaitableDisposable<IDisposable> AccureDisposableLockAsync(CancellationToken cancellationToken = default(CancellationToken)) {
            return new AwaitableDisposable<IDisposable>(AccureDisposableLockInternalAsync(cancellationToken));
        }

        /// <summary>
        /// Adds disposable resource for disposing with this class
        /// </summary>
        /// <param name="disposable"></param>
        public void AddResource([NotNull] IAsyncDisposable asyncDisposable) {
            if (asyncDisposable == null) {
                throw new ArgumentNullException("asyncDisposable");
            }
            // A resource cannot be added once disposal has started, so it is never missed by the
            // disposal loop.
            using (AccureDisposableLock()) {
                _disposables.Push(asyncDisposable);
            }
        }

        /// <summary>
        /// Adds disposable resource for disposing with this class
        /// </summary>
        /// <param name="disposable"></param>
        public void AddResource([NotNull] IDisposable disposable) {
            if (disposable == null) {
                throw new ArgumentNullException("disposable");
            }
            AddResource(new PseudoAsyncDisposable(disposable));
        }

        private async Task<IDisposable> AccureDisposableLockInternalAsync(CancellationToken cancellationToken = default(CancellationToken)) {
            ThrowIfDisposed();
            IDisposable locker = await _readerWriterLock.ReaderLockAsync(cancellationToken);
            try {
                ThrowIfDisposed();
                return Disposable.Create(locker.Dispose);
            } catch {
                locker.Dispose();
                throw;
            }
        }


        private object _obj;
        /// <summary>
        /// Throws <see cref="ObjectDisposedException"/> if this method was already called at least once
        /// Intended mostly for synchronous methods corectness check and for internal purpose
        /// </summary>
        private void ThrowIfDisposed() {
            // True as soon as DisposeAsync is entered, even while earlier operations still hold
            // their locks.
            if (_disposeCalled > 0) {
                throw new ObjectDisposedException(_objName);
            }
        }

        /// <summary>
        /// Performs object disposal. Subsequent calls are ignored.
        /// Performs exclusive lock of the object, cancels "dispose" token, calls disposeCore callback, then disposes stored resources, then marks object disposed.
        /// </summary>
        /// <returns></returns>
        public async Task DisposeAsync() {
            // Only the first call does the work; later calls return at once without waiting for
            // that disposal to finish.
            if (Interlocked.Increment(ref _disposeCalled) > 1) {
                Log.DebugFormat("{0} was disposed more than 1 time", _objName);
            } else {
                using (_disposeCancellation) {
                    Log.TraceFormat("Dispose called for {0}. Waiting while all active calls will complete.", _objName);
                    // Cancelling before taking the writer lock lets operations that hold reader
                    // locks see the token and finish early instead of blocking disposal.
                    _disposeCancellation.Cancel();
                    // The writer lock waits until every reader lock has been released, so no
                    // operation is running during disposal.
                    using (IDisposable locker = await _readerWriterLock.WriterLockAsync()) {
                        try {
                            Log.TraceFormat("Disposing {0}", _objName);
                            // disposeCore runs before the stored resources, so it can still use
                            // them.
                            await _disposeCore();

                            IAsyncDisposable asyncDisposable;
                            while (_disposables.TryPop(out asyncDisposable)) {
                                await asyncDisposable.DisposeAsync();
                            }
                            Log.TraceFormat("{0} disposed", _objName);
                            _disposed.TrySetResult();
                        } finally {
                            // Disposed completes even when disposeCore or a resource throws, so
                            // code awaiting it is not left hanging; the exception still reaches
                            // the DisposeAsync caller.
                            if (_disposed.Task.Status != TaskStatus.RanToCompletion && _disposed.Task.Status != TaskStatus.Faulted) {
                                _disposed.TrySetResult();
                            }
                            _disposables.Clear();
                            _obj = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Performs sync dispose. For non-IDisposable objects that is NOT desirable in the general case.
        /// </summary>
        public void Dispose() {
            // Runs on the thread pool, so awaits inside DisposeAsync do not need the calling
            // thread's context; this avoids a deadlock while that thread blocks on the wait.
            Task.Factory.ScheduleOnThreadPool(() => DisposeAsync(), CancellationToken.None).WaitAndUnwrapException(CancellationToken.None);
        }
    }
}
