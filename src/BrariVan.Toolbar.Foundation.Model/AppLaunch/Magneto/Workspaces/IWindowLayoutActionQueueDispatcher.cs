using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Executes actions in a sequential queue.
    /// IMPORTANT! The service should be used soly to execute the layout view model
    /// and it should be thread-safe.
    /// </summary>
    public interface IWindowLayoutActionQueueDispatcher
    {
        /// <summary>
        /// Enqueues action for an exclusive execution.
        /// </summary>
        void AddActionToQueue(long version, Action action);
    }
}
