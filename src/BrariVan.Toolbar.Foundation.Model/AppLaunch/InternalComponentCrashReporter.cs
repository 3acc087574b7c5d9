/*
 * Collects crash notifications from every injected IInternalComponentCrashReporter into one stream
 * and groups crashes that arrive close together. Each group is reported on the thread pool. For
 * each group it logs a warning per crash, enqueues analytics events and registers MIS events. When
 * any crash in the group carries log requests, it also exports recent Windows events and then
 * ships the combined logs. The subscription is made in the constructor, so reporting starts as
 * soon as the object is built; Initialize adds nothing, and Dispose ends the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Apps;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.EnvironmentEvents;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    [ManualRegistration]
    internal class InternalComponentCrashReporter : IToolbarApplicationService, IDisposable
    {
        /// <summary>
        /// Quiet period that closes a crash batch: a batch is emitted only after 3 seconds pass
        /// with no new crash, so crashes at 0 s, 1 s and 2.5 s go out together at about 5.5 s.
        /// </summary>
        private readonly TimeSpan _crashEventThrottleTimeout = TimeSpan.FromSeconds(3);
        private readonly IToolbarContext _toolbarContext;

        private readonly IBespokeMISServiceClient _bespokeMISServiceClient;
        private readonly ILogShippingService _logShippingService;
        private readonly IEnvironmentEventsExporter _environmentEventsExporter;
        private readonly ISchedulerProvider _schedulerProvider;
        private readonly IAutopushAnalyticServiceClient _analyticServiceClient;
        private readonly string _toolbarVersion;
        private IDisposable _disposeAction;

        public InternalComponentCrashReporter(
            IAutopushAnalyticServiceClient analyticServiceClient,
            IEnumerable<IInternalComponentCrashReporter> reporters,
            IEnvironmentEventsExporter environmentEventsExporter,
            ILogShippingService logShippingService,
            ISchedulerProvider schedulerProvider,
            IToolbarVersionProvider toolbarVersionProvider,
            IToolbarContext toolbarContext,
            IBespokeMISServiceClient bespokeMISServiceClient)
        {
            _environmentEventsExporter = environmentEventsExporter;
            _logShippingService = logShippingService;
            _schedulerProvider = schedulerProvider;
            _analyticServiceClient = analyticServiceClient;
            _toolbarVersion = toolbarVersionProvider.Version;
            _bespokeMISServiceClient = bespokeMISServiceClient;
            _toolbarContext = toolbarContext;

            // Subscribing here rather than in Initialize means crashes raised before Initialize
            // are already captured; the returned handle is kept for Dispose.
            _disposeAction = SubscribeOnCrashes(reporters.ToList());
        }

        public Task Initialize()
        {
            return TaskHelper.CompletedTask;
        }

        private IDisposable SubscribeOnCrashes(IEnumerable<IInternalComponentCrashReporter> reporters)
        {
            // Each reporter's InternalComponentCrashed event becomes an observable whose handler
            // is attached on subscription and detached when the subscription is disposed; Merge
            // combines them into a single stream.
            var obsrevableReporterEvents = reporters
                .Select(reporter => Observable.FromEvent<ComponentCrashInfo>(
                    action => reporter.InternalComponentCrashed += action,
                    action => reporter.InternalComponentCrashed -= action))
                .Merge();

            // The merged stream is subscribed twice: once by Buffer to collect crashes and once by
            // Throttle, whose output marks where each buffer closes. Each finished buffer is then
            // moved to the thread pool scheduler, so reporting does not run on the thread that
            // raised the crash event.
            return obsrevableReporterEvents
                .Buffer(obsrevableReporterEvents.Throttle(_crashEventThrottleTimeout))
                .ObserveOn(_schedulerProvider.ThreadPool)
                .Subscribe(async infoList => await ReportInternalComponentCrashed(infoList));
        }

        /// <summary>
        /// Logging and event publishing run for every crash in the batch. Log shipping runs only
        /// when at least one crash asked for logs, and its failures are logged rather than
        /// rethrown.
        /// </summary>
        private async Task ReportInternalComponentCrashed(IList<ComponentCrashInfo> crashInfos)
        {
            crashInfos.ForEach(crashInfo => Log.Warn($"App: '{crashInfo.AppKey}' with version '{crashInfo.Version}' process '{crashInfo.ProcessName}' crashed with exit code '{crashInfo.ExitCode}'"));

            RaiseEvent(crashInfos);
            RaiseMisEvent(crashInfos);

            // Example: crashes with AppKey 'A', AppKey 'a', and a null AppKey with process 'p.exe'
            // yield 'A,p.exe', because duplicates are compared without case and the first spelling
            // is kept.
            var crashedComponentsDescription = string.Join(",", crashInfos.Select(info => info.AppKey ?? info.ProcessName).Distinct(StringComparer.InvariantCultureIgnoreCase));

            if (crashInfos.SelectMany(info => info.LogRequests).Any())
            {
                try
                {
                    // The awaited order puts the Windows event export before the log request,
                    // which includes the toolbar's WindowsEvents part added in PrepareRequests.
                    await SaveWindowsEvents();
                    await SendLogs(crashedComponentsDescription, crashInfos);
                }
                catch (Exception e)
                {
                    Log.Error("Failed to report crash of components: '" + crashedComponentsDescription + "'", e);
                }
            }
        }

        private async Task SendLogs(string logMessage, IList<ComponentCrashInfo> crashInfos)
        {
            var logRequests = PrepareRequests(crashInfos).ToList();
            var overrideCleanUp = CalculateCleanUpLogOverride(logRequests);
            await _logShippingService.SendAppLogs(logMessage, LogSource.AppCrash, logRequests, overrideCleanUp);
        }

        /// <summary>
        /// Normalizes the log requests of all crashes together, then merges in a toolbar request
        /// for the WindowsEvents part.
        /// </summary>
        private IEnumerable<LogRequest> PrepareRequests(IEnumerable<ComponentCrashInfo> crashInfos)
        {
            var requests = LogRequestHelper.Normalize(crashInfos.SelectMany(info => info.LogRequests));
            return LogRequestHelper.Merge(requests.ToList(), LogRequestHelper.GetToolbarLogRequest(ToolbarLogParts.WindowsEvents));
        }

        /// <summary>
        /// Scales the RecentEvent size limit by how much was requested: each all-apps request
        /// counts 1 and each other request counts 0.5 per subquery. Example: one all-apps request
        /// plus one request with 3 subqueries gives 2.5, so the limit is 2.5 times RecentEvent's
        /// MaxSizeOfLogsToSend, truncated to a long. A ratio of 0 gives a limit of 0. The with
        /// expression builds a copy and leaves RecentEvent itself unchanged.
        /// </summary>
        private static CleanUpPreferenceOverride CalculateCleanUpLogOverride(IEnumerable<LogRequest> logRequests)
        {
            double requestsRatio = 0;
            foreach (var logRequest in logRequests)
            {
                if (logRequest.AllAppsLog)
                {
                    requestsRatio += 1;
                }
                else
                {
                    requestsRatio += logRequest.LogSubQueries.Count() * 0.5;
                }
            }

            return CleanUpPreferenceOverride.RecentEvent with
            {
                MaxSizeOfLogsToSend = (long)(requestsRatio * CleanUpPreferenceOverride.RecentEvent.MaxSizeOfLogsToSend)
            };
        }

        private async Task SaveWindowsEvents()
        {
            await _environmentEventsExporter.ExportRecentEvents();
        }

        /// <summary>
        /// Crashes whose AppKey is 'TBNG-STATISTICS' are left out of analytics. The reason falls
        /// back from the exit code to the Reason text, and the version falls back to the toolbar's
        /// own version.
        /// </summary>
        private void RaiseEvent(IList<ComponentCrashInfo> crashInfos)
        {
            _analyticServiceClient.EnqueueEventsPublish(crashInfos
                .Where(info => info.AppKey != "TBNG-STATISTICS")
                .Select(info => AppCrashEvent.Create(info.ProcessName, info.AppKey, info.ExitCode?.ToString() ?? info.Reason, info.Version ?? _toolbarVersion, info.Context)));
        }

        /// <summary>
        /// Registers one MIS 'close-app' event per crash. A missing session gives the user 'Unknown
        /// user', and 'app-key' is added only when the crash has a non-empty AppKey.
        /// </summary>
        private void RaiseMisEvent(IList<ComponentCrashInfo> crashInfos)
        {
            string currentUser = _toolbarContext.Session?.UserLogin ?? "Unknown user";
            foreach (var crashInfo in crashInfos)
            {
                string exitCode = crashInfo.ExitCode?.ToString() ?? crashInfo.Reason;
                var eventParameters = new Dictionary<string, string>
                {
                    { "app-name", crashInfo.ProcessName },
                    { "app-version", crashInfo.Version ?? _toolbarVersion },
                    { "source", currentUser },
                    { "reason", currentUser },
                    { "result", exitCode },
                    { "systemLocale", exitCode },
                    { "server-url", _toolbarContext.Location?.ToolbarServerUri?.AbsoluteUri },
                    { "client-hostname", Environment.MachineName }
                };

                if (!string.IsNullOrEmpty(crashInfo.AppKey))
                {
                    eventParameters["app-key"] = crashInfo.AppKey;
                }

                _bespokeMISServiceClient.RegisterEvent("TBNG", "close-app", eventParameters);
            }
        }

        /// <summary>
        /// Interlocked.Exchange makes a repeated or concurrent Dispose end the subscription only
        /// once.
        /// </summary>
        public void Dispose()
        {
            Interlocked.Exchange(ref _disposeAction, null)?.Dispose();
        }

        private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger<InternalComponentCrashReporter>();
    }
}
