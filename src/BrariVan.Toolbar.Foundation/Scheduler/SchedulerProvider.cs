using System.Reactive.Concurrency;

namespace BrariVan.Toolbar.Foundation.Scheduler
{
    /// <summary>
    /// Rx's own schedulers: the current thread's trampoline, immediate execution and the thread
    /// pool.
    /// </summary>
    [ManualRegistration]
    public class SchedulerProvider : ISchedulerProvider
    {
        public IScheduler CurrentThread => CurrentThreadScheduler.Instance;

        public IScheduler Immediate => ImmediateScheduler.Instance;

        public IScheduler ThreadPool => ThreadPoolScheduler.Instance;
    }
}
