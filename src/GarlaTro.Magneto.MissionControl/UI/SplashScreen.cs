/*
 * Drives the splash window for one application entry point as a state machine. Every public call
 * takes _sync and delegates to the current state. SetState swaps the state, initializes it and
 * replays the last progress report, so a newly opened splash shows current progress at once. The
 * Initial state asks the window strategy for a splash request and opens a session, possibly after
 * a short delay. Once the session exists, the Initialized state drives it with progress and reacts
 * to its events. Closing, errors and failures lead to the Closed state, which ignores every call.
 * Continuations run on the injected task factory's scheduler.
 */
namespace GarlaTro.Magneto.MissionControl.UI
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading.Tasks;
    using System.Windows;
    using Ambassador.Contracts;
    using BrariVan.Common;
    using Common.Logging;
    using GarlaTro.UI.Contracts.Windows;
    using BrariVan.Common.Extensions;
    using BrariVan.Common.Threading;
    using Contracts;
    using GarlaTro.Magneto.Contracts;
    using Threading;
    using UI.WindowStrategies;
    using GarlaTro.UI.WinAPI;

    internal sealed class SplashScreen : ISplashScreen
    {
        private readonly IWindowsApi _api;

        private readonly object _sync = new object();

        private readonly ISplashScreenService _service;

        private readonly ISplashScreenWindowStrategy _splashScreenWindowStrategy;

        private readonly DesktopShellApplicationEntryPointInstanceDto _entryPoint;

        private readonly IDelayTaskFactory _delayTaskFactory;

        private readonly TaskFactory _taskFactory;

        /// <summary>
        /// Kept so that SetState can replay it into each new state.
        /// </summary>
        private DesktopShellProgressDto _lastProgressReport;

        private BaseSplashScreenState _state;

        public SplashScreen(
            IWindowsApi api,
            ISplashScreenService service,
            ISplashScreenWindowStrategy splashScreenWindowStrategy,
            DesktopShellApplicationEntryPointInstanceDto entryPoint,
            IDelayTaskFactory delayTaskFactory,
            TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(api, nameof(api));
            Guard.ArgumentIsNotNull(service, nameof(service));
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));
            Guard.ArgumentIsNotNull(splashScreenWindowStrategy, nameof(splashScreenWindowStrategy));
            Guard.ArgumentIsNotNull(delayTaskFactory, nameof(delayTaskFactory));
            Guard.ArgumentIsNotNull(entryPoint, nameof(entryPoint));
            _api = api;
            _service = service;
            _splashScreenWindowStrategy = splashScreenWindowStrategy;
            _entryPoint = entryPoint;
            _delayTaskFactory = delayTaskFactory;
            _taskFactory = taskFactory;
            _state = new InitialSplashScreenState();
        }

        public ISplashScreenService Service => _service;

        public IWindowsApi WindowsApi => _api;

        public TaskScheduler Scheduler => _taskFactory.Scheduler;

        public DesktopShellApplicationEntryPointInstanceDto EntryPoint => _entryPoint;


        public void Report(DesktopShellProgressDto report)
        {
            Guard.ArgumentIsNotNull(report, nameof(report));
            lock (_sync)
            {
                // The current state sees the report before it is stored; a state that ignores
                // reports still has it replayed after the next transition.
                _state.OnReport(report);
                _lastProgressReport = report;
            }
        }

        public void Show()
        {
            lock (_sync)
            {
                _state.Show(this);
            }
        }

        public void Show(WindowLayout window)
        {
            Guard.ArgumentIsNotNull(window, nameof(window));
            lock (_sync)
            {
                _state.Show(this, window);
            }
        }

        public Task<bool> ShowWindowAndCloseSplashScreen(IAmbassadorWindowComponentDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            lock (_sync)
            {
                // States that do not handle this return an already completed false task.
                return _state.ShowWindowAndCloseSplashScreen(this, descriptor);
            }
        }

        public void Error()
        {
            lock (_sync)
            {
                _state.Error(this);
            }
        }

        public void BringToFront()
        {
            lock (_sync)
            {
                _state.BringToFront();
            }
        }

        private void SetState(BaseSplashScreenState newState)
        {
            // Monitor locks are reentrant, so states may call SetState from inside a public method
            // that already holds _sync.
            lock (_sync)
            {
                _state = newState;
                // Initialize runs after the field is assigned, so continuations it schedules find
                // the new state current.
                newState.Initialize();
                if (_lastProgressReport != null)
                {
                    _state.OnReport(_lastProgressReport);
                }
            }
        }

        /// <summary>
        /// Both callbacks tell the window strategy what happened to this entry point's splash
        /// window.
        /// </summary>
        private void OnCloseSplashWindow()
        {
            _splashScreenWindowStrategy.OnClose(_entryPoint);
        }

        private void OnMoveSplashWindow(Point position)
        {
            _splashScreenWindowStrategy.OnMove(_entryPoint, position);
        }

        /// <summary>
        /// Every member defaults to a no-op, so a state ignores any call it does not override.
        /// </summary>
        private abstract class BaseSplashScreenState
        {
            public virtual void Initialize() {}

            public virtual void Show(SplashScreen context) {}

            public virtual void Show(SplashScreen context, WindowLayout window) { }
            
            public virtual Task<bool> ShowWindowAndCloseSplashScreen(
                SplashScreen context,
                IAmbassadorWindowComponentDescriptor descriptor)
            {
                return ThreadingExtensions.FalseTask;
            }

            public virtual void Error(SplashScreen context) { }

            public virtual void OnReport(DesktopShellProgressDto report) {}

            public virtual void BringToFront() { }
        }

        /// <summary>
        /// A single shared, stateless instance; it overrides nothing, so every call after closing
        /// is ignored.
        /// </summary>
        private sealed class ClosedSplashScreenState : BaseSplashScreenState
        {
            public static readonly ClosedSplashScreenState Instance = new ClosedSplashScreenState();

            private ClosedSplashScreenState() {}
        }

        private sealed class InitializingSplashScreenState : BaseSplashScreenState
        {
            private static readonly ILog Logger = LogManager.GetLogger<InitializingSplashScreenState>();

            private readonly SplashScreen _context;

            private readonly Task<ISplashSession> _splashTask;

            /// <summary>
            /// Starts as the open task and becomes the continuation that swaps the state, so calls
            /// made meanwhile wait until the next state is current.
            /// </summary>
            private volatile Task _initializationTask;

            public InitializingSplashScreenState(SplashScreen context, Task<ISplashSession> splashTask)
            {
                _context = context;
                _splashTask = splashTask;
                _initializationTask = splashTask;
            }

            public override void Initialize()
            {
                Logger.Info($"{nameof(Initialize)}");
                _initializationTask = _splashTask.ContinueWith(OnSplashCreated, _context.Scheduler);
            }

            public override Task<bool> ShowWindowAndCloseSplashScreen(
                SplashScreen context,
                IAmbassadorWindowComponentDescriptor descriptor)
            {
                Logger.InfoFormat($"{nameof(ShowWindowAndCloseSplashScreen)} {{0}}", descriptor);
                // Once initialization has finished, the call is dispatched again through the
                // context and reaches the Initialized or Closed state. The nested task is then
                // flattened, so the caller gets the inner bool.
                return _initializationTask.ContinueWith(
                    _ => context.ShowWindowAndCloseSplashScreen(descriptor),
                    context.Scheduler).Unwrap(context.Scheduler);
            }

            public override void Error(SplashScreen context)
            {
                Logger.InfoFormat($"{nameof(Error)} {{0}}", context.EntryPoint);
                // The same re-dispatch is used for Error; its resulting task is not returned.
                _initializationTask.ContinueWith(_ => context.Error(), context.Scheduler);
            }

            private void OnSplashCreated(Task<ISplashSession> splashTask)
            {
                // A faulted open closes the state machine and still notifies the strategy, as a
                // normal shutdown would.
                if (splashTask.Exception is not null)
                {
                    Logger.Error($"{nameof(OnSplashCreated)} on failed task", splashTask.Exception);
                    _context.SetState(ClosedSplashScreenState.Instance);
                    _context.OnCloseSplashWindow();
                    return;
                }

                // The task has already completed here, so Result does not block.
                var splashSession = splashTask.Result;
                var state = new InitializedSplashScreenState(_context, splashSession);
                _context.SetState(state);
            }
        }

        /// <summary>
        /// Turns progress reports into splash stages and splash events into window actions.
        /// _showSource completes once: true when a freeze finds a pending window, false on
        /// shutdown. TrySetResult lets the first of these win.
        /// </summary>
        private sealed class InitializedSplashScreenState : BaseSplashScreenState, ISplashEventVisitor
        {
            private readonly TaskCompletionSource<bool> _showSource = new TaskCompletionSource<bool>();

            private readonly SplashScreen _context;

            private readonly ISplashSession _session;

            /// <summary>
            /// Keyed by message text, so each distinct message owns at most one stage.
            /// </summary>
            private readonly ConcurrentDictionary<string, IDisposable> _messageReports =
                new ConcurrentDictionary<string, IDisposable>();

            private readonly ConcurrentDictionary<string, IObserver<IUnitProgress>> _percentageReports =
                new ConcurrentDictionary<string, IObserver<IUnitProgress>>();

            /// <summary>
            /// Written by ShowWindowAndCloseSplashScreen and read when the freeze event arrives,
            /// which may happen on another thread.
            /// </summary>
            private volatile IAmbassadorWindowComponentDescriptor _descriptor;

            public InitializedSplashScreenState(SplashScreen context, ISplashSession session)
            {
                Guard.ArgumentIsNotNull(session, nameof(session));
                Guard.ArgumentIsNotNull(context, nameof(context));
                _context = context;
                _session = session;
            }

            public override void Initialize()
            {
                // Each event calls back into the matching Visit overload.
                _session.EventsObservable.Subscribe(e => e.Accept(this));
            }

            public void Visit(ShowCompleteEvent showEvent) { }

            public void Visit(ShowStartEvent showEvent) {}

            public void Visit(OnShutdownEvent shutdownEvent)
            {
                _showSource.TrySetResult(false);
                _context.OnCloseSplashWindow();
            }

            public void Visit(PositionChangedEvent positionChangedEvent)
            {
                _context.OnMoveSplashWindow(positionChangedEvent.Position);
            }

            public void Visit(WindowStateChangedEvent windowStateChangedEvent) { }

            /// <summary>
            /// An Error-triggered freeze has no descriptor, so only the close runs and _showSource
            /// is left for shutdown to complete.
            /// </summary>
            public void Visit(OnFreezedEvent onFreezedEvent)
            {
                if (_descriptor is not null)
                {
                    _showSource.TrySetResult(true);
                    PrepareWindow(_descriptor);
                }

                _session.Close();
            }

            /// <summary>
            /// Switches to Closed first so later calls are ignored. _descriptor is assigned before
            /// Freeze so the freeze event can see it. The returned task completes from
            /// OnFreezedEvent or OnShutdownEvent.
            /// </summary>
            public override Task<bool> ShowWindowAndCloseSplashScreen(SplashScreen context,
                IAmbassadorWindowComponentDescriptor descriptor)
            {
                context.SetState(ClosedSplashScreenState.Instance);
                _descriptor = descriptor;
                var windowHandle = descriptor.WindowHandle;
                _session.SetBehindWindow(windowHandle);
                _session.Freeze();
                return _showSource.Task;
            }

            /// <summary>
            /// Freezes and closes immediately without storing a descriptor, so no window is
            /// prepared.
            /// </summary>
            public override void Error(SplashScreen context)
            {
                context.SetState(ClosedSplashScreenState.Instance);
                _session.Freeze();
                _session.Close();
            }

            public override void BringToFront()
            {
                _session.BringToFront();
            }

            public override void OnReport(DesktopShellProgressDto report)
            {
                if (report.IsPercentage)
                {
                    OnPercentageReport(report);
                }
                else
                {
                    OnMessageReport(report);
                }
            }

            private void PrepareWindow(IAmbassadorWindowComponentDescriptor descriptor)
            {
                var handle = descriptor.WindowHandle;
                var splashInfo = _session.WindowInfo;
                var splashRect = splashInfo.WindowRect;
                // Moving the window off-screen before it is shown means it first becomes visible
                // only once it is placed at the splash's top-left corner.
                _context.WindowsApi.SetWindowLocation(handle, -10000, -10000);
                _session.SetBehindWindow(handle);
                _context.WindowsApi.ShowWindow(handle, WindowShowOption.ShowNoActivate);
                _context.WindowsApi.SetWindowLocation(handle, splashRect.Left.ToInt(), splashRect.Top.ToInt());
                // Applies the splash window's last state to the real window.
                ShowWindow(handle, splashInfo.WindowState);
            }
            
            private void ShowWindow(IntPtr windowHandle, WindowState windowState)
            {
                // Maximized maps to Maximize, Minimized to Minimize, and any other state to
                // ShowNoActivate.
                var option = windowState == WindowState.Maximized ? WindowShowOption.Maximize :
                    windowState == WindowState.Minimized ? WindowShowOption.Minimize : WindowShowOption.ShowNoActivate;
                _context.WindowsApi.ShowWindow(windowHandle, option);
            }

            private void OnPercentageReport(DesktopShellProgressDto report)
            {
                // A percentage of 40 gives a value of 40 and a fraction of 40/100f = 0.4; a
                // missing percentage counts as 0.
                var progress = new UnitProgress(report.Percentage.GetValueOrDefault(0),
                    report.Percentage.GetValueOrDefault(0) / 100f, "%");
                // A finished step pushes its final value and completes the observer; a finish for
                // an unknown message is ignored.
                if (report.Kind == DesktopShellProgressKind.StepFinished)
                {
                    if (_percentageReports.TryRemove(report.Message, out var percentageReport))
                    {
                        percentageReport.OnNext(progress);
                        percentageReport.OnCompleted();
                    }

                    return;
                }

                if (_percentageReports.TryGetValue(report.Message, out var existingPercentageReport))
                {
                    existingPercentageReport.OnNext(progress);
                    return;
                }

                // A new stage always has a total of 100, a fraction of 1.
                var total = new UnitProgress(100, 1f, "%");
                var stage = new FiniteStage(report.Message, progress);
                var observer = _session.StartFiniteStage(stage, total);
                _percentageReports.TryAdd(report.Message, observer);
            }

            private void OnMessageReport(DesktopShellProgressDto report)
            {
                // Disposing the stage handle ends the indefinite stage on the splash.
                if (report.Kind == DesktopShellProgressKind.StepFinished)
                {
                    if (_messageReports.TryRemove(report.Message, out var messageStage))
                    {
                        messageStage.Dispose();
                    }

                    return;
                }

                // Repeated reports with the same message do not start a second stage.
                if (!_messageReports.ContainsKey(report.Message))
                {
                    var stage = new IndefiniteStage(report.Message);
                    var iproc = _session.StartIndefiniteStage(stage);
                    _messageReports.TryAdd(report.Message, iproc);
                }
            }
        }

        private sealed class InitialSplashScreenState : BaseSplashScreenState
        {
            /// <summary>
            /// Every transition out of this state first calls TryEnter on it, so whichever path
            /// enters first decides the next state.
            /// </summary>
            private readonly Latch _latch = new Latch();

            /// <summary>
            /// Wait applied before opening the splash when the request asks for Delay mode.
            /// </summary>
            private static readonly TimeSpan Delay = TimeSpan.FromSeconds(0.5);

            private static readonly ILog Logger = LogManager.GetLogger<InitialSplashScreenState>();

            public override void Show(SplashScreen context)
            {
                context._splashScreenWindowStrategy
                    .CreateSplashRequestAsync(context.EntryPoint)
                    .ContinueWith(task => OpenSplashScreen(context, task), context.Scheduler);
            }

            public override void Show(SplashScreen context, WindowLayout window)
            {
                context._splashScreenWindowStrategy
                    .CreateSplashRequestAsync(context.EntryPoint, window)
                    .ContinueWith(task => OpenSplashScreen(context, task), context.Scheduler);
            }

            public override Task<bool> ShowWindowAndCloseSplashScreen(SplashScreen screen,
                IAmbassadorWindowComponentDescriptor descriptor)
            {
                // Closes the splash before one was ever opened and returns the base class's
                // completed false task.
                if (_latch.TryEnter())
                {
                    screen.SetState(ClosedSplashScreenState.Instance);
                    return base.ShowWindowAndCloseSplashScreen(screen, descriptor);
                }

                return ThreadingExtensions.FalseTask;
            }

            public override void Error(SplashScreen screen)
            {
                if (_latch.TryEnter())
                {
                    screen.SetState(ClosedSplashScreenState.Instance);
                }
            }

            private void OpenSplashScreen(SplashScreen context,
                Task<IMissionControlSplashRequest> requestTask)
            {
                if (requestTask.Exception is not null)
                {
                    Logger.Error("OnSplashCreated on failed task", requestTask.Exception);
                    // A failed request moves to Closed only if no other transition has already
                    // taken the latch.
                    if (_latch.TryEnter())
                    {
                        context.SetState(ClosedSplashScreenState.Instance);
                        context.OnCloseSplashWindow();
                    }

                    return;
                }

                var request = requestTask.Result;
                // If a close or an error takes the latch during the delay, SetInitializingState
                // does nothing and the splash never opens.
                if (request.SplashScreenMode == SplashScreenMode.Delay)
                {
                    context._delayTaskFactory
                        .Delay(Delay)
                        .ContinueWith(_ => SetInitializingState(context, request.Request), context.Scheduler);
                }
                else
                {
                    SetInitializingState(context, request.Request);
                }
            }

            private void SetInitializingState(SplashScreen context, ISplashRequest request)
            {
                if (_latch.TryEnter())
                {
                    // The open is started before the state switch. SetState then calls the new
                    // state's Initialize, which chains OnSplashCreated onto this task.
                    var splashTask = context._service.OpenAsync(request);
                    var state = new InitializingSplashScreenState(context, splashTask);
                    context.SetState(state);
                }
            }
        }
    }
}
