/*
 * Startup step that awaits initialization of the browser proxy settings provider. It runs at order
 * 110, after the interop step at 100, and reports the same InitializingInterop progress status.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Startup;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal class InitializeBrowserProxyLiteStep : IStartUpStep
    {
        private readonly IBrowserProxySettingsProvider _browserProxySettingsProvider;

        public InitializeBrowserProxyLiteStep(IBrowserProxySettingsProvider browserProxySettingsProvider)
        {
            _browserProxySettingsProvider = browserProxySettingsProvider;
        }

        public string Description => "Initializing Proxy for Browsers";

        public IProgressStatus Report => ProgressStatus.InitializingInterop;

        public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            // Awaiting the call means any failure from Initialize surfaces as a failure of this
            // step.
            await _browserProxySettingsProvider.Initialize();
        }
    }
}
