/*
 * Lets a launch be described before it runs. Task is available from construction and settles only
 * once ExecuteTask has run the delegate. The completion source mirrors success, cancellation or
 * failure, and the exception is still rethrown to the caller of ExecuteTask.
 */
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Threading;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy
{
    public class LaunchTask<TData> : LaunchTaskBase
    {
        private readonly TaskCompletionSource _tcs;
        private readonly Func<Task> _taskFactory;

        public LaunchTask(TData data, 
            Func<Task> taskFactory, 
            CorrelationContext _correlationContext = null)
            : base(data?.ToString(), _correlationContext)
        {
            Data = data;
            _taskFactory = taskFactory;

            _tcs = new TaskCompletionSource();
            Task = _tcs.Task;
        }

        public override Task Task { get; }
        public TData Data { get; }

        protected override async Task ExecuteTask()
        {
            try
            {
                await _taskFactory();

                _tcs.TryComplete();
            }
            catch (OperationCanceledException)
            {
                _tcs.TrySetCanceled();

                throw;
            }
            catch (Exception ex)
            {
                _tcs.TrySetException(ex);

                throw;
            }
        }
    }
}
