using System;
using System.Threading;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    /// Removes <see cref="SynchronizationContext "/> of the current thread (for the <see cref="Task"/> "continuations")
    /// </summary>
    internal class NoSynchronizationContextBlock : IDisposable
    {
        readonly SynchronizationContext _synchronizationContext;

        /// <summary>
        /// Removes <see cref="SynchronizationContext "/> from the main thread (for the <see cref="Task"/> "continuations")
        /// </summary>
        public NoSynchronizationContextBlock()
        {
            // The context is kept so Dispose can put it back; with no current context, both steps
            // do nothing.
            _synchronizationContext = SynchronizationContext.Current;
            if (_synchronizationContext != null)
            {
                // While this block is active, awaits resume on the thread pool and not on the
                // original context.
                SynchronizationContext.SetSynchronizationContext(null);
            }
        }

        /// <summary>
        /// Revert back saved <see cref="SynchronizationContext "/>
        /// </summary>
        public void Dispose()
        {
            // The saved context is restored on whichever thread calls Dispose, so the block should
            // be disposed on the thread that created it.
            if (_synchronizationContext != null)
            {
                SynchronizationContext.SetSynchronizationContext(_synchronizationContext);
            }
        }
    }
}
