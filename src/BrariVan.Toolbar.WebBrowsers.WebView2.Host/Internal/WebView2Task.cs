/*
 * Runs work on one captured SynchronizationContext and returns a task for its outcome. The three
 * simpler overloads wrap their delegate into the Func<Task<T>> form. That form runs the delegate
 * inline when no context was captured or the caller is already on that context. Otherwise it posts
 * the delegate and passes the result or exception through a TaskCompletionSource.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Internal
{
    internal sealed class WebView2Task
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WebView2Task));
        private readonly SynchronizationContext _synchronizationContext;
        public WebView2Task(SynchronizationContext synchronizationContext)
        {
            _synchronizationContext = synchronizationContext;
        }

        public Task Run(string taskName, Action action)
        {
            return Run(taskName, () =>
            {
                action();
                return true;
            });
        }

        public Task Run(string taskName, Func<Task> action)
        {
            return Run(taskName, async () =>
            {
                await action().ConfigureAwait(false);
                return true;
            });
        }

        public Task<T> Run<T>(string taskName, Func<T> action)
        {
            return Run(taskName, () =>
            {
                return Task.FromResult(action());
            });
        }

        public Task<T> Run<T>(string taskName, Func<Task<T>> action)
        {
            if (_synchronizationContext is null || SynchronizationContext.Current == _synchronizationContext)
            {
                Log.TraceFormat("Running WebView2 task '{0}' without posting", taskName);
                // On the inline path, an exception thrown before the delegate's first await
                // reaches the caller directly instead of arriving as a faulted task.
                return action();
            }

            var taskCompletionSource = new TaskCompletionSource<T>();

            // Only the start of the delegate is guaranteed to run on the context. Where the rest
            // runs after its own awaits is decided by the delegate itself.
            _synchronizationContext.Post(async state =>
            {
                try
                {
                    Log.TraceFormat("Executing WebView2 task '{0}'", taskName);
                    taskCompletionSource.SetResult(await action().ConfigureAwait(false));
                }
                catch (Exception ex)
                {
                    Log.DebugFormat("Exception while executing WebView2 task '{0}': {1}", taskName, ex.Message);
                    // On the posted path, every exception is caught here and passed to the caller
                    // as a faulted task.
                    taskCompletionSource.SetException(ex);
                }
            }, null);

            return taskCompletionSource.Task;
        }
    }
}
