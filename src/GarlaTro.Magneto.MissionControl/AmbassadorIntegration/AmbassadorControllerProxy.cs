/*
 * Wraps a remote ambassador controller in a state machine, so callers can send view and layout
 * requests before, during and after the application connects or shuts down. Each public operation
 * is forwarded to _currentState, which is one of New, Connecting, Connected or ShuttingDown. The
 * states replace one another through UpdateState, which swaps the state only if the caller is
 * still current. The first call that needs a controller moves New to Connecting, which starts
 * CreateAmbassadorAsync and holds requests until Connected. Shutdown passes through ShuttingDown,
 * and OnApplicationShutdownCompleted returns the proxy to New, so a later call reconnects.
 */
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.ToolbarIntegration;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Scaffolding;
using BrariVan.Shell.Contracts.Modularity;
using Common.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;
using BrariVan.Common.Threading;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal sealed class AmbassadorControllerProxy : IAmbassadorControllerProxy
    {
        private static readonly ILog Logger = LogManager.GetLogger<AmbassadorControllerProxy>();

        private readonly string _bundleId;
        /// <summary>
        /// Every continuation in CreateAmbassadorAsync and in the states is queued on this
        /// scheduler, so state callbacks do not run on whichever thread completed the underlying
        /// task.
        /// </summary>
        private readonly TaskScheduler _scheduler;
        private readonly DesktopShellApplicationInstanceDto _applicationInstance;
        private readonly IToolbarControllerProxy _toolbar;

        private readonly IAmbassadorFactory _ambassadorFactory;
        private readonly ITimeoutTaskFactory _timeoutTaskFactory;

        /// <summary>
        /// The public members read this without locking, and volatile makes a swap visible to those
        /// reads. Outside the constructor, it is written only in UpdateState while _stateSync is
        /// held.
        /// </summary>
        private volatile AmbassadorState _currentState;
        /// <summary>
        /// Guards state swaps and the check-then-act steps that close the application through the
        /// toolbar only if a given state is still current.
        /// </summary>
        private readonly object _stateSync = new object();

        public AmbassadorControllerProxy(
            string bundleId,
            DesktopShellApplicationInstanceDto applicationInstance,
            IToolbarControllerProxy toolbar,
            IAmbassadorFactory ambassadorFactory,
            IMultiProcHostAmbassadorManager multiProcHostAmbassadorManager,
            ITimeoutTaskFactory timeoutTaskFactory,
            TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(bundleId, nameof(bundleId));
            Guard.ArgumentIsNotNull(toolbar, nameof(toolbar));
            Guard.ArgumentIsNotNull(ambassadorFactory, nameof(ambassadorFactory));
            Guard.ArgumentIsNotNull(applicationInstance, nameof(applicationInstance));
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));
            Guard.ArgumentIsNotNull(multiProcHostAmbassadorManager, "inProcAmbassadorManager");
            _bundleId = bundleId;
            _toolbar = toolbar;
            _scheduler = scheduler;
            _ambassadorFactory = ambassadorFactory;
            _timeoutTaskFactory = timeoutTaskFactory;
            _applicationInstance = applicationInstance;
            // Computed once: the proxy counts as the multi-process host when its instance
            // descriptor equals the manager's host descriptor.
            this.IsMultiProcHostAmbassador = multiProcHostAmbassadorManager.MultiProcHostAmbassadorInstanceDescriptor.Equals(applicationInstance);
            // Starting in NewState means nothing connects until a request needs the controller or
            // ConnectTask is read.
            _currentState = new NewState(this);
        }

        public string ApplicationInstanceId { get { return _applicationInstance.ApplicationInstanceId; } }

        public bool IsConnected { get { return _currentState.IsConnected; } }

        /// <summary>
        /// Reading this property has side effects. In NewState it switches to ConnectingState and
        /// starts the connection. In ConnectingState it returns the pending next-state task. In the
        /// other states it yields TrueTask.
        /// </summary>
        public Task ConnectTask { get { return _currentState.Connect(); } }

        /// <summary>
        /// Only ShuttingDownState returns a pending task here; it completes with the following
        /// state once OnApplicationShutdownCompleted arrives.
        /// </summary>
        public Task ShutdownWaitingTask { get { return _currentState.ShutdownWaitingTask; } }

        public string BundleId { get { return _bundleId; } }

        public bool IsMultiProcHostAmbassador { get; }

        /// <summary>
        /// The outcome depends on the current state. For example, in Connected the proxy drops to
        /// New and asks the toolbar to close the application.
        /// </summary>
        public void OnApplicationShutdownCompleted()
        {

            _currentState.OnApplicationShutdownCompleted();

        }

        public Task<UiKey> OpenViewFromEntryPointAsync(
            UiKey entryPointComponentKey, UiKey correlationId)
        {
            // Each request is captured as a delegate so the state can decide when to run it.
            // Connected runs it at once, New and Connecting run it after connecting, and
            // ShuttingDown runs it after shutdown completes and a reconnect happens.
            return _currentState.ExecuteAsync(controller => controller.OpenViewFromEntryPointAsync(entryPointComponentKey, correlationId));
        }

        public Task<UiKey> OpenViewFromEntryPointAsync(
            UiKey entryPointComponentKey, UiKey correlationId, string serializedInnerState)
        {
            return _currentState.ExecuteAsync(controller => controller.OpenViewFromEntryPointAsync(entryPointComponentKey, correlationId, serializedInnerState));
        }

        public Task<bool> BringToFront(UiKey componentKey)
        {
            return _currentState.ExecuteAsync(controller => controller.BringToFront(componentKey));
        }

        public Task LoadLayoutAsync(BaseAmbassadorComponentLayout[] components)
        {
            return _currentState.ExecuteAsync(controller => controller.LoadLayoutAsync(components));
        }

        public Task<BaseAmbassadorComponentLayout[]> GetLayoutAsync()
        {
            return _currentState.ExecuteAsync(controller => controller.GetLayoutAsync());
        }

        public Task ShutdownApplicationAsync()
        {
            Logger.InfoFormat("Shutting down ambassador {0}", this);
            return _currentState.ShutdownApplicationAsync();
        }

        public override string ToString()
        {
            return string.Format("'{0}' in bundle '{1}'", _applicationInstance, _bundleId);
        }

        /// <summary>
        /// Asks the factory to connect by instance id and, on the scheduler, wraps the controller
        /// in OperationIntegrityAmbassadorControllerDecorator. On failure it logs the inner
        /// exception and asks the toolbar to close the application; reading task.Result then
        /// rethrows, so the returned task faults instead of yielding a controller.
        /// </summary>
        private Task<IAmbassadorController> CreateAmbassadorAsync()
        {
            Logger.InfoFormat("Mission control is starting an application bundle {0}.", _applicationInstance);
            return _ambassadorFactory.ConnectAsync(_applicationInstance.ApplicationInstanceId)
                .ContinueWith<IAmbassadorController>(task =>
                {
                    if (task.Exception != null)
                    {
                        // Flatten collapses nested AggregateExceptions, so the logged exception is
                        // the first underlying one rather than a wrapper.
                        Exception exception = task.Exception.Flatten().InnerException;
                        Logger.ErrorFormat("Mission control closed an application bundle {0} because an error occurred {1}", _applicationInstance, exception.CreateLogMessage());
                        _toolbar.CloseApplication(_applicationInstance);
                    }
                    else
                    {
                        Logger.InfoFormat("Mission control started an application bundle {0}.", _applicationInstance);
                    }
                    return new OperationIntegrityAmbassadorControllerDecorator(task.Result, this._scheduler);
                }, _scheduler);
        }

        /// <summary>
        /// Base of the state machine. Each instance is bound to one owner and is replaced, not
        /// mutated. By default Connect and ShutdownWaitingTask hand back TrueTask, and IsConnected
        /// is false everywhere except ConnectedState.
        /// </summary>
        private abstract class AmbassadorState
        {
            private readonly AmbassadorControllerProxy _owner;

            protected AmbassadorState(AmbassadorControllerProxy owner)
            {
                _owner = owner;
            }

            public AmbassadorControllerProxy Owner { get { return _owner; } }

            public TaskScheduler Scheduler { get { return _owner._scheduler; } }

            public DesktopShellApplicationInstanceDto ApplicationInstance { get { return _owner._applicationInstance; } }

            public virtual bool IsConnected { get { return false; } }

            public virtual Task ShutdownWaitingTask { get { return ThreadingExtensions.TrueTask; } }

            /// <summary>
            /// Compare-and-swap under _stateSync: stateFactory runs, inside the lock, only when
            /// this instance is still current, so a stale state that lost a race cannot overwrite a
            /// newer one. The return value is whatever state is current afterwards, which lets
            /// callers forward the same request to the winner. Factories that call the toolbar or
            /// the controller therefore do so while holding the lock.
            /// </summary>
            protected AmbassadorState UpdateState(Func<AmbassadorState> stateFactory)
            {
                AmbassadorState state;
                string previousStateTypeName = GetType().Name;
                Logger.Debug(string.Format("Changing state from {0} for ambassador {1}", previousStateTypeName, Owner));
                lock (_owner._stateSync)
                {
                    // Skip the operation if the state was already changed
                    if (_owner._currentState == this)
                    {
                        _owner._currentState = stateFactory();
                        Logger.Debug(string.Format("Changed state {0} -> {1} for ambassador {2}", 
                            previousStateTypeName, _owner._currentState.GetType().Name, Owner));
                    }
                    else
                    {
                        Logger.Debug(string.Format("Changing state from {0} for ambassador {1} was not done since it is stale", previousStateTypeName, Owner));
                    }
                    state = _owner._currentState;
                }
                return state;
            }

            public abstract Task ExecuteAsync(Func<IAmbassadorController, Task> function);

            public abstract Task<T> ExecuteAsync<T>(Func<IAmbassadorController, Task<T>> function);

            public abstract Task ShutdownApplicationAsync();

            public virtual Task Connect()
            {
                return ThreadingExtensions.TrueTask;
            }

            public abstract void OnApplicationShutdownCompleted();
        }

        /// <summary>
        /// Idle state with no controller. Any request, or Connect, moves it to a fresh
        /// ConnectingState and forwards the call there.
        /// </summary>
        private class NewState : AmbassadorState
        {
            public NewState(AmbassadorControllerProxy owner) 
                : base(owner)
            {
            }

            public override Task ExecuteAsync(Func<IAmbassadorController, Task> function)
            {
                // If another thread already replaced this state, UpdateState returns that newer
                // state and the request goes to it instead.
                return UpdateState(() => new ConnectingState(Owner))
                    .ExecuteAsync(function);
            }

            public override Task<T> ExecuteAsync<T>(Func<IAmbassadorController, Task<T>> function)
            {
                return UpdateState(() => new ConnectingState(Owner))
                    .ExecuteAsync(function);
            }

            public override Task ShutdownApplicationAsync()
            {
                // The check makes a NewState that has already been replaced skip the toolbar
                // close, leaving the application to the state that replaced it.
                lock (Owner._stateSync)
                {
                    if (Owner._currentState == this)
                    {
                        Owner._toolbar.CloseApplication(Owner._applicationInstance);
                    }
                }
                return ThreadingExtensions.TrueTask;
            }

            public override void OnApplicationShutdownCompleted()
            {
                // No op, since it's new
            }

            public override Task Connect()
            {
                return UpdateState(() => new ConnectingState(Owner)).Connect();
            }
        }


        /// <summary>
        /// Holds requests until a controller exists. _controllerTaskSource receives the outcome of
        /// CreateAmbassadorAsync, and _nextStateTask, chained to it here, swaps in ConnectedState
        /// and yields the state current after that swap.
        /// </summary>
        private class ConnectingState : AmbassadorState
        {
            private readonly Task<AmbassadorState> _nextStateTask;

            private readonly TaskCompletionSource<IAmbassadorController> _controllerTaskSource =
                new TaskCompletionSource<IAmbassadorController>();

            private readonly Latch _connectionLatch = new Latch();

            public ConnectingState(AmbassadorControllerProxy owner)
                : base(owner)
            {
                // If _controllerTaskSource ends faulted, ambassadorTask.Result throws inside the
                // factory. No ConnectedState is installed, this state stays current, and
                // _nextStateTask faults, which faults every request waiting on it.
                _nextStateTask = _controllerTaskSource.Task.ContinueWith(ambassadorTask =>
                {
                    if (ambassadorTask.Exception != null)
                    {
                        Logger.Error(string.Format("Ambassador {0} connection error", ApplicationInstance), ambassadorTask.Exception);
                    }
                    return UpdateState(() => new ConnectedState(Owner, ambassadorTask.Result));
                }, Scheduler);
            }

            public override Task ExecuteAsync(Func<IAmbassadorController, Task> function)
            {
                // Example: two requests arrive while connecting. Both continue from the same
                // _nextStateTask, and once it yields ConnectedState each runs directly on the
                // controller. Unwrap hands the caller the request's own task rather than the task
                // that started it.
                return StartConnection()
                        .ContinueWith(
                            stateTask => stateTask.Result.ExecuteAsync(function),
                            Scheduler)
                        .Unwrap(Scheduler);
            }

            public override Task<T> ExecuteAsync<T>(Func<IAmbassadorController, Task<T>> function)
            {
                return StartConnection()
                        .ContinueWith(
                            stateTask => stateTask.Result.ExecuteAsync(function),
                            Scheduler)
                        .Unwrap(Scheduler);
            }

            public override Task ShutdownApplicationAsync()
            {
                // The toolbar close runs inside the factory, so it happens only if this state is
                // still current. The resulting ShuttingDownState gets TrueTask as its shutdown
                // task and no forced timeout.
                return UpdateState(() =>
                {
                    Owner._toolbar.CloseApplication(Owner._applicationInstance);
                    return new ShuttingDownState(Owner, ThreadingExtensions.TrueTask);
                }).ShutdownApplicationAsync();
            }

            public override void OnApplicationShutdownCompleted()
            {
                // It seems that the shutdown was received prior to the connection 
                // Just create the new state => we release the resources
                UpdateState(() => new NewState(Owner)).ShutdownApplicationAsync();
            }

            public override Task Connect()
            {
                return StartConnection();
            }

            /// <summary>
            /// A call that fails to enter _connectionLatch does not start another connection; it
            /// only gets the shared _nextStateTask.
            /// </summary>
            private Task<AmbassadorState> StartConnection()
            {
                if (_connectionLatch.TryEnter())
                {
                    Owner.CreateAmbassadorAsync().ContinueWith(ambassadorTask =>
                    {
                        ambassadorTask.CopyToTaskCompletionSource(_controllerTaskSource);
                    }, Scheduler);
                }
                return _nextStateTask;
            }
        }

        /// <summary>
        /// Holds the live controller; requests run on it directly, with no queuing or state check.
        /// </summary>
        private class ConnectedState : AmbassadorState
        {
            private readonly IAmbassadorController _ambassador;

            public ConnectedState(AmbassadorControllerProxy owner, IAmbassadorController ambassador)
                : base(owner)
            {
                this._ambassador = ambassador;
            }

            public override bool IsConnected
            {
                get
                {
                    return true;
                }
            }

            public override Task ExecuteAsync(Func<IAmbassadorController, Task> function)
            {
                return function(_ambassador);
            }

            public override Task<T> ExecuteAsync<T>(Func<IAmbassadorController, Task<T>> function)
            {
                return function(_ambassador);
            }

            /// <summary>
            /// The controller's own shutdown starts inside UpdateState's factory, so it starts only
            /// if this state is still current. forceShutdownTimeout makes the new state close the
            /// application through the toolbar if completion is not reported in time. The task
            /// returned to the caller is that controller shutdown task.
            /// </summary>
            public override Task ShutdownApplicationAsync()
            {
                // Change the state
                return UpdateState(() => new ShuttingDownState(Owner, _ambassador.ShutdownApplicationAsync(), forceShutdownTimeout: true))
                    .ShutdownApplicationAsync();
            }

            /// <summary>
            /// A shutdown-completed notice that arrives without a shutdown request makes the proxy
            /// fall back to NewState. That state's ShutdownApplicationAsync then asks the toolbar
            /// to close the application, unless another state has replaced it meanwhile.
            /// </summary>
            public override void OnApplicationShutdownCompleted()
            {
                // Try to set a new state
                UpdateState(() => new NewState(Owner)).ShutdownApplicationAsync();
            }
        }

        /// <summary>
        /// Waits for OnApplicationShutdownCompleted. _shutDownWaitingTaskCompletionSource completes
        /// with the state that follows; ShutdownWaitingTask exposes it and held requests continue
        /// from it.
        /// </summary>
        private class ShuttingDownState : AmbassadorState
        {
            private readonly Task _shuttingDownTask;
            private readonly TaskCompletionSource<AmbassadorState> _shutDownWaitingTaskCompletionSource 
                = new TaskCompletionSource<AmbassadorState>();

            public ShuttingDownState(AmbassadorControllerProxy owner, Task shuttingDownTask, bool forceShutdownTimeout = false)
                : base(owner)
            {
                _shuttingDownTask = shuttingDownTask;

                if (forceShutdownTimeout)
                {
                    // The timeout factory watches the waiting task. If the task it returns faults
                    // while this state is still current, the application is closed through the
                    // toolbar. If completion is reported first, the state has already changed and
                    // the check skips the close.
                    Owner._timeoutTaskFactory.Create(_shutDownWaitingTaskCompletionSource.Task).ContinueWith(t =>
                    {
                        if (t.Exception != null)
                        {
                            lock (Owner._stateSync)
                            {
                                if (Owner._currentState == this)
                                {
                                    // Kill the big boy
                                    Logger.Info(string.Format("Bundle {0} did not shut down gracefully in due time. Killing process", ApplicationInstance));
                                    Owner._toolbar.CloseApplication(ApplicationInstance);
                                }
                            }
                        }
                    }, Scheduler);
                }
            }

            public override Task ShutdownWaitingTask
            {
                get
                {
                    return _shutDownWaitingTaskCompletionSource.Task;
                }
            }

            public override Task ExecuteAsync(Func<IAmbassadorController, Task> function)
            {
                // A request made during shutdown waits for shutdown to finish and then goes to the
                // next state. That is normally NewState, so the request starts a fresh connection.
                return _shutDownWaitingTaskCompletionSource.Task.ContinueWith(nextStateTask =>
                {
                    return nextStateTask.Result.ExecuteAsync(function);
                }, Scheduler).Unwrap(Scheduler);
            }

            public override Task<T> ExecuteAsync<T>(Func<IAmbassadorController, Task<T>> function)
            {
                return _shutDownWaitingTaskCompletionSource.Task.ContinueWith(nextStateTask =>
                {
                    return nextStateTask.Result.ExecuteAsync(function);
                }, Scheduler).Unwrap(Scheduler);
            }

            public override Task ShutdownApplicationAsync()
            {
                // Repeated shutdown requests share the task given at construction rather than
                // starting another shutdown.
                return _shuttingDownTask;
            }

            /// <summary>
            /// Order matters. The factory is told about the disconnect, the state returns to
            /// NewState, waiters are released with that state, and then the next state gets the
            /// same notice, which does nothing if it is NewState.
            /// </summary>
            public override void OnApplicationShutdownCompleted()
            {
                Owner._ambassadorFactory.OnDisconnected(Owner.ApplicationInstanceId);
                AmbassadorState nextState = UpdateState(() => new NewState(Owner));
                _shutDownWaitingTaskCompletionSource.TrySetResult(nextState);
                nextState.OnApplicationShutdownCompleted();
            }
        }
    }
}
