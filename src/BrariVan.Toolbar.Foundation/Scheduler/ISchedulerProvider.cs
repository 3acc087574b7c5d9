/*
 * Exposes three System.Reactive schedulers, current-thread, immediate and thread-pool, behind one
 * injectable interface.
 */
using System.Reactive.Concurrency;

namespace BrariVan.Toolbar.Foundation.Scheduler
{
    public interface ISchedulerProvider
    {
        IScheduler CurrentThread { get; }
        IScheduler Immediate { get; }
        IScheduler ThreadPool { get; }
    }
}
