/*
 * Starts initializing the web-engine resources cache in the background and lets startup move on at
 * once. Perform queues the work on the thread pool and immediately returns an already completed
 * task, so later steps cannot count on the cache being initialized. A failed Initialize is handed
 * to TaskHelper.IgnoreAwait together with Log and a message.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using Common.Logging;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    public sealed class UpdateWebEngineResourcesStep : IStartUpStep
    {
        private IWebEngineResourcesCache _webEngineResourcesCache;
        private ILog Log = LogManager.GetLogger<UpdateWebEngineResourcesStep>();

        public UpdateWebEngineResourcesStep(IWebEngineResourcesCache webEngineResourcesCache)
        {
            _webEngineResourcesCache = webEngineResourcesCache;
        }

        public Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            TaskHelper.RunOnThreadPool(()=>
            {
                TaskHelper.IgnoreAwait(
                    _webEngineResourcesCache.Initialize(),
                    Log, "Failed to initialize web engines resources");
            });
            return TaskHelper.CompletedTask;
        }

        public string Description => "Update web-engine resources";

        /// <summary>
        /// Report has no setter and no initializer, so it is always null.
        /// </summary>
        public IProgressStatus Report { get; }
    }
}
