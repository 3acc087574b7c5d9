/*
 * Shares one running task among all callers that ask for the same string key, and cancels it once
 * every caller has stopped waiting. GetOrStart creates or joins a CachedTask under the dictionary
 * lock and subscribes the caller's progress; Find only joins an existing one. When a caller's wait
 * ends, RemoveTaskIfNecessary drops its subscription, cancels the shared task if it is unfinished
 * and unheard, and removes finished or cancelled tasks so the next request starts afresh.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Progress;

namespace BrariVan.Toolbar.Foundation.Threading
{
    /// <summary>
    /// A generic implementation of task caching.
    /// </summary>
    public class TaskCache<TResult, TProgressArg> : TaskCache, ITaskCache<TResult, TProgressArg>
    {
        private sealed class CachedTask
        {
            private readonly InlineProgress<TProgressArg> _progress;
            private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
            /// <summary>
            /// Starts as a no-op delegate so it can be invoked without a null check;
            /// SubscribersCount subtracts this one entry.
            /// </summary>
            private Action<TProgressArg> _progressChanged = arg => { };
            private TProgressArg _lastProgress;

            internal CachedTask(CachedTaskFactory factory)
            {
                _progress = new InlineProgress<TProgressArg>(OnProgress);
                // The factory gets only this task's own token, never a caller's, so the shared
                // work stops only when RemoveTaskIfNecessary cancels it.
                Task = TaskHelper.ScheduleOnThreadPool(() => factory(_cancellation.Token, _progress));
            }

            private void OnProgress(TProgressArg arg)
            {
                lock (_progress)
                {
                    _lastProgress = arg;
                    _progressChanged(arg);
                }
            }

            public Task<TResult> Task { get; private set; }

            public event Action<TProgressArg> ProgressChanged
            {
                add
                {
                    lock (_progress)
                    {
                        // A late subscriber first receives the last reported value, under the same
                        // lock as OnProgress, so no update falls between replay and subscription;
                        // a value equal to default is not replayed.
                        if (!Equals(_lastProgress, default(TProgressArg)))
                        {
                            value(_lastProgress);
                        }

                        _progressChanged += value;
                    }
                }
                remove
                {
                    lock (_progress)
                    {
                        _progressChanged -= value;
                    }
                }
            }

            public int SubscribersCount
            {
                get
                {
                    lock (_progress)
                    {
                        // For example, after two subscriptions the list holds the no-op plus two
                        // handlers, giving 2.
                        return _progressChanged.GetInvocationList().Length - 1;
                    }
                }
            }

            public CancellationTokenSource Cancellation
            {
                get
                {
                    return _cancellation;
                }
            }
        }

        private delegate Task<TResult> CachedTaskFactory(CancellationToken cancellationToken, IProgress<TProgressArg> progress);

        private readonly Dictionary<string, CachedTask> _tasksInProgress = new Dictionary<string, CachedTask>();

        public Task<TResult> Find(string taskKey, IProgress<TProgressArg> progress, CancellationToken cancellationToken)
        {
            CachedTask existingTask = null;
            lock (_tasksInProgress)
            {
                if (!_tasksInProgress.TryGetValue(taskKey, out existingTask)
                    || existingTask == null)
                {
                    // null rather than a task tells the caller nothing is running under this key.
                    return null;
                }
            }

            
            Log.InfoFormat("Subscribing to cached task \"{0}\"", taskKey);
            existingTask.ProgressChanged += progress.Report;

            // Runs however the wait ends, removes this subscriber, then reads Result, which
            // rethrows a fault or cancellation wrapped in AggregateException.
            return TaskHelper.WithWaitCancellation(existingTask.Task, cancellationToken).ContinueWith(task =>
                {
                    RemoveTaskIfNecessary(taskKey, progress, existingTask);

                    return task.Result;
                });
        }

        public async Task<TResult> GetOrStart(string taskKey, Func<CancellationToken, IProgress<TProgressArg>, Task<TResult>> taskFactoryFunc, 
            CancellationToken cancellationToken, IProgress<TProgressArg> progress)
        {
            Argument.RequireNotNull(taskKey, "taskKey");
            Argument.RequireNotNull(taskFactoryFunc, "taskFactoryFunc");
            Argument.RequireNotNull(progress, "progress");

            CachedTask cachedTask = null;
            try
            {
                lock (_tasksInProgress)
                {
                    if (!_tasksInProgress.TryGetValue(taskKey, out cachedTask))
                    {
                        Log.InfoFormat("Starting new cached task \"{0}\"", taskKey);
                        // Created only when the key is absent, so concurrent callers with one key
                        // share a single factory run.
                        cachedTask = new CachedTask(taskFactoryFunc.Invoke);
                        _tasksInProgress[taskKey] = cachedTask;
                    }

                    Log.InfoFormat("Subscribing to cached task \"{0}\"", taskKey);
                    cachedTask.ProgressChanged += progress.Report;
                }

                return await TaskHelper.WithWaitCancellation(cachedTask.Task, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // Runs on success, fault or caller cancellation. Example: A and B share a key and
                // A cancels, so its handler goes, one subscriber remains and the task continues;
                // if B leaves too before completion, the count hits 0, the shared token is
                // cancelled and the key removed.
                RemoveTaskIfNecessary(taskKey, progress, cachedTask);
            }
        }

        private void RemoveTaskIfNecessary(string taskKey, IProgress<TProgressArg> progress, CachedTask cachedTask)
        {
            lock (_tasksInProgress)
            {
                if (cachedTask != null)
                {
                    cachedTask.ProgressChanged -= progress.Report;
                    Log.DebugFormat("Subscriber unsubscribed from task \"{0}\". Subscribers left: {1}.", taskKey, cachedTask.SubscribersCount);

                    // A completed or cancelled task is removed on any caller's exit even with
                    // subscribers left; those still waiting keep their own reference, while new
                    // requests start a new task.
                    var completedOrCanceled = cachedTask.Task.IsCompleted || cachedTask.Cancellation.IsCancellationRequested;
                    if (!completedOrCanceled && cachedTask.SubscribersCount == 0)
                    {
                        Log.InfoFormat("Cancelling cached task \"{0}\" in status {1} because no subscribers left", taskKey, cachedTask.Task.Status);
                        cachedTask.Cancellation.Cancel();
                        completedOrCanceled = true;
                    }

                    if (completedOrCanceled)
                    {
                        if (_tasksInProgress.Remove(taskKey))
                        {
                            Log.InfoFormat("Removed cached task \"{0}\" in status {1} from the list of running tasks.", taskKey, cachedTask.Task.Status);
                        }
                    }
                }
            }
        }
    }
}
