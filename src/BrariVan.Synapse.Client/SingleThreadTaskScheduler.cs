/*
 * Task scheduler that runs each queued task in arrival order on one dedicated background thread,
 * which drains a BlockingCollection. Inline execution is always refused, so waiting on a task
 * never runs it on the waiting thread. Dispose stops new tasks; the thread finishes what is
 * already queued and exits, and later QueueTask calls throw from BlockingCollection.Add.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client
{
    public sealed class SingleThreadTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly Thread _mainThread;
        private readonly BlockingCollection<Task> _scheduledTasks = new BlockingCollection<Task>();

        public SingleThreadTaskScheduler(string threadName = null)
        {
            _mainThread = new Thread(Execute) {IsBackground = true};
            if (threadName != null)
            {
                _mainThread.Name = threadName;
            }
            _mainThread.Start();
        }

        public void Dispose()
        {
            _scheduledTasks.CompleteAdding();
        }

        protected override void QueueTask(Task task)
        {
            _scheduledTasks.Add(task);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return false;
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return _scheduledTasks.ToArray();
        }

        private void Execute()
        {
            foreach (Task task in _scheduledTasks.GetConsumingEnumerable())
            {
                TryExecuteTask(task);
            }
        }
    }
}
