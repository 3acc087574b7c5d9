/*
 * Startup step that reports the WebView2 check status and then runs the WebView2 runtime check
 * through the injected package manager before startup moves on.
 */
using Common.Logging;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.WebView2;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    internal class CheckWebView2RuntimeInstalledStep : IStartupStep
    {
        public CheckWebView2RuntimeInstalledStep(IPackageManager packageManager)
        {
            _packageManager = packageManager;
        }

        public Task Perform(StartupContext startupContext)
        {
            startupContext.ReportProgress(ProgressStatus.CheckWebView2RuntimeInstalled);

            // Blocks until the asynchronous check finishes, so the returned task is already
            // complete. Any exception from the check is thrown straight out of Perform rather than
            // through the task.
            WebView2RuntimeUtil.CheckWebView2RuntimeInstalled(_packageManager).GetAwaiter().GetResult();

            return TaskHelper.CompletedTask;
        }

        public string Description => "Checking WebView2 Runtime Installed";

        private readonly IPackageManager _packageManager;
        private ILog Log = LogManager.GetLogger<CheckWebView2RuntimeInstalledStep>();
    }
}
