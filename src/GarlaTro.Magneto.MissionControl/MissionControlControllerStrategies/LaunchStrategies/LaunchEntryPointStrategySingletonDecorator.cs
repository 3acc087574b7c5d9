/*
 * Stops views marked as singleton entry points from being launched twice at once, and brings an
 * already shown view forward instead of opening it again. Launch requests and entry-point observer
 * callbacks go through the decorator, which asks the metadata repository whether the entry point
 * is a singleton view. If it is not, launches pass straight to the wrapped strategy and callbacks
 * do nothing. Each singleton entry point gets a lazily created processor that holds a current
 * state, default or executing, and a count of launches that have begun but not ended. States
 * replace each other through ChangeState: a launch or a begin callback moves the processor to
 * executing, and the count returning to zero moves it back to default.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI;
using GarlaTro.Magneto.MissionControl.UI.Components;

namespace GarlaTro.Magneto.MissionControl.MissionControlControllerStrategies.LaunchStrategies
{
    /// <summary>
    /// Acts as both the launch strategy and the observer of launch progress. The end and fault
    /// callbacks are the usual way a singleton leaves the executing state, so without them later
    /// launches would keep getting the first launch's task.
    /// </summary>
    internal sealed class LaunchEntryPointStrategySingletonDecorator :
        ILaunchEntryPointStrategy,
        IEntryPointObserver
    {
        private static readonly ILog Logger =
            LogManager.GetLogger<LaunchEntryPointStrategySingletonDecorator>();

        private readonly ILaunchEntryPointStrategy _implementation;

        private readonly IAmbassadorRepository _ambassadorRepository;

        private readonly IMetadataRepository _metadataRepository;

        private readonly IUiComponentRepository _componentRepository;

        private readonly ISplashScreenController _splashScreenController;

        private readonly TaskScheduler _backgroundTaskScheduler;

        /// <summary>
        /// Keyed by the entry point DTO, so lookups rely on its equality. Processors are added on
        /// first use and never removed here.
        /// </summary>
        private readonly Dictionary<DesktopShellApplicationEntryPointDto, SingletonEntryPointProcessor> _singletons;

        public LaunchEntryPointStrategySingletonDecorator(
            ILaunchEntryPointStrategy implementation,
            IAmbassadorRepository ambassadorRepository,
            IMetadataRepository metadataRepository,
            IUiComponentRepository componentRepository,
            ISplashScreenController splashScreenController,
            TaskScheduler backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(ambassadorRepository, nameof(ambassadorRepository));
            Guard.ArgumentIsNotNull(implementation, nameof(implementation));
            Guard.ArgumentIsNotNull(metadataRepository, nameof(metadataRepository));
            Guard.ArgumentIsNotNull(componentRepository, nameof(componentRepository));
            Guard.ArgumentIsNotNull(splashScreenController, nameof(splashScreenController));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));

            _implementation = implementation;
            _ambassadorRepository = ambassadorRepository;
            _metadataRepository = metadataRepository;
            _componentRepository = componentRepository;
            _splashScreenController = splashScreenController;
            _backgroundTaskScheduler = backgroundTaskScheduler;

            _singletons = new Dictionary<DesktopShellApplicationEntryPointDto, SingletonEntryPointProcessor>();
        }

        public Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(
            DesktopShellEntryPointLaunchRequestDto launchRequest)
        {
            Guard.ArgumentIsNotNull(launchRequest, nameof(launchRequest));

            Logger.DebugFormat("ExecuteAsync {0}", launchRequest);

            var entryPoint = launchRequest.EntryPoint;
            // Non-singleton entry points go straight to the wrapped strategy with no tracking.
            if (!TryGetSingletonProcessor(entryPoint, out var processor))
            {
                return _implementation.ExecuteAsync(launchRequest);
            }

            return processor.ExecuteAsync(launchRequest);
        }

        public Task OnBeginLaunchEntryPointAsync(DesktopShellApplicationEntryPointInstanceDto descriptor, DesktopShellOpenReason reason)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            Logger.DebugFormat("OnBeginLaunchEntryPointAsync {0}, reason={1}", descriptor, reason);

            if (TryGetSingletonProcessor(descriptor.ApplicationEntryPoint, out var processor))
            {
                return processor.OnBeginLaunchEntryPointAsync(descriptor);
            }

            // For non-singleton entry points, begin returns an already completed task and nothing
            // is counted.
            return ThreadingExtensions.TrueTask;
        }

        public void OnEndLaunchEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            Logger.DebugFormat("OnEndLaunchEntryPoint {0}", descriptor);

            if (TryGetSingletonProcessor(descriptor.ApplicationEntryPoint, out var processor))
            {
                processor.OnEndLaunchEntryPoint(descriptor);
            }
        }

        public void OnFaultedEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor, Exception error)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            Logger.DebugFormat("OnFaultedEntryPoint {0}", descriptor);

            if (TryGetSingletonProcessor(descriptor.ApplicationEntryPoint, out var processor))
            {
                processor.OnFaultedEntryPoint(error, descriptor);
            }
        }

        /// <summary>
        /// Checks the singleton flag before touching the dictionary, so processors exist only for
        /// singleton views. Creates the processor on first use under a lock, because two concurrent
        /// first calls would otherwise both try to Add the same key and Dictionary.Add would throw.
        /// </summary>
        private bool TryGetSingletonProcessor(
            DesktopShellApplicationEntryPointDto descriptor,
            out SingletonEntryPointProcessor processor)
        {
            if (!_metadataRepository.IsSingletonEntryPointView(descriptor))
            {
                processor = null;
                return false;
            }

            lock (_singletons)
            {
                if (!_singletons.TryGetValue(descriptor, out processor))
                {
                    Logger.DebugFormat("Creating singletone processor for {0}", descriptor);

                    processor = new SingletonEntryPointProcessor(this, descriptor);
                    _singletons.Add(descriptor, processor);
                }
            }

            return true;
        }

        /// <summary>
        /// Per-entry-point context for the state objects. Every public call takes _sync, so state
        /// changes and counter updates for one entry point are serialized.
        /// </summary>
        private sealed class SingletonEntryPointProcessor : ILaunchEntryPointStrategy
        {
            private static readonly ILog Logger =
                LogManager.GetLogger<SingletonEntryPointProcessor>();

            private readonly LaunchEntryPointStrategySingletonDecorator _owner;

            private readonly DesktopShellApplicationEntryPointDto _entryPoint;

            /// <summary>
            /// Starts as the default state and is swapped only through ChangeState.
            /// </summary>
            private BaseSingletonExecutionState _currentState;

            /// <summary>
            /// Number of begun launches not yet ended or faulted. For example, two begins followed
            /// by one end leave it at 1, so the state stays executing until the second end.
            /// </summary>
            private int _entryPointTaskCounter;

            private readonly object _sync = new object();

            public SingletonEntryPointProcessor(
                LaunchEntryPointStrategySingletonDecorator owner,
                DesktopShellApplicationEntryPointDto entryPoint)
            {
                _owner = owner;
                _entryPoint = entryPoint;
                _currentState = new DefaultSingletonExecutionState(this);
            }

            /// <summary>
            /// Exposes the owner's dependencies so the state classes can reach them through the
            /// processor.
            /// </summary>
            public IAmbassadorRepository AmbassadorRepository => _owner._ambassadorRepository;

            public ILaunchEntryPointStrategy Implementation => _owner._implementation;

            public ISplashScreenController SplashScreenController => _owner._splashScreenController;

            public TaskScheduler BackgroundTaskScheduler => _owner._backgroundTaskScheduler;

            /// <summary>
            /// Always returns a completed task; the state reacts synchronously while the lock is
            /// held.
            /// </summary>
            public Task OnBeginLaunchEntryPointAsync(DesktopShellApplicationEntryPointInstanceDto descriptor)
            {
                Logger.DebugFormat("OnBeginLaunchEntryPointAsync {0}", descriptor);

                lock (_sync)
                {
                    _entryPointTaskCounter++;

                    _currentState.OnBeginLaunchEntryPointAsync(descriptor);
                }

                return ThreadingExtensions.TrueTask;
            }

            public void OnEndLaunchEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor)
            {
                Logger.DebugFormat("OnEndLaunchEntryPoint {0}", descriptor);

                lock (_sync)
                {
                    _entryPointTaskCounter--;

                    // The state learns of the end only when the last outstanding launch finishes.
                    if (_entryPointTaskCounter == 0)
                    {
                        _currentState.OnEndLaunchEntryPoint();
                    }

                    // More ends than begins: going from 0 to -1 skips the state notification
                    // above, logs an error and resets the count to 0.
                    if (_entryPointTaskCounter < 0)
                    {
                        Logger.ErrorFormat("OnBeginLaunchEntryPointAsync call count doesn't correspond to OnEndLaunchEntryPoint call count for entry point {0}", descriptor);

                        _entryPointTaskCounter = 0;
                    }
                }
            }

            /// <summary>
            /// A fault is counted as an end after the state logs it. The nested lock in
            /// OnEndLaunchEntryPoint re-enters the monitor this thread already holds.
            /// </summary>
            public void OnFaultedEntryPoint(Exception error, DesktopShellApplicationEntryPointInstanceDto descriptor)
            {
                Logger.DebugFormat("OnFaultedEntryPoint {0}", descriptor);

                lock (_sync)
                {
                    _currentState.OnFaultedEntryPoint(error);

                    OnEndLaunchEntryPoint(descriptor);
                }
            }

            public Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(DesktopShellEntryPointLaunchRequestDto launchRequest)
            {
                Logger.DebugFormat("ExecuteAsync {0}", _entryPoint);

                // The state's ExecuteAsync runs inside the lock, including the wrapped strategy's
                // start in the default state. A second concurrent request therefore waits and then
                // sees the executing state.
                lock (_sync)
                {
                    return _currentState.ExecuteAsync(launchRequest);
                }
            }

            public void ChangeState(BaseSingletonExecutionState state)
            {
                Logger.DebugFormat("ChangeState to {0} for entry point {1}", state.GetType().Name, _entryPoint);

                lock (_sync)
                {
                    _currentState = state;
                }
            }

            /// <summary>
            /// Looks up existing UI components for the entry point's view factory key. The lookup
            /// is made inside the application instance built from the application id and the
            /// ambassador's ApplicationInstanceId, with the ambassador fetched through
            /// GetOrCreateAmbassador.
            /// </summary>
            public IComponent[] GetComponents(DesktopShellApplicationEntryPointDto entryPoint)
            {
                var viewKey = _owner._metadataRepository.GetEntryPointViewFactoryKey(entryPoint);

                var ambassador = _owner._ambassadorRepository.GetOrCreateAmbassador(entryPoint.ApplicationId);

                var instance = new DesktopShellApplicationInstanceDto(
                    entryPoint.ApplicationId,
                    ambassador.ApplicationInstanceId);

                return _owner._componentRepository.GetComponentsByFactoryKey(instance, viewKey);
            }
        }

        /// <summary>
        /// A state decides how a launch request and the begin, end and fault callbacks are handled
        /// for one singleton entry point.
        /// </summary>
        private abstract class BaseSingletonExecutionState
        {
            public abstract Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(DesktopShellEntryPointLaunchRequestDto launchRequest);

            public abstract void OnBeginLaunchEntryPointAsync(DesktopShellApplicationEntryPointInstanceDto descriptor);

            public abstract void OnEndLaunchEntryPoint();

            public abstract void OnFaultedEntryPoint(Exception error);
        }

        /// <summary>
        /// Idle state: nothing is launching for this entry point.
        /// </summary>
        private sealed class DefaultSingletonExecutionState : BaseSingletonExecutionState
        {
            private static readonly ILog Logger =
                LogManager.GetLogger<DefaultSingletonExecutionState>();

            private readonly SingletonEntryPointProcessor _context;

            public DefaultSingletonExecutionState(SingletonEntryPointProcessor context)
            {
                _context = context;
            }

            public override Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(
                DesktopShellEntryPointLaunchRequestDto launchRequest)
            {
                var entryPoint = launchRequest.EntryPoint;

                Logger.DebugFormat("ExecuteAsync {0}", entryPoint);

                var components = _context.GetComponents(entryPoint);
                // A view already exists: it is brought forward and its entry point is returned as
                // a completed task instead of launching again. Only the first component is used.
                if (components.Length > 0)
                {
                    Logger.DebugFormat("Found existing component for {0}", entryPoint);

                    var ambassador = _context.AmbassadorRepository.GetOrCreateAmbassador(entryPoint.ApplicationId);
                    ambassador.BringToFront(components[0].ComponentKey.Key);

                    return ThreadingExtensions.FromValue(components[0].ApplicationEntryPoint);
                }

                // The returned task comes from this completion source rather than from the inner
                // task. The executing state can then hold it before the wrapped strategy is even
                // called.
                var executionTaskSource = new TaskCompletionSource<DesktopShellApplicationEntryPointInstanceDto>();
                var executingState = new ExecutingSingletonExecutionState(_context, executionTaskSource.Task);

                // Switching before calling the wrapped strategy means any begin callback or
                // request during the call already finds the executing state.
                _context.ChangeState(executingState);

                Task<DesktopShellApplicationEntryPointInstanceDto> implementationTask;
                try
                {
                    implementationTask = _context.Implementation.ExecuteAsync(launchRequest);
                }
                catch (Exception ex)
                {
                    // A synchronous throw faults the shared task, restores the default state so
                    // later launches are not blocked, and rethrows to the caller.
                    executionTaskSource.TrySetException(ex);
                    _context.ChangeState(new DefaultSingletonExecutionState(_context));
                    throw;
                }

                // The inner task's outcome is copied into the completion source on the background
                // scheduler.
                implementationTask
                    .ContinueSynchronouslyWith(
                        t => t.CopyToTaskCompletionSource(executionTaskSource),
                        _context.BackgroundTaskScheduler);

                return executionTaskSource.Task;
            }

            /// <summary>
            /// A begin callback that arrives while idle, not started through ExecuteAsync, still
            /// marks the entry point as executing. It uses a completed task that carries the
            /// descriptor.
            /// </summary>
            public override void OnBeginLaunchEntryPointAsync(DesktopShellApplicationEntryPointInstanceDto descriptor)
            {
                Logger.DebugFormat("OnBeginLaunchEntryPointAsync {0}", descriptor);

                var executingState = new ExecutingSingletonExecutionState(
                    _context, 
                    ThreadingExtensions.FromValue(descriptor));
                
                _context.ChangeState(executingState);
            }

            /// <summary>
            /// The count reaching zero while idle needs no state change; it is only logged.
            /// </summary>
            public override void OnEndLaunchEntryPoint()
            {
                Logger.DebugFormat("OnEndLaunchEntryPoint");
            }

            public override void OnFaultedEntryPoint(Exception error)
            {
                Logger.Error("OnFaultedEntryPoint", error);
            }
        }

        /// <summary>
        /// A launch is in flight. Repeated requests share its task instead of launching again.
        /// </summary>
        private sealed class ExecutingSingletonExecutionState : BaseSingletonExecutionState
        {
            private static readonly ILog Logger =
                LogManager.GetLogger<ExecutingSingletonExecutionState>();

            private readonly SingletonEntryPointProcessor _context;

            /// <summary>
            /// The task handed to every request made while this state is current.
            /// </summary>
            private readonly Task<DesktopShellApplicationEntryPointInstanceDto> _executionTask;

            public ExecutingSingletonExecutionState(
                SingletonEntryPointProcessor context,
                Task<DesktopShellApplicationEntryPointInstanceDto> executionTask)
            {
                _context = context;
                _executionTask = executionTask;
            }

            public override Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(
                DesktopShellEntryPointLaunchRequestDto launchRequest)
            {
                var entryPoint = launchRequest.EntryPoint;

                Logger.DebugFormat("ExecuteAsync {0}", entryPoint);

                // When the running launch's task completes, the splash screen for its result is
                // brought to the front. Reading Result on a faulted task throws there.
                _executionTask
                    .ContinueSynchronouslyWith(t =>
                        {
                            _context.SplashScreenController.BringToFront(t.Result);
                        }, _context.BackgroundTaskScheduler)
                    .ContinueSynchronouslyWith(t =>
                        {
                            // The second continuation checks the first one's task and logs any
                            // exception it carries, including a failed BringToFront or a faulted
                            // launch.
                            if (t.Exception != null)
                            {
                                Logger.Error("Error happened while bringing splash screen window to front.", t.Exception);
                            }
                        }, _context.BackgroundTaskScheduler);

                // Returns the same task as the original request, so all callers observe one
                // launch.
                return _executionTask;
            }

            public override void OnBeginLaunchEntryPointAsync(DesktopShellApplicationEntryPointInstanceDto descriptor)
            {
                Logger.DebugFormat("OnBeginLaunchEntryPointAsync {0}", descriptor);
            }

            /// <summary>
            /// Reached when the outstanding count drops to zero, so the next request is handled by
            /// the default state again.
            /// </summary>
            public override void OnEndLaunchEntryPoint()
            {
                Logger.Debug("OnEndLaunchEntryPoint");

                var defaultState = new DefaultSingletonExecutionState(_context);
                _context.ChangeState(defaultState);
            }

            public override void OnFaultedEntryPoint(Exception error)
            {
                // Faults are only logged here; the processor's end handling moves the state back
                // to default.
                Logger.Error("OnFaultedEntryPoint", error);
            }
        }
    }
}
