/*
 * Base class that disposes once and lets derived classes guard their work against disposal.
 * Dispose runs under a write lock: it sets _disposed, calls DisposeCore, and then disposes
 * Anchors. AccureDisposableLock holds a read lock until the caller disposes the returned handle,
 * so Dispose waits for those holders to finish.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Threading;

using Common.Logging;

using JetBrains.Annotations;

namespace BrariVan.Synapse.Messaging.Server.Utility
{
    internal class DisposableObject : IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger<DisposableObject>();

        [NotNull]
        private readonly CompositeDisposable _anchors = new CompositeDisposable();

        /// <summary>
        /// Recursion is allowed, so DisposeCore may read IsDisposed while Dispose already holds the
        /// write lock.
        /// </summary>
        [NotNull]
        private readonly ReaderWriterLockSlim _readerWriterLockSlim = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        private bool _disposed;

        /// <summary>
        /// Disposed after DisposeCore, so a subclass can still use these resources while it cleans
        /// up.
        /// </summary>
        protected CompositeDisposable Anchors => _anchors;

        protected bool IsDisposed
        {
            get
            {
                _readerWriterLockSlim.EnterReadLock();
                try
                {
                    return _disposed;
                }
                finally
                {
                    _readerWriterLockSlim.ExitReadLock();
                }
            }
        }

        public void Dispose()
        {
            _readerWriterLockSlim.EnterWriteLock();
            try
            {
                // A second call logs a warning and returns, so DisposeCore runs at most once.
                if (_disposed)
                {
                    Logger.WarnFormat("{0} was disposed more than 1 time", GetType().FullName);
                    return;
                }

                Logger.Debug("Disposing " + GetType().FullName);
                _disposed = true;

                DisposeCore();

                Anchors.Dispose();

                Logger.DebugFormat("{0} disposed", GetType().FullName);
            }
            finally
            {
                _readerWriterLockSlim.ExitWriteLock();
            }
        }

        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Reviewed. Suppression is OK here.")]
        [NotNull]
        [MustUseReturnValue]
        protected IDisposable AccureDisposableLock()
        {
            _readerWriterLockSlim.EnterReadLock();
            if (_disposed)
            {
                try
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }
                finally
                {
                    // Releases the read lock before the exception leaves, because no handle is
                    // returned to release it later.
                    _readerWriterLockSlim.ExitReadLock();
                }
            }
            else
            {
                return Disposable.Create(() => _readerWriterLockSlim.ExitReadLock());
            }
        }

        protected virtual void DisposeCore()
        {
        }
    }
}
