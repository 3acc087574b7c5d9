using System;

namespace BrariVan.Toolbar.Foundation.Threading
{
    /// <summary>
    /// Guarding an action from re-entrance by other threads.
    /// </summary>
    public class ReentrancyGuard
    {
        /// <summary>
        /// Indicate an action is being invoked.
        /// </summary>
        private bool _processing;

        /// <summary>
        /// Access object for synchronization, as lock(this) is not reccomended.
        /// </summary>
        private readonly object _processingAccess = new object();

        /// <summary>
        /// Invoke an action if a new thread have requested it, otherwise skip.
        /// </summary>

        public void Guard(Action action)
        {
            // The flag is only checked and set under the lock, so two threads can never both pass
            // it.
            lock (_processingAccess)
            {
                if (_processing)
                {
                    // A call that arrives while the action runs is dropped, not queued.
                    return;
                }

                _processing = true;
            }

            // The flag is cleared in finally so an exception from the action does not block every
            // later call.
            try
            {
                action();
            }
            finally
            {
                lock (_processingAccess)
                {
                    _processing = false;
                }
            }
        }
    }
}
