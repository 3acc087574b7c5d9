/*
 * Disposable tracker that awaits tracked thread-pool tasks, with an optional time limit.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation
{
    public interface ITaskTracker : IDisposable
    {
        Task WhenAllThreadPoolTasks(TimeSpan? timeSpan = null);
    }
}
