/*
 * Keeps one RAM reporter per watched app process and publishes its reports as analytics events.
 * Initialize reads the watching settings, subscribes to launch and close events (skipping two
 * helper app keys) and hooks toolbar shutdown. Launch events and the two Register methods add
 * reporters to a shared concurrent dictionary; close events, process exit, shutdown and Dispose
 * remove them, report closure once and dispose them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using ApplicationProcessRamReportEvent = BrariVan.Toolbar.DataAccess.Analytic.Autopush.RamUsage.ApplicationProcessRamReportEvent;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    using Foundation.Model.AppLaunch.LaunchEvents;
    using Foundation.Model.AppLaunch.LaunchEvents.EventMessages;

    internal class ToolbarAppRamWatcher : IToolbarApplicationService, IDisposable, IProcessRamWatcher
    {
        /// <summary>
        /// Key is an internal instance id: the launch message hash code for event-driven
        /// registrations, or the process id for directly registered processes.
        /// </summary>
        private readonly ConcurrentDictionary<int, ApplicationRamReporter> _applicationWatchers =
            new ConcurrentDictionary<int, ApplicationRamReporter>();
        private IDisposable _disposable;
        private RamWatchingSettings _ramWatchingSettings;
        /// <summary>
        /// App keys excluded from launch and close events; RegisterProcess and
        /// RegisterToolbarProcess do not consult this set.
        /// </summary>
        private readonly HashSet<string> _nonReportableApps = new HashSet<string>{"TBNG-HELPER", "TBNG-STATISTICS"};
        private readonly IAppLaunchEventProvider _appLaunchEventProvider;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IRamWatcherSettingProvider _ramWatcherSettingProvider;
        private readonly IToolbarContext _toolbarContext;
        private ILog Log = LogManager.GetLogger<ToolbarAppRamWatcher>();

        public ToolbarAppRamWatcher(IAppLaunchEventProvider appLaunchEventProvider,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            IRamWatcherSettingProvider ramWatcherSettingProvider, IToolbarContext toolbarContext)
        {
            _appLaunchEventProvider = appLaunchEventProvider;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _ramWatcherSettingProvider = ramWatcherSettingProvider;
            _toolbarContext = toolbarContext;
        }

        public async Task Initialize()
        {
            // Read once here; while it is null, RegisterWatcher uses the default passed by the
            // caller instead.
            _ramWatchingSettings = await _ramWatcherSettingProvider.ReadDefaultBasedAppsSetting();

            Func<ILaunchMessage, bool> filterApps = message => !_nonReportableApps.Contains(message.AppKey);
            var launchedSubscription = _appLaunchEventProvider.LaunchedEvents
                .Where(message => filterApps(message.LaunchMessage))
                .Subscribe(AppLaunchedHandler);

            var closedSubscription = _appLaunchEventProvider.AppClosedEvents
                .Where(message => filterApps(message.LaunchMessage))
                .Subscribe(AppClosedHandler);

            // Disposing this composite ends both subscriptions and then closes every reporter
            // still registered.
            _disposable = new CompositeDisposable(launchedSubscription, closedSubscription, new ActionDisposable(CloseAllReporters));

            _toolbarContext.ToolbarShuttingDown += OnToolbarShuttingDown;
        }

        public void RegisterProcess(IProcess process, string appKey, string appInstanceId)
        {
            // The process id doubles as the dictionary key, so the exit continuation's
            // ReportClosed(process.Id) finds this same reporter.
            RegisterWatcher(process.Id, appKey, appInstanceId, process.Id);
            process.WaitForExit().ContinueWith(t => ReportClosed(process.Id));
        }

        public void RegisterToolbarProcess(Process process, string appKey, string appInstanceId)
        {
            // Supplies default settings, used only if Initialize has not set _ramWatchingSettings;
            // no exit continuation is attached, so this reporter is closed by shutdown or Dispose.
            RegisterWatcher(process.Id, appKey, appInstanceId, process.Id,
                _ramWatcherSettingProvider.GetDefaultRamWatchingSettings());
        }

        private void OnToolbarShuttingDown(RegisterAsyncOperation registerAsyncOperation)
        {
            // Closing is registered as a shutdown operation; the handler then unsubscribes itself,
            // so it runs at most once per subscription.
            registerAsyncOperation.Invoke(() =>
            {
                CloseAllReporters();
                return TaskHelper.CompletedTask;
            });

            _toolbarContext.ToolbarShuttingDown -= OnToolbarShuttingDown;
        }

        private void CloseAllReporters()
        {
            // Keys are copied to a list first because ReportClosed removes entries from the
            // dictionary being enumerated.
            foreach (var key in _applicationWatchers.Keys.ToList())
            {
                ReportClosed(key);
            }
        }

        private void AppClosedHandler(AppClosedEventMessage message)
        {
            // Must produce the same value AppLaunchedHandler used as the key, so this depends on
            // the close message's launch message hashing equal to the launch one.
            var internalAppInstanceId = message.LaunchMessage.GetHashCode();
            ReportClosed(internalAppInstanceId);
        }

        private void ReportClosed(int internalAppInstanceId)
        {
            ApplicationRamReporter watchingReporter;
            // TryRemove lets only one of several concurrent closers (exit, close event, shutdown,
            // Dispose) obtain the reporter, so closure is reported and the reporter disposed once.
            if (_applicationWatchers.TryRemove(internalAppInstanceId, out watchingReporter))
            {
                using (watchingReporter)
                {
                    watchingReporter.ReportClosed();
                }
            }
        }

        private void AppLaunchedHandler(LaunchedEventMessage launchedEventMessage)
        {
            var message = launchedEventMessage.LaunchMessage;
            var processId = launchedEventMessage.RunningApplication.ProcessId;
            // Without a process id there is nothing to measure, so no reporter is created and a
            // later close event finds nothing to remove.
            if (processId == null)
            {
                Log.Debug($"Skip ram watcher setup for {message}");
                return;
            }

            var appKey = message.AppKey;
            var appInstanceId = message.AppInstanceId;
            var internalAppInstanceId = message.GetHashCode();

            RegisterWatcher(processId.Value, appKey, appInstanceId, internalAppInstanceId);
        }

        private void RegisterWatcher(int processId, string appKey, string appInstanceId, int internalAppInstanceId,
            RamWatchingSettings defaultRamWatchingSettings = null)
        {
            // The callback captures appKey and appInstanceId so every report from this reporter is
            // tagged with them.
            var watcher = new ApplicationRamReporter(processId, _ramWatchingSettings ?? defaultRamWatchingSettings,
                (t, p) => ReportHandler(t, appKey, appInstanceId, p));
            // If the key is already present, the existing reporter is kept and this new one is not
            // stored.
            _applicationWatchers.TryAdd(internalAppInstanceId, watcher);
        }

        private void ReportHandler(ReportType reportType, string appKey, string appInstanceId,
            Dictionary<int, int> percentile)
        {
            _autopushAnalyticServiceClient.EnqueueEventPublish(
                ApplicationProcessRamReportEvent.Create(reportType, appInstanceId, appKey, percentile));
        }

        public void Dispose()
        {
            // Swapping in null means only the first Dispose call gets the composite; later or
            // concurrent calls see null and do nothing.
            var d = System.Threading.Interlocked.Exchange(ref _disposable, null);
            if (d != null)
            {
                d.Dispose();
            }
        }
    }
}
