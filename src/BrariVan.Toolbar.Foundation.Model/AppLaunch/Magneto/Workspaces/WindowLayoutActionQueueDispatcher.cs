/*
 * Takes layout actions through IWindowLayoutActionQueueDispatcher and forwards them to a
 * VersionedActionQueueDispatcher of its own. Each instance therefore keeps its own version
 * sequence, and its Dispose cancels only its own waiting versions.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    public class WindowLayoutActionQueueDispatcher : IWindowLayoutActionQueueDispatcher
    {
        private readonly VersionedActionQueueDispatcher _versionedActionQueueDispatcher;

        public WindowLayoutActionQueueDispatcher()
        {
            _versionedActionQueueDispatcher = new VersionedActionQueueDispatcher();
        }

        public void AddActionToQueue(long version, Action action)
        {
            _versionedActionQueueDispatcher.EnqueueAction(version, action);
        }

        public void Dispose()
        {
            _versionedActionQueueDispatcher.Dispose();
        }
    }
}
