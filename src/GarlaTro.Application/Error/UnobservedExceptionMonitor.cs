/*
 * Watches for task exceptions that were never observed, marks each one as observed, and hands it
 * to the given strategy on a task started from the given factory; Dispose stops the watching.
 */
using System;
using System.Threading.Tasks;
using GarlaTro.Contracts;
using BrariVan.Common;

namespace GarlaTro.Application.Error
{
    internal sealed class UnobservedExceptionMonitor : IDisposable
    {
        private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
        private readonly TaskFactory _taskFactory;
        private readonly WeakEventHandler<UnobservedTaskExceptionEventArgs> _handler;

        public UnobservedExceptionMonitor(IExceptionHandlingStrategy exceptionHandlingStrategy, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(exceptionHandlingStrategy, "exceptionHandlingStrategy");
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");

            _exceptionHandlingStrategy = exceptionHandlingStrategy;
            _taskFactory = taskFactory;

            // The event is subscribed through a WeakEventHandler wrapper around OnException, and
            // Dispose must remove that same wrapper's Handler.
            _handler = new WeakEventHandler<UnobservedTaskExceptionEventArgs>(OnException);
            TaskScheduler.UnobservedTaskException += _handler.Handler;
        }

        ~UnobservedExceptionMonitor()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void OnException(object sender, UnobservedTaskExceptionEventArgs arguments)
        {
            // The exception is marked observed before it is handed off, so the runtime treats it
            // as observed whatever the strategy later does.
            arguments.SetObserved();

            // arguments.Exception is the AggregateException that wraps the task's errors, and the
            // strategy runs on the factory's task, off the thread that raised the event.
            _taskFactory.StartNew(() => HandleError(arguments.Exception));
        }

        private void HandleError(Exception exception)
        {
            _exceptionHandlingStrategy.HandleError(exception);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                TaskScheduler.UnobservedTaskException -= _handler.Handler;
                GC.SuppressFinalize(this);
            }
        }
    }
}
