/*
 * Runs work on the application's dispatcher thread. The synchronous calls and three of the five
 * asynchronous calls first check access and run the work inline when already on that thread.
 * Otherwise they either block on Dispatcher.Invoke or queue the work and return the dispatcher
 * operation's task.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Threading
{
    internal class MainThreadScheduler : IMainThreadScheduler
    {
        private readonly IApplication _application;
        private static readonly ILog Log = LogManager.GetLogger<MainThreadScheduler>();

        public MainThreadScheduler(IApplication application)
        {
            _application = application;
        }

        public void Invoke(Action action)
        {
            if (_application.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _application.Dispatcher.Invoke(action);
            }
        }

        public T Invoke<T>(Func<T> function)
        {
            if (_application.Dispatcher.CheckAccess())
            {
                return function();
            }
            else
            {
                return _application.Dispatcher.Invoke(function);
            }
        }

        public Task InvokeAsync(Action action)
        {
            // When run inline, an exception from the action reaches the caller directly instead of
            // faulting a task.
            if (_application.Dispatcher.CheckAccess())
            {
                action();
                return TaskHelper.CompletedTask;
            }

            return ScheduleAsync(action);
        }

        /// <summary>
        /// There is no access check here: even on the dispatcher thread the function is queued and
        /// runs only after the current work yields.
        /// </summary>
        public Task<T> InvokeAsync<T>(Func<T> func)
        {
            return _application.Dispatcher
                .InvokeAsync(func)
                .Task;
        }

        /// <summary>
        /// Always queues through BeginInvoke, even from the dispatcher thread.
        /// </summary>
        public Task ScheduleAsync(Action action)
        {
            return _application.Dispatcher
                .BeginInvoke(action)
                .Task;
        }

        public Task InvokeAsync(Func<Task> action)
        {
            if (_application.Dispatcher.CheckAccess())
            {
                return action();
            }

            // The dispatcher's task wraps the returned task; Unwrap yields a task that completes
            // when that inner task does.
            return _application
                .Dispatcher
                .InvokeAsync(action)
                .Task
                .Unwrap();
        }

        public Task<T> InvokeAsync<T>(Func<Task<T>> action)
        {
            if (_application.Dispatcher.CheckAccess())
            {
                return action();
            }

            return _application
                .Dispatcher
                .InvokeAsync(action)
                .Task
                .Unwrap();
        }

        public bool HasShutdownStarted => _application.Dispatcher.HasShutdownStarted;
    }
}
