/*
 * Runs the toolbar's shutdown sequence only once: a guard on the toolbar context turns repeat
 * calls into a logged no-op. An optional caller action runs first. A fixed series of steps then
 * executes in order under an overall time limit, an optional exit action follows, and the
 * application is asked to shut down with an exit code. Each step is timed, logged and recorded in
 * a performance monitor, and a step's failure does not stop the steps after it. If the process is
 * still alive five seconds after the shutdown request, it kills itself.
 */
namespace BrariVan.Toolbar.Foundation.UI.Shutdown
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using Applications.Contracts.AppLaunch.Magneto.Workspaces;
    using global::Common.Logging;
    using DataAccess.Analytic;
    using Foundation.Instrumentation;
    using Model;
    using Model.LayoutService;
    using Model.PreferencesService;
    using Foundation.Processes;
    using Threading;
    using Foundation.Threading;
    using Model.RunningApplication;
    using ShutdownReason = BrariVan.Toolbar.Foundation.UserSettings.ShutdownReason;
    using UserSettings;

    internal sealed class InternalShutdownService : IInternalShutdownService
    {
        private static readonly ILog Log = LogManager.GetLogger<InternalShutdownService>();
        /// <summary>
        /// Used as the limit for any step that passes no timeout. It is also the grace period
        /// between asking the application to shut down and killing the process.
        /// </summary>
        private static readonly TimeSpan DefaultShutdownStepTimeout = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Bounds the whole step sequence. Six default steps at 5 s plus 15, 10 and 10 s add up to
        /// 65 s. If several steps run to their limits, this bound expires first and exit proceeds
        /// even though the sequence has not finished.
        /// </summary>
        private static readonly TimeSpan ShutdownStepsOverallTimeout = TimeSpan.FromSeconds(31);

        private readonly ToolbarContext.IToolbarContextWriter _toolbarContext;
        private readonly IRunningApplicationService _runningApplicationService;
        private readonly IApplication _application;
        private readonly ITimedTaskFactory _timedTaskFactory;
        private readonly IToolbarLifeTimeService _toolbarLifeTimeService;
        private readonly IProcessFactory _processFactory;
        private readonly IPreferencesManager _preferencesManager;
        private readonly ILayoutController _workspaceLayoutController;
        private readonly ILayoutManager _layoutManager;

        public InternalShutdownService(ToolbarContext.IToolbarContextWriter toolbarContext
            , IRunningApplicationService runningApplicationService
            , IApplication application
            , ITimedTaskFactory timedTaskFactory
            , IToolbarLifeTimeService toolbarLifeTimeService
            , IProcessFactory processFactory
            , IPreferencesManager preferencesManager
            , ILayoutController workspaceLayoutController
            , ILayoutManager layoutManager)
        {
            _toolbarContext = toolbarContext;
            _runningApplicationService = runningApplicationService;
            _application = application;
            _timedTaskFactory = timedTaskFactory;
            _toolbarLifeTimeService = toolbarLifeTimeService;
            _processFactory = processFactory;
            _preferencesManager = preferencesManager;
            _workspaceLayoutController = workspaceLayoutController;
            _layoutManager = layoutManager;
        }

        public async Task ShutdownAsync(ShutdownReason shutdownReason, Func<Task> actionBeforeShutdownSteps = null, Func<Task> actionBeforeExit = null)
        {
            // The whole sequence is moved to the thread pool, so a caller on the UI thread only
            // awaits it and does not run the steps itself.
            await TaskHelper.RunOnThreadPool(async () =>
            {
                // Only the first caller gets past this guard. Any later call logs a warning and
                // returns at once, without running either action or any step.
                if (!_toolbarContext.TryStartShutdown())
                {
                    Log.WarnFormat("Shutdown invoked when shutdown is already in progress");
                    return;
                }

                // The pre-step action is awaited outside the timeout and outside any try/catch. A
                // slow action delays the steps, and a throwing one ends this method before any
                // step runs.
                if (actionBeforeShutdownSteps != null)
                {
                    Log.Debug("Performing custom action before shutdown steps");
                    await actionBeforeShutdownSteps();
                }

                if (!await _timedTaskFactory.TimeoutAfter(PerformShutdownSteps(shutdownReason), ShutdownStepsOverallTimeout))
                {
                    Log.WarnFormat("Shutdown steps were not completed in the given time {0}", ShutdownStepsOverallTimeout);
                }

                // Runs after the steps, whether they finished or timed out, and just before the
                // application is told to exit.
                if (actionBeforeExit != null)
                {
                    Log.Debug("Performing custom action before exit");
                    await actionBeforeExit();
                }

                Log.Debug("Shutting down the current application");
                // Exit code -1 for a tray-menu shutdown or a restart into a new required version, 0
                // for every other reason.
                await _application.Shutdown((shutdownReason == ShutdownReason.ShutdownFromToolbarTrayMenu
                    || shutdownReason == ShutdownReason.RestartWithNewRequiredToolbarVersion) ? -1 : 0);

                // Fallback: if the application shutdown has not ended the process within the
                // default step timeout, the current process is killed.
                await _timedTaskFactory.Delay(DefaultShutdownStepTimeout);
                Log.WarnFormat("Shutdown still not completed. Toolbar has to commit suicide...");
                _processFactory.GetCurrent().Kill();
            });
        }

        /// <summary>
        /// Steps run strictly one after another in this order. The reason is persisted and the
        /// layout saved before apps are touched. ShuttingDown subscribers are notified before
        /// preferences and layouts are synchronized. Running apps are closed after that, and the
        /// closed report and the final Shutdown event come last.
        /// </summary>
        private async Task PerformShutdownSteps(ShutdownReason shutdownReason)
        {
            Log.Info("Performing shutdown steps");

            // One timer spans all the steps, and each step records a named mark. The report is
            // written only if the sequence reaches its end.
            PerfMonitor perf = new PerfMonitor();
            perf.StartTimer();

            await PerformShutdownStep("Persisting shutdown reason", () => _toolbarLifeTimeService.PersistShutdownReason(shutdownReason), perf);

            await PerformShutdownStep("Saving Magneto layout", () => _workspaceLayoutController.SaveLayoutFinally(), perf);

            await PerformShutdownStep("Cancelling starting apps", () => _runningApplicationService.CancelStartingApps(), perf);

            await PerformShutdownStep("Raising ShuttingDown event", () => _toolbarContext.OnToolbarShuttingDown(), perf, TimeSpan.FromSeconds(15));

            await PerformShutdownStep("Synchronizing preferences", () => _preferencesManager.TrySynchronizeWithServer(false), perf, TimeSpan.FromSeconds(10));

            await PerformShutdownStep("Synchronizing layouts", () => _layoutManager.TrySynchronizeWithServer(false), perf, TimeSpan.FromSeconds(10));

            await PerformShutdownStep("Closing running apps", CloseRunningApps, perf);

            await PerformShutdownStep("Reporting shutdown event", () => _toolbarLifeTimeService.ReportToolbarClosed(shutdownReason), perf);

            await PerformShutdownStep("Raising Shutdown event", () => _toolbarContext.OnToolbarShutdown(), perf);

            perf.LogStartupInstrumentationReport("Toolbar shutdown");
        }

        /// <summary>
        /// Runs one step with its own timeout, 5 s by default. A timeout only logs a warning and
        /// returns, and any exception is logged and swallowed, so the caller always moves on to the
        /// next step. The finally block records the step in the monitor in all three outcomes.
        /// </summary>
        private async Task PerformShutdownStep(string taskDescription, Func<Task> taskFactory, IPerformanceMonitor performanceMonitor, TimeSpan? timeout = null)
        {
            try
            {
                Log.Debug(taskDescription);
                if (!await _timedTaskFactory.TimeoutAfter(TaskHelper.ScheduleOnThreadPool(taskFactory), timeout ?? DefaultShutdownStepTimeout))
                {
                    Log.WarnFormat("{0} has not completed in time", taskDescription);
                    return;
                }
                Log.DebugFormat("{0} has been completed", taskDescription);
            }
            catch (Exception e)
            {
                Log.ErrorFormat("{0} has completed with errors", e, taskDescription);
            }
            finally
            {
                performanceMonitor.RecordStep("Performing '" + taskDescription + "'");
            }
        }

        /// <summary>
        /// Each close task is wrapped so that its exception is logged and dropped. WhenAll
        /// therefore waits for every app and does not fault because of a single app.
        /// </summary>
        private async Task CloseRunningApps()
        {
            await TaskHelper.WhenAll(SafeCloseRunningApps().Select(task =>
                TaskHelper.LogAndIgnoreExceptions(task, Log, "Exception while closing app before shutdown." )).ToArray());
        }

        /// <summary>
        /// A synchronous throw while starting the close becomes an empty task array, which makes
        /// the WhenAll above complete at once.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Task<Applications.Contracts.IRunningApplication>> SafeCloseRunningApps()
        {
            try
            {
                return _runningApplicationService.CloseRunningApps(AppClosingReason.ToolbarClosing);
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception while closing apps.", e);
                return new Task<Applications.Contracts.IRunningApplication>[0];
            }
        }
    }
}
