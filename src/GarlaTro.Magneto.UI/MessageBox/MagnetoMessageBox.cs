/*
 * Shows a message box whose view model comes from a UI factory, with blocking and task-based ways
 * to show and close it. One MessageBoxInvocation is created lazily and kept in _invocation. It
 * caches the task that creates the view model, so repeated show calls reuse a box that is still
 * open and close acts on that same box. The blocking Show and Close start the async path, then
 * pump a nested dispatcher frame until the task finishes. Continuations run on the injected
 * scheduler.
 */
namespace GarlaTro.Magneto.UI.MessageBox
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Threading;

    using Common.Logging;

    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using BrariVan.Shell.Contracts;
    using BrariVan.Shell.Contracts.Modularity;

    using GarlaTro.UI.Contracts.Application;

    /// <summary>
    /// Default implementation of the <see cref="IMessageBox"/> interface.
    /// </summary>
    internal sealed class MagnetoMessageBox : IMessageBox
    {
        private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");
        private readonly IApplicationProxy _applicationProxy;
        private readonly IUiFactory<IMagnetoMessageBoxViewModel> _viewFactory;
        private readonly TaskScheduler _scheduler;
        /// <summary>
        /// Set once by the first show, through CompareExchange; it is never reset to null.
        /// </summary>
        private MessageBoxInvocation _invocation;

        /// <summary>
        /// Initializes a new instance of the <see cref="MagnetoMessageBox"/> class.
        /// </summary>
        /// <param name="viewFactory">The view factory.</param>
        /// <param name="scheduler">The scheduler.</param>
        /// <param name="applicationProxy">The application proxy.</param>
        public MagnetoMessageBox(IUiFactory<IMagnetoMessageBoxViewModel> viewFactory, TaskScheduler scheduler, IApplicationProxy applicationProxy)
        {
            Guard.ArgumentIsNotNull(viewFactory, "viewFactory");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");
            Guard.ArgumentIsNotNull(applicationProxy, "applicationProxy");
            _viewFactory = viewFactory;
            _scheduler = scheduler;
            _applicationProxy = applicationProxy;
        }

        /// <summary>
        /// Opens the message box.
        /// </summary>
        /// <returns>The message box result.</returns>
        public MessageBoxResult Show()
        {
            if (!_applicationProxy.Dispatcher.CheckAccess())
            {
                Logger.Warn("MagnetoMessageBox.Show is called from background thread, this may lead to deadlocks");
            }

            Logger.Info("MagnetoMessageBox.Show called");
            var task = ShowAsyncCore();
            this.WaitForTaskCompletion(task, true);
            // Result returns the chosen button, or rethrows as an AggregateException if the view
            // model task faulted.
            return task.Result;
        }

        /// <summary>
        /// Opens the message box asynchronously.
        /// </summary>
        /// <returns>The message box result.</returns>
        public Task<MessageBoxResult> ShowAsync()
        {
            Logger.Info("MagnetoMessageBox.ShowAsync called");
            return this.ShowAsyncCore();
        }

        private Task<MessageBoxResult> ShowAsyncCore()
        {
            var invocation = new MessageBoxInvocation(this);
            // The new invocation is stored only when the field is still null; otherwise the
            // existing one is used and the new one is dropped. So after the first call, every show
            // and close shares one invocation.
            return (Interlocked.CompareExchange(ref _invocation, invocation, null) ?? invocation).ShowAsync();
        }

        /// <summary>
        /// Closes the message box.
        /// </summary>
        public void Close()
        {
            if (!_applicationProxy.Dispatcher.CheckAccess())
            {
                Logger.Warn("MagnetoMessageBox.Close is called from background thread, this may lead to deadlocks");
            }

            Logger.Info("MagnetoMessageBox.Close called");
            var task = this.CloseAsync();
            this.WaitForTaskCompletion(task, false);
        }

        /// <summary>
        /// Closes the message box asynchronously.
        /// </summary>
        /// <returns>The async task.</returns>
        public Task CloseAsync()
        {
            Logger.Info("MagnetoMessageBox.CloseAsync called");
            return this.CloseAsyncCore();
        }

        private Task CloseAsyncCore()
        {
            // Comparing null with null never changes the field, so this is only an atomic read.
            // With no prior show, close completes at once.
            var invocation = Interlocked.CompareExchange(ref _invocation, null, null);
            return invocation == null ? ThreadingExtensions.TrueTask : invocation.CloseAsync();
        }

        /// <summary>
        /// Returns at once for a finished task. Otherwise it runs a nested message loop on the
        /// calling thread, so the dialog stays responsive, until the continuation ends the frame.
        /// </summary>
        private void WaitForTaskCompletion(Task task, bool show)
        {
            if (!task.IsCompleted)
            {
                bool modalPushed = false;
                if (show && _applicationProxy.Dispatcher.CheckAccess())
                {
                    ComponentDispatcher.PushModal();
                    // Recorded so that PopModal runs only when PushModal did, which keeps the
                    // modal count balanced.
                    modalPushed = true;
                }

                var dispatcherFrame = new DispatcherFrame { Continue = true };

                task.ContinueSynchronouslyWith(
                    t =>
                    {
                        try
                        {
                            // Wait rethrows a fault or cancellation, but the finally block still
                            // ends the frame, so the caller is never left pumping forever.
                            t.Wait();
                        }
                        finally
                        {
                            dispatcherFrame.Continue = false;
                            // The continuation may run off the UI thread, so PopModal is
                            // marshalled back to it.
                            if (show && modalPushed) this.RunOnUiThread(ComponentDispatcher.PopModal);
                        }
                    },
                    _scheduler);
                Dispatcher.PushFrame(dispatcherFrame);
            }
        }

        private void RunOnUiThread(Action action)
        {
            if (_applicationProxy.Dispatcher.CheckAccess())
            {
                action();
                return;
            }

            // Queued without waiting, so a background caller does not block on the UI thread.
            _applicationProxy.Dispatcher.BeginInvoke(action);
        }

        private sealed class MessageBoxInvocation
        {
            private readonly MagnetoMessageBox _owner;
            private Task _closeTask;
            private Task<IMagnetoMessageBoxViewModel> _controllerTask;

            public MessageBoxInvocation(MagnetoMessageBox owner)
            {
                _owner = owner;
            }

            public Task<MessageBoxResult> ShowAsync()
            {
                // Serializes show and close on this invocation, so both see the same
                // _controllerTask.
                lock (this)
                {
                    // A new view model is created when none exists yet, or when the last one has
                    // already produced its result. While a box is still being created or awaiting
                    // an answer, callers share it and get the same result.
                    if (_controllerTask == null || (_controllerTask.IsCompleted && _controllerTask.Result.GetResultAsync().IsCompleted))
                        _controllerTask = _owner._viewFactory.CreateAsync();
                    // Maps the view model to its result task; Unwrap flattens the nested task so
                    // callers await the button choice directly.
                    return _controllerTask
                        .ContinueSynchronouslyWith(task => task.Result.GetResultAsync(), _owner._scheduler)
                        .Unwrap(_owner._scheduler);
                }
            }

            public Task CloseAsync()
            {
                lock (this)
                {
                    // Concurrent close calls share one close that is still in progress.
                    if (_closeTask != null && !_closeTask.IsCompleted)
                        return _closeTask;

                    // Closing waits until view model creation finishes. The task is stored so that
                    // later close calls can reuse it.
                    if (_controllerTask != null)
                        return _closeTask = _controllerTask.ContinueSynchronouslyWith(task => task.Result.Close(), _owner._scheduler);

                    return ThreadingExtensions.TrueTask;
                }
            }
        }
    }
}
