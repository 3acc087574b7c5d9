/*
 * Post-startup step that asks the injected Electron runtime cache to start its background preload
 * and then returns an already completed task, whatever state the preload is in at that point.
 */
using System.Threading.Tasks;

using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
    internal class BackgroundElectronCacheUpdateStep : IPostStartupStep
    {
        private readonly IElectronRuntimeCache _electronRuntimeCache;


        public BackgroundElectronCacheUpdateStep(IElectronRuntimeCache electronRuntimeCache)
        {
            _electronRuntimeCache = electronRuntimeCache;
        }


        public Task Perform(StartupContext startupContext)
        {
            _electronRuntimeCache.InitializeBackgroundPreload();

            return TaskHelper.CompletedTask;
        }
    }
}
