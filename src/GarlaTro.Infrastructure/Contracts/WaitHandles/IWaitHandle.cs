using System;

namespace GarlaTro.Infrastructure.Contracts.WaitHandles
{
    /// <summary>
    /// Represents wait handle.
    /// </summary>
    public interface IWaitHandle : IDisposable
    {
        /// <summary>
        /// Dispose the returned object to release the lock.
        /// </summary>
        IDisposable BeginLock();
    }
}
