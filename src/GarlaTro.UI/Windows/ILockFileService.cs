using BrariVan.Common;

namespace GarlaTro.UI.Windows
{
    using System;

    /// <summary>
    /// Locking machanism based available only accross located on the same machine. Uses lock files.
    /// </summary>
    internal interface ILockFileService
    {
        /// <summary>
        /// Gets a <see cref="IDisposable"/> token of lock or <value>null</value> provided no locking could be made.
        /// </summary>
        /// <param name="lockId">
        /// The unique identificator of lock.
        /// </param>
        /// <param name="lockToken">
        /// Disposable related to lock.
        /// </param>
        /// <returns>
        /// If lock succeeds.
        /// </returns>
        bool TryLock(string lockId, out IDisposable lockToken);

        /// <summary>
        /// Unlocks a lock.
        /// </summary>
        /// <param name="lockId">
        /// An identificator of lock to unlock.
        /// </param>
        /// <returns>
        /// If unlock succeeds.
        /// </returns>
        bool Unlock(string lockId);
    }
}
