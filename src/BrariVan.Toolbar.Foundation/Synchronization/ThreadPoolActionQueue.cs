/*
 * Runs posted actions one at a time, in posting order, on the thread pool, with at most one
 * Consume loop active per queue. Post enqueues under the queue lock and starts a consumer only
 * when none is flagged as running. Consume clears that flag under the same lock once it finds the
 * queue empty, so each posted action is either taken by the running loop or starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Synchronization
{
    /// <summary>
    /// Executes posted actions sequentially on threadpool.
    /// </summary>
    public sealed class ThreadPoolActionQueue
    {
        private static readonly ILog Log = LogManager.GetLogger<ThreadPoolActionQueue>(); 

        private readonly Queue<Func<Task>> _queue = new Queue<Func<Task>>();
        private bool _consumerIsWorking;

        /// <summary>
        /// Posts an action to the queue.
        /// </summary>
        public void Post(Func<Task> action)
        {
            lock (_queue)
            {
                _queue.Enqueue(action);

                if (_consumerIsWorking)
                {
                    return;
                }

                TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(Consume));
                _consumerIsWorking = true;
            }
        }

        /// <summary>
        /// Posts an action to the queue.
        /// </summary>
        public void Post(Action action)
        {
            // Exceptions from the synchronous action surface when Consume invokes this wrapper,
            // and are logged there.
            Post(() => 
                {
                    action();
                    return TaskHelper.CompletedTask;
                });
        }

        /// <summary>
        /// Consumes posted items as they has been coming.
        /// </summary>
        public async Task Consume()
        {
            while (true)
            {
                Func<Task> action;
                lock (_queue)
                {
                    if (_queue.Count == 0)
                    {
                        _consumerIsWorking = false;
                        break;
                    }

                    action = _queue.Dequeue();
                }

                try
                {
                    // Each action is awaited before the next is dequeued; a thrown or faulted
                    // action is logged and the loop moves on.
                    await action().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Log.Error("Exception while invoking posted action on thread pool", ex);
                }
            }
        }
    }
}
