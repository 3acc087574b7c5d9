/*
 * Runs queued tasks one at a time, in queue order, on one dedicated background thread. That thread
 * drains a blocking collection until adding is completed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client {
    internal sealed class SingleThreadTaskScheduler : TaskScheduler, IDisposable {
        readonly BlockingCollection<Task> _scheduledTasks = new BlockingCollection<Task>();
        readonly Thread _mainThread;

        public SingleThreadTaskScheduler(string threadName = null) {
            // A background thread does not keep the process alive while the loop waits.
            _mainThread = new Thread(Execute) { IsBackground = true };
            if (threadName != null) {
                _mainThread.Name = threadName;
            }
            _mainThread.Start();
        }

        public void Dispose() {
            // Stops further adds. The worker runs the tasks still queued, then its loop ends. Any
            // later QueueTask throws.
            _scheduledTasks.CompleteAdding();
        }

        protected override void QueueTask(Task task) {
            _scheduledTasks.Add(task);
        }


        /// <summary>
        /// Refusing inlining keeps every task on the worker thread, even when it is waited on from
        /// another thread.
        /// </summary>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) {
            return false;
        }

        protected override IEnumerable<Task> GetScheduledTasks() {
            return _scheduledTasks.ToArray();
        }

        void Execute() {
            // Blocks while the queue is empty.
            foreach (var t in _scheduledTasks.GetConsumingEnumerable()) {
                TryExecuteTask(t);
            }
        }
    }
}
