/*
 * Clears the current thread's SynchronizationContext until Dispose restores it. Because the
 * context is per-thread, Dispose must run on the same thread. A nested block captures null and
 * does nothing.
 */
using System;
using System.Threading;

namespace BrariVan.Synapse.Client
{
    public class NoSynchronizationContextBlock : IDisposable
    {
        private readonly SynchronizationContext _synchronizationContext;

        public NoSynchronizationContextBlock()
        {
            _synchronizationContext = SynchronizationContext.Current;
            if (_synchronizationContext != null)
            {
                SynchronizationContext.SetSynchronizationContext(null);
            }
        }

        public void Dispose()
        {
            if (_synchronizationContext != null)
            {
                SynchronizationContext.SetSynchronizationContext(_synchronizationContext);
            }
        }
    }
}
