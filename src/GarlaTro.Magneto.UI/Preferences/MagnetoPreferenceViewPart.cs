namespace GarlaTro.Magneto.UI.Preferences
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows.Threading;

    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using BrariVan.Shell.Contracts.Modularity;
    using BrariVan.Shell.Contracts.Modularity.Controllers;

    using GarlaTro.UI.Contracts;
    using GarlaTro.UI.Contracts.Modularity;
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;
    using GarlaTro.UI.Modularity.Controllers;
    using GarlaTro.UI.Utility;

    /// <summary>
    /// Default implementation of the <see cref="IMagnetoPreferenceViewPart" /> interface.
    /// </summary>
    internal sealed class MagnetoPreferenceViewPart : BaseUiFactory, IMagnetoPreferenceViewPart
    {
        /// <summary>
        /// Guards _viewControllerTask; held only while reading or replacing the task, never while a
        /// view call runs.
        /// </summary>
        private readonly object _sync = new object();
        private readonly TaskFactory _taskFactory;
        private readonly IUiFactory<IViewController> _viewFactory;
        /// <summary>
        /// Null until the view is first created and again after Unbind; while set, every caller
        /// shares the same bound view controller.
        /// </summary>
        private Task<IViewController> _viewControllerTask;

        /// <summary>
        /// Initializes a new instance of the <see cref="MagnetoPreferenceViewPart"/> class.
        /// </summary>
        /// <param name="viewFactory">The view factory.</param>
        /// <param name="taskFactory">The task factory.</param>
        public MagnetoPreferenceViewPart(IUiFactory<IViewController> viewFactory, TaskFactory taskFactory)
            : base(viewFactory.FactoryKey)
        {
            // Checked after base(viewFactory.FactoryKey) has already run, so a null viewFactory
            // fails in the base call rather than here.
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
            Guard.ArgumentIsNotNull(viewFactory, "viewFactory");
            _viewFactory = viewFactory;
            _taskFactory = taskFactory;
        }

        /// <summary>
        /// An event that is raised when the (view) controller is suspended or not.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsSuspendedChanged;

        /// <summary>
        /// An event that is raised when the (view) controller is selected or not.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsSelectedChanged;

        /// <summary>
        /// An event that is raised when the (view) controller is visible or not.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsVisibleChanged;

        /// <summary>
        /// An event that is raised when the (view) controller is active or not.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsActiveChanged;

        /// <summary>
        /// An event that is raised when the (view) controller processed some unhandled key input.
        /// </summary>
        public event EventHandler<KeyPressedEventArgs> KeyPressed;

        /// <summary>
        /// An event that is raised when the closing state can be changed.
        /// </summary>
        public event EventHandler CanBeClosedChanged;

        /// <summary>
        /// An event that is raised when the (view) controller is closing.
        /// </summary>
        public event CancelEventHandler Closing;

        /// <summary>
        /// An event that is raised when the (view) controller is closed.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Gets a value indicating whether the (view) controller is visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                // Before the view exists or while it is still being created, the part reports
                // false instead of blocking.
                return this.Execute(view => view.IsVisible, false);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the (view) controller is active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.Execute(view => view.IsActive, false);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the (view) controller is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.Execute(view => view.IsSelected, false);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the (view) controller is suspended.
        /// </summary>
        public bool IsSuspended
        {
            get
            {
                // With no view, the part counts as suspended, matching the true old value Unbind
                // reports.
                return this.Execute(view => view.IsSuspended, true);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the (view) controller can be closed.
        /// </summary>
        public bool CanBeClosed
        {
            get
            {
                // Blocks on the async result; a default of true means a part with no view never
                // holds up closing.
                return this.Execute(view => view.GetCanBeClosedAsync().Result, true);
            }

            set
            {
                // The default only applies when no view exists, and then the value is dropped
                // rather than stored for a later view.
                this.Execute(view => view.SetCanBeClosedAsync(value).Result, true);
            }
        }

        public bool Select()
        {
            return this.Execute(view => view.Select(), false);
        }

        public bool Activate()
        {
            return this.Execute(view => view.Activate(), false);
        }

        public bool BringToFront()
        {
            return this.Execute(view => view.BringToFront(), false);
        }

        public bool ShowInactive()
        {
            return this.Execute(view => view.ShowInactive(), false);
        }

        public bool Hide()
        {
            // Hiding with no view counts as success, since there is nothing visible.
            return this.Execute(view => view.Hide(), true);
        }

        public bool Show()
        {
            // Show is the only action that creates the view on demand; the others act only on an
            // already created view.
            return this.CreateViewAndExecute(view => view.Show());
        }

        public bool Close()
        {
            return this.Execute(view => view.Close(), false);
        }

        /// <summary>
        /// Destroys the component.
        /// </summary>
        public void Destroy()
        {
            // Unbinding runs as a continuation on the factory scheduler, so a view still being
            // created is unbound once it arrives.
            lock (_sync)
            {
                if (_viewControllerTask != null)
                {
                    _viewControllerTask.ContinueWith(task => Unbind(task.Result), _taskFactory.Scheduler);
                }
            }
        }

        /// <summary>
        /// Creates the view controller.
        /// </summary>
        /// <param name="context">The UI factory component context.</param>
        /// <returns>
        /// The task to obtain the view controller.
        /// </returns>
        protected override Task<IController> CreateComponentAsync(IUiFactoryComponentContext context)
        {
            // The lock makes concurrent requests share one creation task, so Bind runs once per
            // view.
            Guard.ArgumentIsNotNull(context, "context");
            lock (_sync)
            {
                // Bind is chained onto creation, so every caller of the shared task receives a
                // view whose events are already forwarded.
                _viewControllerTask = _viewControllerTask != null && !_viewControllerTask.IsFaulted && !_viewControllerTask.IsCanceled
                                        ? _viewControllerTask
                                        : _viewFactory.CreateAsync(context).ContinueWith(task => Bind(task.Result), _taskFactory.Scheduler);
                // Each request, including repeats on an existing view, activates the view and
                // brings it to front.
                return _viewControllerTask.ContinueSynchronouslyWith<IViewController, IController>(
                    task =>
                    {
                        var viewController = task.Result;
                        viewController.Activate();
                        viewController.BringToFront();
                        return viewController;
                    },
                    _taskFactory.Scheduler);
            }
        }

        private T CreateViewAndExecute<T>(Func<IViewController, T> function)
        {
            Task<IViewController> viewControllerTask;
            // Only the task reference is taken under the lock; the wait below must run outside it,
            // because the continuations that finish creation may need the lock.
            lock (_sync)
            {
                viewControllerTask = _viewControllerTask != null && !_viewControllerTask.IsFaulted && !_viewControllerTask.IsCanceled
                                        ? _viewControllerTask
                                        : this.CreateAsync().ContinueWith(task => (IViewController)task.Result, _taskFactory.Scheduler);
            }

            // A nested dispatcher frame keeps the UI thread pumping while it waits, since creation
            // continues on the UI scheduler and a blocking wait could deadlock.
            if (!viewControllerTask.IsCompleted)
            {
                var dispatcherFrame = new DispatcherFrame { Continue = true };
                // Ends the nested frame whether creation succeeded or failed; a failure then
                // surfaces from Result below.
                viewControllerTask.ContinueWith(_ => dispatcherFrame.Continue = false, _taskFactory.Scheduler);
                Dispatcher.PushFrame(dispatcherFrame);
            }

            return function(viewControllerTask.Result);
        }

        private T Execute<T>(Func<IViewController, T> function, T defaultValue)
        {
            IViewController viewController;
            lock (_sync)
            {
                // Only a completed task is used, so Execute never blocks on creation.
                viewController = _viewControllerTask != null && _viewControllerTask.Status == TaskStatus.RanToCompletion
                                    ? _viewControllerTask.Result : null;
            }

            if (viewController == null)
            {
                return defaultValue;
            }

            return function(viewController);
        }

        private IViewController Bind(IViewController viewController)
        {
            viewController.IsSelectedChanged += this.ViewIsSelectedChanged;
            viewController.IsActiveChanged += this.ViewIsActiveChanged;
            viewController.KeyPressed += this.ViewKeyPressed;
            viewController.IsSuspendedChanged += this.ViewIsSuspendedChanged;
            viewController.IsVisibleChanged += this.ViewIsVisibleChanged;
            viewController.Closing += this.ViewClosing;
            viewController.Closed += this.ViewClosed;
            // Raises events moving from the no-view defaults to the view's actual state, so
            // listeners see the same values the properties now return.
            this.RaiseEvent(this.IsSelectedChanged, new PropertyChangedEventArgs<bool>(false, viewController.IsSelected));
            this.RaiseEvent(this.IsActiveChanged, new PropertyChangedEventArgs<bool>(false, viewController.IsActive));
            this.RaiseEvent(this.IsVisibleChanged, new PropertyChangedEventArgs<bool>(false, viewController.IsVisible));
            this.RaiseEvent(this.IsSuspendedChanged, new PropertyChangedEventArgs<bool>(true, viewController.IsSuspended));
            this.RaiseEvent(this.CanBeClosedChanged, EventArgs.Empty);
            // Unbinding also happens when the view is destroyed on its own, so the next Show
            // creates a fresh view.
            viewController.WhenDestroyed(this.Unbind);
            return viewController;
        }

        private void Unbind(IViewController viewController)
        {
            viewController.IsSelectedChanged -= this.ViewIsSelectedChanged;
            viewController.IsActiveChanged -= this.ViewIsActiveChanged;
            viewController.KeyPressed -= this.ViewKeyPressed;
            viewController.IsSuspendedChanged -= this.ViewIsSuspendedChanged;
            viewController.IsVisibleChanged -= this.ViewIsVisibleChanged;
            viewController.Closing -= this.ViewClosing;
            viewController.Closed -= this.ViewClosed;
            // Mirror of Bind: listeners see the state return to the no-view defaults.
            this.RaiseEvent(this.IsSelectedChanged, new PropertyChangedEventArgs<bool>(viewController.IsSelected, false));
            this.RaiseEvent(this.IsActiveChanged, new PropertyChangedEventArgs<bool>(viewController.IsActive, false));
            this.RaiseEvent(this.IsVisibleChanged, new PropertyChangedEventArgs<bool>(viewController.IsVisible, false));
            this.RaiseEvent(this.IsSuspendedChanged, new PropertyChangedEventArgs<bool>(viewController.IsSuspended, true));
            this.RaiseEvent(this.CanBeClosedChanged, EventArgs.Empty);
            lock (_sync)
            {
                // Cleared last, so a later Show or CreateComponentAsync builds and binds a new
                // view.
                _viewControllerTask = null;
            }
        }

        private void ViewIsSelectedChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            this.RaiseEvent(this.IsSelectedChanged, e);
        }

        private void ViewIsActiveChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            this.RaiseEvent(this.IsActiveChanged, e);
        }

        private void ViewIsSuspendedChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            this.RaiseEvent(this.IsSuspendedChanged, e);
        }

        private void ViewIsVisibleChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            this.RaiseEvent(this.IsVisibleChanged, e);
        }

        private void ViewKeyPressed(object sender, KeyPressedEventArgs e)
        {
            this.RaiseEvent(this.KeyPressed, e);
        }

        private void ViewClosing(object sender, CancelEventArgs e)
        {
            this.Closing?.Invoke(this, e);
        }

        private void ViewClosed(object sender, EventArgs e)
        {
            this.RaiseEvent(this.Closed, e);
        }
    }
}
