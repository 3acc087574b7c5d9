using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Executes actions in a versioned queue.
    /// IMPORTANT! The service should be used soly to execute the layout view model
    /// and it should be thread-safe.
    /// </summary>
    public interface IVersionedActionQueueDispatcher
    {
        /// <summary>
        /// Enqueues action for an exclusive execution.
        /// </summary>
        void EnqueueAction(long version, Action action);
    }
}
