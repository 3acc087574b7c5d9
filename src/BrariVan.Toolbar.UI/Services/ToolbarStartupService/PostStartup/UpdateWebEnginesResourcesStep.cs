/*
 * Post-startup step that initializes the web engine resources cache, logging and swallowing any
 * exception so a failed refresh does not fail startup.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
    /// <summary>
    /// Data refresh for engine resources
    /// </summary>
    public class UpdateWebEnginesResourcesStep : IPostStartupStep
    {
        private IWebEngineResourcesCache _webEngineResourcesCache;
        private ILog Log = LogManager.GetLogger<UpdateWebEnginesResourcesStep>();

        public UpdateWebEnginesResourcesStep(IWebEngineResourcesCache webEngineResourcesCache)
        {
            _webEngineResourcesCache = webEngineResourcesCache;
        }

        public async Task Perform(StartupContext startupContext)
        {
            // Because the initialization is awaited inside the try, exceptions from it are caught
            // here, and the task this step returns completes normally even when the cache fails.
            try
            {
                await _webEngineResourcesCache.Initialize();
            }
            catch (Exception ex)
            {
                Log.Error("Failed to initialize web engines resources", ex);
            }
        }
    }
}
