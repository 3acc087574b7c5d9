using System;
using System.Threading;

namespace BrariVan.Toolbar.Foundation.Synchronization
{
    /// <summary>
    /// Helper extensions for ReaderWriterLockSlim.
    /// </summary>
    public static class ReaderWriterLockSlimExtensions
    {
        /// <summary>
        /// Gets an <see cref="IDisposable"/> object which holds the read lock.
        /// </summary>
        public static IDisposable GetReadLock(this ReaderWriterLockSlim lockSlim)
        {
            Argument.RequireNotNull(lockSlim, "lockSlim");

            // The lock is entered before the disposable exists, so disposing it always releases a
            // lock actually held.
            lockSlim.EnterReadLock();
            
            // Must be disposed on the thread that entered, as ReaderWriterLockSlim requires.
            return new ActionDisposable(lockSlim.ExitReadLock);
        }

        /// <summary>
        /// Gets an <see cref="IDisposable"/> object which holds the write lock.
        /// </summary>
        public static IDisposable GetWriteLock(this ReaderWriterLockSlim lockSlim)
        {
            Argument.RequireNotNull(lockSlim, "lockSlim");

            lockSlim.EnterWriteLock();

            return new ActionDisposable(lockSlim.ExitWriteLock);
        }

        /// <summary>
        /// Gets an <see cref="IDisposable"/> object which holds the upgradeable read lock.
        /// </summary>
        public static IDisposable GetUpgradeableReadLock(this ReaderWriterLockSlim lockSlim)
        {
            Argument.RequireNotNull(lockSlim, "lockSlim");

            // Only one thread can hold the upgradeable read lock at a time, though readers may
            // still enter.
            lockSlim.EnterUpgradeableReadLock();

            return new ActionDisposable(lockSlim.ExitUpgradeableReadLock);
        }
    }
}
