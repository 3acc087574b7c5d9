/*
 * Each extension method builds a new LockTracker over the given ReaderWriterLockSlim with the
 * matching LockMode (reader, writer or upgradable reader) and returns it as IDisposable; the lock
 * handling itself is left to LockTracker.
 */
using System;
using System.Threading;
using BrariVan.Common.Helpers;

namespace BrariVan.Common
{
    public static class ReadWriterLockExtensions
    {
        public static IDisposable CreateReaderLock(this ReaderWriterLockSlim readerWriterLockSlim)
        {
            return new LockTracker(readerWriterLockSlim, LockMode.Reader);
        }

        public static IDisposable CreateWriterLock(this ReaderWriterLockSlim readerWriterLockSlim)
        {
            return new LockTracker(readerWriterLockSlim, LockMode.Writer);
        }

        public static IDisposable CreateUpgradableLock(this ReaderWriterLockSlim readerWriterLockSlim)
        {
            return new LockTracker(readerWriterLockSlim, LockMode.UpgradableReader);
        }
    }
}
