using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Packages;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Startup step that prepares enforced package versions and then loads the app list.
    /// </summary>
    internal sealed class LoadAppsStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadAppsStep>();

        private readonly IAppsSyncService _appsSyncService;
        private readonly IEnforcedPackageVersionProvider _enforcedPackageVersionProvider;

        public LoadAppsStep(
            IAppsSyncService appsSyncService,
            IEnforcedPackageVersionProvider enforcedPackageVersionProvider)
        {
            _appsSyncService = appsSyncService;
            _enforcedPackageVersionProvider = enforcedPackageVersionProvider;
        }

        public async Task Perform(StartupContext startupContext)
        {
            startupContext.ReportProgress(ProgressStatus.RetrievingListOfApps);
            Log.Debug("Loading apps");

            // This runs before the sync, so enforced versions are in place when apps are loaded.
            _enforcedPackageVersionProvider.Initialize();

            // The sync runs on the thread pool to keep it off the caller's thread. Its exceptions
            // reach the caller.
            await TaskHelper.RunOnThreadPool(() => _appsSyncService.Init());

            Log.Debug("Done. (Loading apps)");
        }

        public string Description => "Load my apps xml";
    }
}
