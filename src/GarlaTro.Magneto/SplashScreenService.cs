/*
 * Opens splash sessions, each on its own STA thread with its own WPF dispatcher. OpenAsync wraps
 * the request in a TaskCompletionSource and pushes it into a subject. The subscription set up in
 * the constructor moves that request onto the default Rx scheduler and passes it through Pace to
 * ProcessRequest, which starts the dedicated thread. That thread builds the session, adds it to
 * the repository, completes the caller's task and runs the dispatcher loop until the session emits
 * an OnShutdownEvent.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Controls.Definitions;
using GarlaTro.Magneto.Contracts;
using GarlaTro.Magneto.Extensions;
using GarlaTro.Magneto.Model.Event;
using GarlaTro.Magneto.Model.Session;
using GarlaTro.Magneto.Model.Stage;
using GarlaTro.Magneto.New;
using GarlaTro.Magneto.New.Controllers;
using GarlaTro.Magneto.New.Views;
using Scheduler = System.Reactive.Concurrency.Scheduler;
using Subject = System.Reactive.Subjects.Subject<System.Threading.Tasks.TaskCompletionSource<GarlaTro.Magneto.Contracts.ISplashSession>>;

namespace GarlaTro.Magneto
{
    public sealed class SplashScreenService : ISplashScreenService
    {
        private static readonly ILog Logger = LogManager.GetLogger<SplashScreenService>();
        /// <summary>
        /// Carries pending requests from OpenAsync to the paced subscription; the request object
        /// itself travels as the task's AsyncState.
        /// </summary>
        private readonly Subject _requests;
        private readonly IStageStrategy _strategy;
        private readonly ISessionsRepository _repository;
        private readonly Func<ICurrentStageFilter> _stageFilterFactory;
        /// <summary>
        /// Holds the subscription to _requests; disposing it stops further requests from reaching
        /// ProcessRequest.
        /// </summary>
        private readonly IDisposable _disposable;
        public SplashScreenService(int delayMs)
        {
            _strategy = new PreferFiniteStageStrategy();
            _requests = new Subject();
            _repository = new SessionsRepository();
            _stageFilterFactory = () => new CurrentStageFilter();
            _disposable = 
                _requests
                .ObserveOn(Scheduler.Default)
                .Pace(TimeSpan.FromMilliseconds(delayMs))
                .Subscribe(ProcessRequest);
        }

        /// <summary>
        /// Delegates with a delayMs of zero for Pace.
        /// </summary>
        public SplashScreenService()
            :this(0)
        {
        }
        
        public Task<ISplashSession> OpenAsync(ISplashRequest request)
        {
            var completionSource = new TaskCompletionSource<ISplashSession>(request);
            AddRequest(completionSource);
            return completionSource.Task;
        }

        public void Dispose()
        {
            _repository.Dispose();
            _disposable.Dispose();
        }

        /// <summary>
        /// Catches failures thrown while the thread is being set up or started, so that the
        /// caller's task faults instead of the exception escaping into the Rx pipeline.
        /// </summary>
        private void ProcessRequest(TaskCompletionSource<ISplashSession> completionSource)
        {
            var request = (ISplashRequest)completionSource.Task.AsyncState;
            try
            {
                OpenDedicated(request, completionSource);
            }
            catch (Exception exception)
            {
                Logger.ErrorFormat("Failed to open a dedicated session for request: {0}", exception, request);
                completionSource.TrySetException(exception);
            }
        }

        private void AddRequest(TaskCompletionSource<ISplashSession> completionSource)
        {
            _requests.OnNext(completionSource);
        }

        private void OpenDedicated(ISplashRequest request, TaskCompletionSource<ISplashSession> sessionSource)
        {
            var dedicatedThread = new Thread(() =>
            {
                try
                {
                    // Installs a dispatcher context first, because
                    // FromCurrentSynchronizationContext throws when the current context is null;
                    // the resulting scheduler runs its work on this thread.
                    SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
                    var context = TaskScheduler.FromCurrentSynchronizationContext(); 
                    var splashSession = CreateSplashSession(request, context);
                    _repository.Add(splashSession);
                    // The session is published before Dispatcher.Run, which blocks this thread
                    // until shutdown.
                    sessionSource.SetResult(splashSession);
                    ShutdownDispatcherOnClose(splashSession, Dispatcher.CurrentDispatcher);
                    Dispatcher.Run();
                }
                catch (Exception exception)
                {
                    Logger.ErrorFormat("Failed to open a dedicated session for request: {0}", exception, request);
                    // TrySetException is used because SetResult may already have succeeded when a
                    // later step throws.
                    sessionSource.TrySetException(exception);
                }
            });

            // WPF windows need an STA thread, and the apartment state can only be set before
            // Start.
            dedicatedThread.SetApartmentState(ApartmentState.STA);
            dedicatedThread.Name = string.Format("UI thread - {0}", request.ApplicationInfo);
            dedicatedThread.Start();
        }

        private ISplashSession CreateSplashSession(ISplashRequest request, TaskScheduler scheduler)
        {
            var repository = new StageRepository();
            var eventsAggregator = new EventsAggregator(repository);
            var factory = new StageSubscriptionFactory(eventsAggregator, repository, _strategy);
            // Created on the dedicated thread, so the window belongs to that thread's dispatcher;
            // the wrapper receives that thread's scheduler.
            ISplashController controller = new SplashController(new SplashHostWindow());
            controller = new TaskSchedulerSplashController(controller, scheduler);
            return new SplashSession(request, controller, eventsAggregator, factory,
                _stageFilterFactory(), new StageViewModelFactory(), Scheduler.Default, TaskScheduler.Default);
        }

        private void ShutdownDispatcherOnClose(ISplashSession session, Dispatcher dispatcher)
        {
            var visitor = new SplashEventVisitor(dispatcher);
            session.EventsObservable.Subscribe(sessionEvent => sessionEvent.Accept(visitor));
        }

        private sealed class SplashEventVisitor : BaseSplashEventVisitor
        {
            private readonly Dispatcher _dispatcher;
            public SplashEventVisitor(Dispatcher dispatcher)
            {
                _dispatcher = dispatcher;
            }

            public override void Visit(ShowStartEvent showEvent)
            {/* do nothing */}
            
            public override void Visit(OnShutdownEvent onShutdownEvent)
            {
                // Queues the shutdown at Background priority, so pending higher-priority work runs
                // first; Dispatcher.Run then returns and the thread ends.
                _dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
            }
        }
    }
}
