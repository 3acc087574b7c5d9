using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using Common.Logging;
using BrariVan.Common.Instrumentation;

namespace BrariVan.Common.ThreadDispatchers
{
    /// <summary>
    /// Dispatches any action for invoke by a task which continues across a whole lifetime of the dispatcher.
    /// </summary>
    internal sealed class ContinuousTaskDispatcher : IDispatcherFacade
    {
        /// <summary>
        /// Logger of BrariVan Common.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger("BrariVan.Common");
        private readonly TaskScheduler _taskScheduler;

        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly Object _syncRoot = new Object();
        /// <summary>
        /// The tail of the chain. Each dispatch continues from it, so actions run one at a time in
        /// dispatch order.
        /// </summary>
        private Task _task;
        private Boolean _isDisposed;

        /// <summary>
        /// Creates the background dispatcher.
        /// </summary>
        /// <param name="taskScheduler">the scheduler to run tasks with.</param>
        [InjectionConstructor]
        public ContinuousTaskDispatcher(TaskScheduler taskScheduler = null)
        {
            _taskScheduler = taskScheduler ?? TaskScheduler.Default;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Dispatches the action in background thread.
        /// </summary>
        /// <param name="action">the action to dispatch.</param>
        /// <param name="description">the description of the action to dispatch.</param>
        public void Dispatch(Action action, String description)
        {
            Guard.ArgumentIsNotNull(action, "action");
            CancellationToken ct;
            Action act;

            // Reading and replacing _task under one lock stops two concurrent dispatches from
            // chaining off the same tail.
            lock (_syncRoot)
            {
                ct = _cancellationTokenSource.Token;
                var caller = InstrumentationContext.GetDispatchingMethod() + " to continuous dispatcher";
                act = InstrumentationContext.InstrumentateAction(() => Invoke(action, description, ct), description, caller);

                // ContinueWith without options runs whether the previous action completed, faulted
                // or was cancelled, so one failure does not stop later actions.
                _task = _task == null
                    ? Task.Factory.StartNew(act, ct, TaskCreationOptions.None, _taskScheduler)
                    : _task.ContinueWith(x => act(), _taskScheduler);
            }

        }

        /// <summary>
        /// Creates the timer.
        /// </summary>
        /// <param name="description">Text message to describe the timer.</param>
        /// <returns>
        /// The timer.
        /// </returns>
        public ITimer CreateTimer(String description = null) { throw new NotSupportedException(); }

        /// <summary>
        /// Disposes the dispatcher.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            // Actions not yet started fail their cancellation check in Invoke and skip the user
            // action.
            _cancellationTokenSource.Cancel();

            var lastTask = _task;
            if (lastTask == null) { return; }

            try
            {
                // There is no timeout. This blocks until the tail captured above has finished.
                lastTask.Wait();
            }
            catch (TaskCanceledException)
            { }
            catch (AggregateException ex)
            {
                ex.Handle(e => e is OperationCanceledException);
            }
            finally
            {
                lastTask.Dispose();
                _task = null;
            }

        }

        private void Invoke(Action action, String description, CancellationToken ct)
        {
            // Checked before the action starts, so cancellation takes effect at the boundaries
            // between actions.
            ct.ThrowIfCancellationRequested();
            var dispInfo = DispatcherUtilities.CreateDispatchInfo<BackgroundThreadDispatcher>(description);
            try
            {
                action.Invoke();
            }
            catch (Exception ex)
            {
                dispInfo.UpdateException(ex);
                ex.HandleOrRethrow("UnhandledPolicy");
            }
        }
    }
}
