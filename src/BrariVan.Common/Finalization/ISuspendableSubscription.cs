namespace BrariVan.Common.Finalization
{
    using System;

    /// <summary>
    /// A subscription whose notifications can be held back for a while.
    /// </summary>
    public interface ISuspendableSubscription : IDisposable
    {
        /// <summary>
        /// Holds back the notifications until the returned object is disposed.
        /// </summary>
        IDisposable Suspend();
    }
}
