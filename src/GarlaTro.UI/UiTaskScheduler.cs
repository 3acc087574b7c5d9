/*
 * Schedules tasks onto one thread by posting them to that thread's SynchronizationContext. Inline
 * execution is allowed only when the caller is already on the recorded thread. The concurrency
 * level is reported as 1.
 */
namespace GarlaTro.UI
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    internal sealed class UiTaskScheduler : TaskScheduler
    {
        private readonly SendOrPostCallback _postCallback;

        private readonly SynchronizationContext _synchronizationContext;

        private readonly int _threadId;

        internal UiTaskScheduler(
            int threadId,
            SynchronizationContext synchronizationContext)
        {
            // The delegate is cached once so each Post reuses it instead of allocating a new
            // delegate from the method group.
            _postCallback = OnPostCallback;
            _threadId = threadId;
            _synchronizationContext = synchronizationContext;
        }

        public override int MaximumConcurrencyLevel
        {
            get { return 1; }
        }

        protected override void QueueTask(Task task)
        {
            // Post does not wait, so the task runs later, when the context's thread processes the
            // posted callback.
            _synchronizationContext.Post(_postCallback, task);
        }

        protected override bool TryExecuteTaskInline(
            Task task,
            bool taskWasPreviouslyQueued)
        {
            // Returning false from any other thread makes the TPL queue the task through QueueTask
            // instead of running it on the wrong thread.
            return _threadId == Thread.CurrentThread.ManagedThreadId
                && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return null;
        }

        private void OnPostCallback(object state)
        {
            this.TryExecuteTask((Task)state);
        }
    }
}
