using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppIcons;
using BrariVan.Toolbar.Foundation.UI.Startup;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    internal sealed class InitializeAppIconFileCacheStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<InitializeAppIconFileCacheStep>();
        private readonly IAppIconFileCache _appIconFileCache;

        public InitializeAppIconFileCacheStep(IAppIconFileCache appIconFileCache)
        {
            _appIconFileCache = appIconFileCache;
        }

        public Task Perform(StartupContext startupContext)
        {
            startupContext.ReportProgress(ProgressStatus.CachingAppIcons);
            return TaskHelper.RunOnThreadPool(() =>
            {
                try
                {
                    // Icon cache failures are only logged and startup continues, so apps may come
                    // up without cached icons.
                    _appIconFileCache.InitializeIconStorages();
                }
                catch (System.Exception ex)
                {
                    Log.Warn($"Caught exception during initialization of {nameof(IAppIconFileCache)}", ex);
                }
            });
        }

        public string Description => "Initializing applications icons cache";
    }
}
