/*
 * Saves the desktop shell layout automatically, triggered by a periodic timer and by change
 * notifications pushed in through NotifyLayoutWindowsChanged. Initialize must run first: it loads
 * the preferences, merges both triggers into one sampled observable, and subscribes a handler that
 * schedules SaveLayout on the thread pool. The subscription is disposed when the toolbar context
 * reports shutdown. Notifications raised before Initialize, or when both intervals are null, reach
 * only the empty default handler and cause no save.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Toolbar.Foundation.Model.LayoutService;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    [ManualRegistration]
    internal sealed class DesktopShellLayoutService : IDesktopShellLayoutService, IToolbarApplicationService
    {
        private readonly ISchedulerProvider _schedulerProvider;
        private readonly IMissionControlForToolbar _desktopShellServiceConsumer;
        private readonly IToolbarContext _toolbarContext;
        /// <summary>
        /// Invoked inside Initialize rather than in the constructor, so preferences are fetched
        /// only when the service starts.
        /// </summary>
        private readonly Func<IDesktopShellLayoutPreferencesProvider> _preferencesProviderFactory;
        private IDisposable _subscription;

        private static readonly ILog Log = LogManager.GetLogger<DesktopShellLayoutService>();

        public DesktopShellLayoutService (ISchedulerProvider schedulerProvider,
                                          IMissionControlForToolbar desktopShellServiceConsumer,
                                          IToolbarContext toolbarContext,
                                          Func<IDesktopShellLayoutPreferencesProvider> preferencesProviderFactory)
        {
            _schedulerProvider = schedulerProvider;
            _desktopShellServiceConsumer = desktopShellServiceConsumer;
            _toolbarContext = toolbarContext;
            _preferencesProviderFactory = preferencesProviderFactory;
        }

        public async Task Initialize ()
        {
            DesktopShellLayoutPreferences preferences = await _preferencesProviderFactory().GetPreferences().ConfigureAwait(false);
            Log.InfoFormat("Initializing saving layout job using the preferences: {0}", preferences);

            // With both modes off, neither the subscription nor the shutdown handler is created,
            // so _subscription stays null and is never disposed.
            if ((preferences.AutoSaveIntervalSec == null) && (preferences.AutoSaveOnChangeIntervalSec == null))
            {
                Log.Info("Layout auto-save is disabled");
                return;
            }

            IObservable<System.Reactive.Unit> timerObservable;
            if (preferences.AutoSaveIntervalSec != null)
            {
                var interval = TimeSpan.FromSeconds(preferences.AutoSaveIntervalSec.Value);
                // Timer waits one interval before its first tick and then repeats, so with 300
                // seconds it ticks at 300, 600, 900 and so on.
                timerObservable = System.Reactive.Linq.Observable
                    .Timer(interval, interval, _schedulerProvider.ThreadPool)
                    .Select(_ => System.Reactive.Unit.Default);
            }
            else
            {
                // Never neither emits nor completes, so only change notifications can lead to a
                // save.
                timerObservable = System.Reactive.Linq.Observable.Never<System.Reactive.Unit>();
            }

            // At least one interval is non-null here, so .Value cannot throw. For example, with
            // on-change null and periodic 300, changes are sampled every 300 seconds.
            var saveOnChangeInterval = TimeSpan.FromSeconds(preferences.AutoSaveOnChangeIntervalSec ?? preferences.AutoSaveIntervalSec.Value);

            // The Mission Control issues several layout changes in row, therefore we throttle
            // several layout changes in row into single one, so it saves the geometry once for them.
            IObservable<System.Reactive.Unit> observable = System.Reactive.Linq.Observable
                .Where(
                    System.Reactive.Linq.Observable.Sample(
                        System.Reactive.Linq.Observable.Merge(
                            System.Reactive.Linq.Observable.FromEvent(x => LayoutWindowsChanged += x, x => LayoutWindowsChanged -= x),
                            timerObservable),
                        saveOnChangeInterval,
                        _schedulerProvider.ThreadPool),
                    _ => !_toolbarContext.IsShuttingDown);

            // Sample emits at each tick of saveOnChangeInterval only if something arrived since
            // the previous tick, so ten changes within 30 seconds give one save. Periodic timer
            // ticks pass through the same sampler and may be delayed by up to one sampling
            // interval. The Where check drops ticks once shutdown has begun.
            _subscription = observable.Subscribe(
                                                 _ =>
                                                 {
                                                     Log.Info("Saving Magneto layout");
                                                     // SaveLayout is scheduled on the thread pool and not
                                                     // awaited, so this callback returns at once. A
                                                     // failed save goes to IgnoreAwait with the log and
                                                     // message and does not fault this subscription.
                                                     TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => _desktopShellServiceConsumer.SaveLayout(), CancellationToken.None), Log,
                                                                            "Exception while saving Magneto layout");
                                                 },
                                                 ex =>
                                                 {
                                                     Log.Error("Layout change subscription error", ex);
                                                 },
                                                 () =>
                                                 {
                                                     Log.Info("Layout change subscription completed");
                                                 });

            _toolbarContext.ToolbarShuttingDown += (RegisterAsyncOperation operation) =>
                                                   {
                                                       Log.Info("Disposing subscription");
                                                       // Disposing stops both the timer and the event
                                                       // subscription, so no further save is scheduled
                                                       // after shutdown is signalled.
                                                       _subscription.Dispose();
                                                   };

            Log.Info("Subscribed to layout changes");
        }

        /// <summary>
        /// Initialized with an empty delegate so raising it with no listeners does not throw a
        /// NullReferenceException.
        /// </summary>
        private event Action LayoutWindowsChanged = delegate { };

        public void NotifyLayoutWindowsChanged ()
        {
            Log.Debug("Notifying layout windows changed");
            LayoutWindowsChanged();
        }
    }
}
