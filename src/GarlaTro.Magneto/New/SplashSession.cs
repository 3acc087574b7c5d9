/*
 * Wraps one splash window behind a controller: public calls become command objects passed to the
 * controller's Execute, and controller events come back through a visitor that republishes them as
 * session events on a replaying subject. A second visitor handles stage events from the
 * aggregator's internal stream after the current-stage filter. A stage change builds a new stage
 * view model and hands it to the controller, and later progress updates go to that model. The
 * constructor subscribes to both streams before sending the initial commands, and a closed event
 * from the controller disposes both subscriptions.
 */
using System;
using System.Linq;
using System.Windows;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;


using Common.Logging;

using GarlaTro.Magneto.Contracts;
using GarlaTro.Magneto.Model.Stage;

using GarlaTro.Magneto.ViewModel;
using GarlaTro.Magneto.Model.Event;
using GarlaTro.Magneto.New.Controllers.Events;
using GarlaTro.Magneto.New.Controllers;
using GarlaTro.Magneto.New.Controllers.Commands;

namespace GarlaTro.Magneto.New
{
    using C = BrariVan.Common;

    internal sealed class SplashSession : ISplashSession
    {
        private readonly ISplashController _controller;

        private readonly IStageSubscriptionFactory _factory;

        private readonly IStageViewModelFactory _stageViewModelFactory;

        /// <summary>
        /// Replays every event already published to each later subscriber, so observers that
        /// subscribe after the constructor returns still see what was raised during initialization;
        /// the immediate scheduler delivers events on the thread that calls OnNext.
        /// </summary>
        private readonly ReplaySubject<ISplashEvent> _eventsObservable;

        private readonly IDisposable _controllerSubscription;

        private readonly IDisposable _stageSubscription;

        public Guid Id { get; private set; }

        public IObservable<ISplashEvent> EventsObservable
        {
            get { return _eventsObservable; }
        }

        public IWindowInfo WindowInfo
        {
            // Sends a query command, then blocks on its task's Result until the controller
            // completes it, so the value is read synchronously; a faulted task rethrows here
            // wrapped in an AggregateException.
            get
            {
                var command = new WindowInfoSplashControllerCommand();
                _controller.Execute(command);
                return command.WindowInfoTask.Result;
            }
        }

        public SplashSession(
            ISplashRequest request,
            ISplashController controller,
            IEventsAggregator aggregator,
            IStageSubscriptionFactory factory,
            ICurrentStageFilter stageFilter,
            IStageViewModelFactory stageViewModelFactory,
            IScheduler scheduler,
            TaskScheduler taskScheduler)
        {
            C.Guard.ArgumentIsNotNull(aggregator, "aggregator");
            C.Guard.ArgumentIsNotNull(factory, "factory");
            C.Guard.ArgumentIsNotNull(stageFilter, "stageFilter");
            C.Guard.ArgumentIsNotNull(scheduler, "scheduler");
            C.Guard.ArgumentIsNotNull(taskScheduler, "taskScheduler");
            C.Guard.ArgumentIsNotNull(stageViewModelFactory, "stageViewModelFactory");

            Id = Guid.NewGuid();
            _controller = controller;
            _factory = factory;
            _stageViewModelFactory = stageViewModelFactory;
            _eventsObservable = new ReplaySubject<ISplashEvent>(Scheduler.Immediate);

            // Both visitors read the owner's fields, so the controller and factories are assigned
            // above before either subscription starts.
            var controllerEventVisitor = new ControllerEventVisitor(this);
            _controllerSubscription = _controller.Subscribe(controllerEvent => controllerEvent.Accept(controllerEventVisitor));

            var stageEventVisitor = new StageEventVisitor(this);
            // Only internal events that pass the current-stage filter reach the stage visitor, and
            // each event dispatches itself to the matching Visit overload.
            _stageSubscription = aggregator.InternalEvents.Where(stageFilter.Filter).Subscribe(stageEvent => stageEvent.Accept(stageEventVisitor));

            // Runs after both subscriptions exist, so controller events raised while the window is
            // being set up reach the replay subject.
            Initialize(request);
        }

        public void AdjustPosition(Point leftTopCorner)
        {
            _controller.Execute(new WindowPositionSplashControllerCommand(leftTopCorner));
        }

        public void AdjustSize(Size size)
        {
            _controller.Execute(new WindowSizeSplashControllerCommand(size));
        }

        public void AdjustSizeAndPosition(Rect sizeAndPosition)
        {
            _controller.Execute(new WindowRectSplashControllerCommand(sizeAndPosition));
        }

        public void AdjustWindowState(WindowState windowState)
        {
            _controller.Execute(new WindowStateSplashControllerCommand(windowState));
        }

        /// <summary>
        /// Delegates wholly to the stage subscription factory; the session keeps no reference to
        /// the returned observer here or to the returned disposable below, so the caller owns them.
        /// </summary>
        public IObserver<IUnitProgress> StartFiniteStage(IFiniteStage stage, IUnitProgress target)
        {
            return _factory.CreateFinite(stage, target);
        }

        public IDisposable StartIndefiniteStage(IIndefiniteStage stage)
        {
            return _factory.CreateIndefinite(stage);
        }

        public void SetBehindWindow(IntPtr window)
        {
            _controller.Execute(new BehindWindowSplashControllerCommand(window));
        }

        public void Freeze()
        {
            _controller.Execute(FreezeSplashControllerCommand.Default);
        }

        public void Close()
        {
            _controller.Execute(CloseSplashControllerCommand.Default);
        }

        public void BringToFront()
        {
            _controller.Execute(BringToFronthControllerCommand.Default);
        }

        /// <summary>
        /// Stops both inbound streams; called from the closed-event handler after the shutdown
        /// event has been published.
        /// </summary>
        private void OnClosed()
        {
            _controllerSubscription.Dispose();
            _stageSubscription.Dispose();
        }

        private void Initialize(ISplashRequest request)
        {
            // The initial stage must be an indefinite stage, because this cast throws
            // InvalidCastException for any other stage type.
            StartIndefiniteStage((IIndefiniteStage)request.InitialStage);

            // Sends the application info and snapshot first, then the window rectangle and state,
            // and only then the show command, so the window is configured before it appears.
            var splashInfoCommand = new SplashInfoControllerCommand
                (
                    request.ApplicationInfo.Name,
                    request.ApplicationInfo.Version,
                    request.ApplicationInfo.Icon,
                    request.ApplicationInfo.BrandIcon,
                    request.Snapshot
                );

            _controller.Execute(splashInfoCommand);
            _controller.Execute(new WindowRectSplashControllerCommand(request.WindowInfo.WindowRect));           
            _controller.Execute(new WindowStateSplashControllerCommand(request.WindowInfo.WindowState));
            _controller.Execute(ShowWindowSplashControllerCommand.Default);
        }

        /// <summary>
        /// Turns each controller event into the matching session event, with this session as its
        /// source, and publishes it on the replay subject.
        /// </summary>
        private sealed class ControllerEventVisitor : ISplashControllerEventVisitor
        {
            private readonly SplashSession _owner;

            public ControllerEventVisitor(SplashSession owner)
            {
                _owner = owner;
            }

            public void Visit(PositionChangedSplashControllerEvent splashEvent)
            {
                C.Guard.ArgumentIsNotNull(splashEvent, "splashEvent");
                
                _owner._eventsObservable.OnNext(new PositionChangedEvent(_owner, splashEvent.Position));
            }

            public void Visit(FreezedSplashControllerEvent splashEvent)
            {
                C.Guard.ArgumentIsNotNull(splashEvent, "splashEvent");
                _owner._eventsObservable.OnNext(new OnFreezedEvent(_owner));
            }

            public void Visit(ClosedSplashControllerEvent splashEvent)
            {
                C.Guard.ArgumentIsNotNull(splashEvent, "splashEvent");
                // The shutdown event is published before the subscriptions are disposed, so
                // observers receive it; after that, nothing from either stream reaches the
                // session.
                _owner._eventsObservable.OnNext(new OnShutdownEvent(_owner));
                _owner.OnClosed();
            }

            public void Visit(ShowAnimationStartedSplashControllerEvent splashEvent)
            {
                C.Guard.ArgumentIsNotNull(splashEvent, "splashEvent");
                _owner._eventsObservable.OnNext(new ShowStartEvent(_owner));
            }

            public void Visit(ShowAnimationCompletedSplashControllerEvent splashEvent)
            {
                C.Guard.ArgumentIsNotNull(splashEvent, "splashEvent");
                _owner._eventsObservable.OnNext(new ShowCompleteEvent(_owner));
            }
        }

        /// <summary>
        /// Tracks the current stage's view model; the lock in the two stage handlers keeps a
        /// replacement and a progress update from interleaving when events arrive on different
        /// threads.
        /// </summary>
        private sealed class StageEventVisitor : ISplashInternalEventVisitor
        {
            private readonly SplashSession _owner;

            private readonly object _sync = new object();

            private IStageViewModel _stageViewModel;

            public StageEventVisitor(SplashSession owner)
            {
                _owner = owner;
            }

            public void Visit(AdjustSizeAndPositionEvent splashEvent)
            {
                C.Guard.ArgumentIsNotNull(splashEvent, "splashEvent");
            }

            public void Visit(AdjustPositionEvent splashEvent)
            {
                C.Guard.ArgumentIsNotNull(splashEvent, "splashEvent");
            }

            public void Visit(AdjustSizeEvent splashEvent)
            {
                C.Guard.ArgumentIsNotNull(splashEvent, "splashEvent");
            }

            public void Visit(AdjustWindowStateEvent splashEvent)
            {
                C.Guard.ArgumentIsNotNull(splashEvent, "splashEvent");
            }

            public void Visit(OnInternalShutdownEvent shutdownEventEvent)
            {
                C.Guard.ArgumentIsNotNull(shutdownEventEvent, "splashEvent");
            }

            public void Visit(StageChangeEvent splashEvent)
            {
                C.Guard.ArgumentIsNotNull(splashEvent, "splashEvent");

                lock (_sync)
                {
                    // Each stage change replaces the previous view model outright, and the new
                    // model is sent to the controller inside the lock, so a progress update waits
                    // until the controller has received it.
                    _stageViewModel = _owner._stageViewModelFactory.Create(splashEvent.Descriptor.Stage, splashEvent.Descriptor.Target);                    
                    _owner._controller.Execute(new StageSplashControllerCommand(_stageViewModel));
                }
            }

            public void Visit(UpdateStageEvent updateEvent)
            {
                C.Guard.ArgumentIsNotNull(updateEvent, "updateEvent");

                lock (_sync)
                {
                    // Progress that arrives before the first stage change has no model to update
                    // and is dropped.
                    if(_stageViewModel != null)
                    {
                        _stageViewModel.Update(updateEvent.Progress);
                    }
                }
            }
        }
    }
}
