/*
 * Enters a reader, writer or upgradeable-read lock on a ReaderWriterLockSlim when constructed and
 * exits the same mode on Dispose, so a using block scopes the lock. ReaderWriterLockSlim ties lock
 * ownership to the thread, so the tracker must be disposed once, on the thread that created it.
 */
using System;
using System.Threading;

namespace BrariVan.Common.Helpers
{
    class LockTracker : IDisposable
    {
        private readonly LockMode _lockMode;
        private readonly ReaderWriterLockSlim _readerWriterLockSlim;

        internal LockTracker(ReaderWriterLockSlim readerWriterLockSlim, LockMode lockMode)
        {
            _readerWriterLockSlim = readerWriterLockSlim;
            _lockMode = lockMode;

            // Any other LockMode value enters no lock, and Dispose then exits none.
            switch (lockMode)
            {
                case LockMode.Reader:
                    readerWriterLockSlim.EnterReadLock();
                    break;
                case LockMode.Writer:
                    readerWriterLockSlim.EnterWriteLock();
                    break;
                case LockMode.UpgradableReader:
                    readerWriterLockSlim.EnterUpgradeableReadLock();
                    break;
            }
        }

        public void Dispose()
        {
            switch (_lockMode)
            {
                case LockMode.Reader:
                    _readerWriterLockSlim.ExitReadLock();
                    break;
                case LockMode.Writer:
                    _readerWriterLockSlim.ExitWriteLock();
                    break;
                case LockMode.UpgradableReader:
                    _readerWriterLockSlim.ExitUpgradeableReadLock();
                    break;
            }
        }
    }
}
