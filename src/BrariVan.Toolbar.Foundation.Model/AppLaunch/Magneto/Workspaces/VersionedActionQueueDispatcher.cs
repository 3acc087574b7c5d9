/*
 * Runs actions one at a time in version order, even when versions arrive out of order. A version
 * above the highest seen first queues a waiting placeholder for each skipped version, then the
 * action itself. A late, lower version fills its placeholder; an unfilled placeholder is cancelled
 * after ActionTimeout. TryContinue takes the head of the queue under the lock, and once its task
 * completes, runs the action and moves on.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    public class VersionedActionQueueDispatcher : IVersionedActionQueueDispatcher
    {
        /// <summary>
        /// The longest a skipped version can hold up the queue before its slot is cancelled and
        /// passed over.
        /// </summary>
        private static readonly TimeSpan ActionTimeout = TimeSpan.FromSeconds(60);
        private static readonly ILog Log = LogManager.GetLogger<VersionedActionQueueDispatcher>();

        private readonly ConcurrentDictionary<long, TaskCompletionSource<Action>> _awaitingActions =
            new ConcurrentDictionary<long, TaskCompletionSource<Action>>();

        private readonly Queue<Task<Action>> _actionsQueue = new Queue<Task<Action>>();
        private readonly object _lock = new object();

        /// <summary>
        /// Highest version enqueued so far. It stays null until the first action, so any version
        /// below the first has no placeholder and is dropped with a log.
        /// </summary>
        private long? _version;
        private bool _actionProcessing = false;

        public void EnqueueAction(long version, Action action)
        {
            lock (_lock)
            {
                // Example: with _version at 3, version 6 queues placeholders for 4 and 5 and then
                // the action for 6. A later 5 fills its placeholder, and another 6 is logged as a
                // duplicate.
                if (_version == null || version > _version)
                {
                    if (_version != null)
                    {
                        EnqueueMissingActionTasks(_version.Value + 1, version);
                    }

                    _actionsQueue.Enqueue(Task.FromResult(action));
                    _version = version;
                }
                else if (version < _version)
                {
                    SetActionTaskResult(version, action);
                }
                else
                {
                    Log.Warn($"Trying to add duplicate action. Version: {version}");
                }
            }

            TryContinue();
        }

        private void EnqueueMissingActionTasks(long from, long to)
        {
            // The range is half-open: the caller enqueues the real action for the version passed
            // as to.
            for (var version = from; version < to; version++)
            {
                _actionsQueue.Enqueue(CreateAwaitingActionTask(version));
            }
        }

        private void SetActionTaskResult(long version, Action action)
        {
            if (_awaitingActions.TryRemove(version, out var actionDataTask))
            {
                actionDataTask.TrySetResult(action);
            }
            else
            {
                Log.Info($"Received result for skipped or already completed action. Version: {version}");
            }
        }

        private Task<Action> CreateAwaitingActionTask(long version)
        {
            var actionDataTask = new TaskCompletionSource<Action>();
            var cts = new CancellationTokenSource(ActionTimeout);
            cts.Token.Register(() => { actionDataTask.TrySetCanceled(); }, useSynchronizationContext: false);
            _awaitingActions[version] = actionDataTask;

            return actionDataTask.Task;
        }

        private void TryContinue()
        {
            Task<Action> takeNextTask;
            lock (_lock)
            {
                // The flag lets only one action run at a time. The continuation below clears it
                // and calls back here for the next action.
                if (_actionProcessing || !_actionsQueue.Any())
                {
                    return;
                }

                _actionProcessing = true;
                takeNextTask = _actionsQueue.Dequeue();
            }

            takeNextTask.ContinueWith(t =>
            {
                // A cancelled placeholder, from a timeout or from Dispose, is logged and skipped,
                // not run.
                if (t.IsCanceled || t.Exception != null)
                {
                    if (t.IsCanceled)
                    {
                        Log.Info($"Layout action task cancelled");
                    }

                    if (t.Exception != null)
                    {
                        Log.Warn($"Layout action task failed", t.Exception);
                    }
                }
                else
                {
                    // Exceptions thrown by the action itself are logged so the queue keeps
                    // running later actions.
                    try
                    {
                        t.Result();
                    }
                    catch (Exception ex)
                    {
                        Log.Warn($"Layout action failed", ex);
                    }
                }

                _actionProcessing = false;
                TryContinue();
            });
        }

        /// <summary>
        /// Cancels every placeholder still waiting, so the queue stops waiting out their timeouts.
        /// Real actions already queued still run.
        /// </summary>
        public void Dispose()
        {
            foreach (var action in _awaitingActions.Values)
            {
                action.TrySetCanceled();
            }
        }
    }
}
