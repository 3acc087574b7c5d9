/*
 * Keeps the lite toolbar alive only while it has work. Perform subscribes to running-application
 * state changes, launch failures and placeholder changes. Each of these queues a check that shuts
 * the toolbar down once no tracked application is starting or running and no placeholder exists;
 * otherwise the check sends the current keys to the main toolbar client. Perform also schedules a
 * separate cut-off shutdown at the time given by the shutdown check service. Both shutdown paths
 * create the shutdown service through its factory only at the moment they fire.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Lite.Services;
using BrariVan.Toolbar.Lite.Services.AppLauncher;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal sealed class RunningApplicationsMonitoringStep : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<RunningApplicationsMonitoringStep>();
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly Func<IInternalShutdownService> _shutdownServiceFactory;
        private readonly Func<IShutdownCheckService> _shutdownCheckServiceFactory;
        private readonly IAppLauncherService _appLauncherService;
        private readonly IAppPlaceHolderService _appPlaceHolderService;
        private readonly IMainToolbarClient _mainToolbarClient;


        public RunningApplicationsMonitoringStep(
            IRunningApplicationRepository runningApplicationRepository
            , Func<IInternalShutdownService> shutdownServiceFactory
            , Func<IShutdownCheckService> shutdownCheckServiceFactory
            , IAppLauncherService appLauncherService
            , IAppPlaceHolderService appPlaceHolderService
            , IMainToolbarClient mainToolbarClient)
        {
            _runningApplicationRepository = runningApplicationRepository;
            _shutdownServiceFactory = shutdownServiceFactory;
            _shutdownCheckServiceFactory = shutdownCheckServiceFactory;
            _appLauncherService = appLauncherService;
            _appPlaceHolderService = appPlaceHolderService;
            _mainToolbarClient = mainToolbarClient;
        }


        /// <summary>
        /// Handlers are added on every run of Perform and never removed, so a second run would make
        /// each event trigger two checks.
        /// </summary>
        public Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            Log.Debug("Subscribe to running apps changed event.");
            _runningApplicationRepository.RunningApplicationStateChanged += (sender, args) =>
            {
                if (ShouldTrackApplication(sender))
                {
                    Log.InfoFormat("State for {0} app changed from {1} to {2}. Checking running applications", sender.ApplicationKey, args.OldState, args.NewState);
                    CheckRunningApps();
                }
            };

            _appLauncherService.LaunchFailed += () =>
            {
                Log.InfoFormat("Handled LaunchFailed event. Checking running applications");
                CheckRunningApps();
            };

            _appPlaceHolderService.PlaceHoldersChanged += () =>
            {
                Log.InfoFormat("Handled PlaceHoldersCountChanged event. Checking running applications");
                CheckRunningApps();
            };

            // The cut-off point is fetched once, here. ScheduleShutdownAt is async void and is not
            // awaited, so Perform returns while the delay is still pending.
            var cutOffPoint = _shutdownCheckServiceFactory().GetNextCutOffPoint();
            ScheduleShutdownAt(cutOffPoint);

            return Task.FromResult(true);
        }


        public string Description => "Configure running application monitoring";

        public IProgressStatus Report => null;


        private void CheckRunningApps()
        {
            // Each event queues its own check on the thread pool without waiting for it, so
            // several checks can run at the same time.
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(CheckRunningAppsInternal), Log, "Exception while checking all apps are stopped and shutting down");
        }

        private async Task CheckRunningAppsInternal()
        {
            await _appLauncherService.Launching;

            // Starting and running states are joined, filtered with ShouldTrackApplication and
            // de-duplicated by the states' own equality. A state equal in both lists therefore
            // counts once.
            var apps = _runningApplicationRepository.GetStartingApplications()
                .Concat(_runningApplicationRepository.GetRunningApplications())
                .Where(ShouldTrackApplication)
                .Distinct()
                .ToArray();

            var placeHolderAppKeys = _appPlaceHolderService.GetPlaceHoldersAppKeys().ToArray();

            // Shutdown happens only when both arrays are empty; placeholders alone keep the
            // toolbar alive.
            if (apps.Length == 0 && placeHolderAppKeys.Length == 0)
            {
                Log.Info("There are no applications running/starting - quitting");
                await _shutdownServiceFactory().ShutdownAsync(ShutdownReason.LiteShutdownAfterAllAppsHaveBeenClosed);
            }
            else
            {
                if (apps.Length != 0)
                {
                    var names = apps
                        .Select(app => app.ApplicationName);

                    Log.DebugFormat("There are {0} apps still running/starting: {1}", apps.Length, string.Join(", ", names));
                }
                else
                {
                    Log.Debug("There are no applications running/starting, but there are placeholders - stay alive");
                }
                // Application keys come first, then placeholder keys, with repeats dropped. For
                // example, apps a and b with placeholders b and c send a, b, c.
                _mainToolbarClient.SendApps(apps.Select(x => x.ApplicationKey).Concat(placeHolderAppKeys).Distinct().ToArray()); //tests rely on that order
            }
        }

        /// <summary>
        /// An application is tracked unless its Launchable is an IToolbarApp whose
        /// IsToolbarComponent is true. A launchable of any other type, or a null one, gives null
        /// from the cast and is tracked.
        /// </summary>
        private bool ShouldTrackApplication(IApplicationRunningState state)
        {
            var toolbarApp = state.Launchable as BrariVan.Toolbar.Applications.Contracts.IToolbarApp;
            return toolbarApp == null || !toolbarApp.IsToolbarComponent;
        }

        private async void ScheduleShutdownAt(DateTimeOffset cutOffTime)
        {
            try
            {
                // A cut-off ten minutes ahead waits ten minutes. A cut-off already past skips the
                // delay and shuts down at once.
                var remaining = cutOffTime.Subtract(DateTimeOffset.UtcNow);
                Log.InfoFormat("Scheduling cut off shutdown at {0} (remaining time: {1})", cutOffTime, remaining);

                if (remaining > TimeSpan.Zero)
                {
                    // A remaining time above Int32.MaxValue milliseconds, about 24.8 days, makes
                    // Task.Delay throw. The catch below logs that exception, and no cut-off
                    // shutdown happens.
                    await Task.Delay(remaining);
                }
                Log.InfoFormat("Performing cut off shutdown...");
                TaskHelper.IgnoreAwait(
                    TaskHelper.LogAndIgnoreExceptions(
                        _shutdownServiceFactory().ShutdownAsync(ShutdownReason.LiteShutdownOnCutOff),
                        Log,
                        "Exception while shutting down"));
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while scheduling cut off shutdown", ex);
            }
        }
    }
}
