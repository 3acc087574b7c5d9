/*
 * A startup step that picks every cached app flagged as a desktop service and schedules a launch
 * of each on the thread pool with the AutoLaunch referrer. Perform does not wait for any launch:
 * it schedules them all and returns a completed task, so later steps can run while the services
 * start. Each launch task goes to TaskHelper.IgnoreAwait together with the log and a message
 * naming the app key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal class LaunchDesktopServicesStep : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LaunchDesktopServicesStep>();

        private readonly ILaunchService _launchService;
        private readonly IAppsCache _appsCache;

        public LaunchDesktopServicesStep(ILaunchService launchService, IAppsCache appsCache)
        {
            _launchService = launchService;
            _appsCache = appsCache;
        }

        public string Description => "Launches desktop services";

        public IProgressStatus Report => null;

        public Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            LaunchConcurrently(GetDesktopServices());

            return TaskHelper.CompletedTask;
        }

        private IEnumerable<IToolbarApp> GetDesktopServices()
        {
            // ToArray evaluates the filter once, so the loop works over a fixed list even if the
            // cache changes while launches are being scheduled.
            return _appsCache.AllApps.Where(app => app.IsDesktopService).ToArray();
        }

        private void LaunchConcurrently(IEnumerable<IToolbarApp> allAppsToLaunch)
        {
            foreach (IToolbarApp appToLaunch in allAppsToLaunch)
            {
                // The loop does not await the scheduled task, so a slow launch does not delay
                // scheduling the next app.
                TaskHelper.IgnoreAwait(
                    TaskHelper.ScheduleOnThreadPool(
                        async () =>
                        {
                            Log.InfoFormat("Auto-starting application {0}...", appToLaunch.AppKey);
                            await _launchService.LaunchApp(
                                appToLaunch,
                                new LaunchParameters(LaunchReferrer.AutoLaunch)).ConfigureAwait(false);
                        }),
                    Log,
                    "Exception during auto-starting {0}",
                    appToLaunch.AppKey);
            }
        }
    }
}
