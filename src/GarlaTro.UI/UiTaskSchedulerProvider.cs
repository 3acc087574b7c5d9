/*
 * Supplies a TaskScheduler bound to the running application's dispatcher thread as a prerequisite
 * value. The constructor either schedules creation of the scheduler on the dispatcher or fails the
 * result at once when no application is running. Every GetValueAsync returns the same task, so all
 * callers get the same scheduler or the same exception.
 */
namespace GarlaTro.UI
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    using GarlaTro.Contracts.Prerequisites;
    using GarlaTro.UI.Contracts.Application;

    using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

    internal sealed class UiTaskSchedulerProvider : IPrerequisiteProvider<TaskScheduler>
    {
        private readonly TaskCompletionSource<TaskScheduler> _taskCompletionSource = new TaskCompletionSource<TaskScheduler>();

        public UiTaskSchedulerProvider(IApplicationProxy applicationProxy)
        {
            if (applicationProxy.IsRunning)
            {
                // InitializeTaskScheduler must run on the dispatcher thread because it captures
                // that thread's id and its SynchronizationContext.Current. Send is the highest
                // dispatcher priority, so it runs ahead of other queued work.
                applicationProxy.Dispatcher.BeginInvoke(
                    (Action)this.InitializeTaskScheduler,
                    DispatcherPriority.Send);
            }
            else
            {
                _taskCompletionSource.SetException(
                    new InvalidOperationException(
                        "Application instance should be created before initializing main UI task scheduler."));
            }
        }

        public Task<TaskScheduler> GetValueAsync(IPrerequisite prerequisite)
        {
            // The prerequisite argument is ignored; the value depends only on the dispatcher setup
            // started in the constructor.
            return _taskCompletionSource.Task;
        }

        private void InitializeTaskScheduler()
        {
            try
            {
                var scheduler = new UiTaskScheduler(
                    Thread.CurrentThread.ManagedThreadId,
                    SynchronizationContext.Current);

                _taskCompletionSource.TrySetResult(scheduler);
            }
            catch (Exception ex)
            {
                // Any failure while building the scheduler is passed on to callers through the
                // shared task rather than being lost on the dispatcher.
                _taskCompletionSource.TrySetException(ex);
            }
        }
    }
}
