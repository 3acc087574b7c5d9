/*
 * Runs launch tasks from a shared queue with at most a fixed number in flight. Enqueue appends
 * tasks and starts one background processing loop unless one is already running; a shared request
 * counter decides who starts the loop and when it may stop. The loop takes tasks from the front,
 * waits while the cap is reached, and starts each task with its own cancellation source so it can
 * later be cancelled by key. Queued tasks can be removed or moved to the front by key until the
 * loop takes them.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy
{
    internal class LimitedLaunchQueueStrategy : ILaunchQueueStrategy
    {
        /// <summary>
        /// Counts Enqueue calls since the loop last stopped. Zero means no loop is running, and the
        /// value is changed only atomically, so only one loop runs at a time.
        /// </summary>
        private class QueueProcessingAccess
        {
            private volatile int _requestCount;

            public int GetCurrentRequestCount()
            {
                return _requestCount;
            }

            public bool CompareExchangeIsProcessingStarted()
            {
                // Increment returns the new count, so only the caller that raises it from 0 to 1
                // gets false and starts the loop. Each later caller sees 2, 3 and so on and relies
                // on the running loop.
                return System.Threading.Interlocked.Increment(ref _requestCount) != 1;
            }

            public bool CompareExchangeIsQueueEmpty(int cachedValue)
            {
                // Resets the count to 0 only if it still equals the value the loop read before
                // draining. A mismatch means an Enqueue arrived meanwhile, so the loop must make
                // another pass.
                return System.Threading.Interlocked.CompareExchange(ref _requestCount, 0, cachedValue) == cachedValue;
            }
        }

        private class CancellableTasksList
        {
            private readonly List<KeyedTask> _activeTasks;
            private readonly object _listAccess = new object();

            public CancellableTasksList(int defaultCount)
            {
                _activeTasks = new List<KeyedTask>(defaultCount);
            }

            public void Add(KeyedTask task)
            {
                lock (_listAccess)
                {
                    _activeTasks.Add(task);
                }
            }

            /// <summary>
            /// Snapshots the tasks under the lock and awaits outside it, so Add and the other
            /// members are not blocked while waiting.
            /// </summary>
            public async Task WaitAnyCompleted()
            {
                Task[] tasks;
                lock (_listAccess)
                {
                    tasks = _activeTasks.Select(t => t.Task).ToArray();
                }

                await Task.WhenAny(tasks);
            }

            public void RemoveCompleted()
            {
                lock (_listAccess)
                {
                    _activeTasks.RemoveAll(t => t.Task.IsCompleted);
                }
            }

            /// <summary>
            /// Cancels every tracked task with the key, including finished ones that are not yet
            /// removed, and returns true if at least one matched.
            /// </summary>
            public bool TryCancelTasks(string taskKey)
            {
                KeyedTask[] matchingTasks;
                lock (_listAccess)
                {
                    matchingTasks = _activeTasks.Where(t => t.Key == taskKey).ToArray();
                }

                foreach (KeyedTask t in matchingTasks)
                {
                    t.CancellationTokenSource.Cancel();
                }

                return matchingTasks.Any();
            }

            public int Count
            {
                get
                {
                    lock (_listAccess)
                    {
                        return _activeTasks.Count;
                    }
                }
            }
        }

        private class KeyedTask
        {
            public KeyedTask(string key, Task task, System.Threading.CancellationTokenSource cancellationTokenSource)
            {
                Key = key;
                Task = task;
                CancellationTokenSource = cancellationTokenSource;
            }

            public string Key { get; }
            public Task Task { get; }
            public System.Threading.CancellationTokenSource CancellationTokenSource { get; }
        }

        private class LaunchQueue
        {
            private readonly List<ILaunchTask> _launchQueue = new List<ILaunchTask>();
            private readonly object _queueAccess = new object();

            public void Enqueue(params ILaunchTask[] launchTasks)
            {
                lock (_queueAccess)
                {
                    _launchQueue.AddRange(launchTasks);
                }
            }

            /// <summary>
            /// Returns null once the queue is empty, which ends the inner loop of ProcessQueue.
            /// </summary>
            public ILaunchTask Dequeue()
            {
                lock (_queueAccess)
                {
                    if (_launchQueue.Count > 0)
                    {
                        ILaunchTask launchTask = _launchQueue[0];
                        _launchQueue.RemoveAt(0);
                        return launchTask;
                    }
                }

                return null;
            }

            public bool TryRemove(string key)
            {
                lock (_queueAccess)
                {
                    ILaunchTask[] matchingTasks = _launchQueue.Where(task => task.Key == key).ToArray();
                    foreach (ILaunchTask t in matchingTasks)
                    {
                        _launchQueue.Remove(t);
                    }

                    return matchingTasks.Any();
                }
            }

            /// <summary>
            /// Each match is moved to index 0 in turn, so several matches end up in front in
            /// reverse order: with [A1, B, A2] and key A the result is [A2, A1, B].
            /// </summary>
            public bool TrySetTopPriority(string key)
            {
                lock (_queueAccess)
                {
                    ILaunchTask[] matchingTasks = _launchQueue.Where(task => task.Key == key).ToArray();
                    foreach (ILaunchTask t in matchingTasks)
                    {
                        _launchQueue.Remove(t);
                        _launchQueue.Insert(0, t);
                    }

                    return matchingTasks.Any();
                }
            }

            public int Count
            {
                get
                {
                    lock (_queueAccess)
                    {
                        return _launchQueue.Count;
                    }
                }
            }
        }

        private static readonly ILog Log = LogManager.GetLogger<LimitedLaunchQueueStrategy>();

        private readonly int _launchConcurrencyCap;
        private readonly CancellableTasksList _activeTasks;
        private readonly LaunchQueue _launchQueue = new LaunchQueue();
        private readonly QueueProcessingAccess _queueProcessingAccess;

        public LimitedLaunchQueueStrategy(int launchConcurrencyCap)
        {
            _launchConcurrencyCap = launchConcurrencyCap;
            _activeTasks = new CancellableTasksList(_launchConcurrencyCap);
            _queueProcessingAccess = new QueueProcessingAccess();
        }

        public void Enqueue(params ILaunchTask[] launchTasks)
        {
            _launchQueue.Enqueue(launchTasks);
            StartProcessingIfNotStarted();
        }

        /// <summary>
        /// Both places are tried because a task with the key may still be queued or may already be
        /// running; the result is true if either step matched.
        /// </summary>
        public bool TryRemoveFromQueue(string launchTaskKey)
        {
            bool isRemovedFromQueue = _launchQueue.TryRemove(launchTaskKey);
            bool isCancelledRunningTask = _activeTasks.TryCancelTasks(launchTaskKey);

            return isRemovedFromQueue || isCancelledRunningTask;
        }

        /// <summary>
        /// Only tasks still waiting in the queue are affected; running tasks are left as they are.
        /// </summary>
        public bool TrySetTopPriority(string launchTaskKey)
        {
            return _launchQueue.TrySetTopPriority(launchTaskKey);
        }

        private void StartProcessingIfNotStarted()
        {
            if (!_queueProcessingAccess.CompareExchangeIsProcessingStarted())
            {
                TaskHelper.IgnoreAwait(ProcessQueue());
            }
        }

        private async Task ProcessQueue()
        {
            int initialRequestCount;

            do
            {
                // Example: the first Enqueue sets the count to 1. If another Enqueue raises it to
                // 2 during this pass, the swap against 1 fails and the loop runs again with 2.
                initialRequestCount = _queueProcessingAccess.GetCurrentRequestCount();

                Log.Info($"Launching {_launchQueue.Count} apps. Max '{_launchConcurrencyCap}' apps in parallel");

                ILaunchTask launchTask = _launchQueue.Dequeue();
                while (launchTask != null)
                {
                    // With a cap of 3 and three tasks running, the fourth task waits here until
                    // one of them finishes. Finished tasks are dropped only here, so the list may
                    // hold completed tasks until the cap is reached.
                    while (_activeTasks.Count >= _launchConcurrencyCap)
                    {
                        await _activeTasks.WaitAnyCompleted();
                        _activeTasks.RemoveCompleted();
                    }

                    // The source is stored with the task so that TryRemoveFromQueue can cancel the
                    // task by key after it has started.
                    System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
                    Task task = launchTask.Launch(cts.Token);

                    _activeTasks.Add(new KeyedTask(launchTask.Key, task, cts));
                    launchTask = _launchQueue.Dequeue();
                }
            } while (!_queueProcessingAccess.CompareExchangeIsQueueEmpty(initialRequestCount));

            Log.Info("Queue processed");
        }
    }
}
