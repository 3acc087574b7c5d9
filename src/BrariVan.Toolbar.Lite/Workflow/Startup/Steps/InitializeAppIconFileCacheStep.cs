/*
 * Initializes the app icon file cache's storages during startup, using TaskHelper.RunOnThreadPool.
 * A failure is logged as a warning instead of failing the step, so startup continues even if the
 * icon cache cannot be set up.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppIcons;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Startup;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal sealed class InitializeAppIconFileCacheStep : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<InitializeAppIconFileCacheStep>();
        private readonly IAppIconFileCache _appIconFileCache;

        public InitializeAppIconFileCacheStep(IAppIconFileCache appIconFileCache)
        {
            _appIconFileCache = appIconFileCache;
        }

        public Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            return TaskHelper.RunOnThreadPool(() =>
            {
                // The catch covers every exception type, so the returned task never faults because
                // of InitializeIconStorages.
                try
                {
                    _appIconFileCache.InitializeIconStorages();
                }
                catch (System.Exception ex)
                {
                    Log.Warn($"Caught exception during initialization of {nameof(IAppIconFileCache)}", ex);
                }
            });
        }

        public IProgressStatus Report => ProgressStatus.CachingAppIcons;

        public string Description => "Initializing applications icons cache";
    }
}
