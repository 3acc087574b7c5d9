/*
 * Startup step that initializes browser proxy settings through the injected provider and finishes
 * only when that initialization does; it reports no progress status.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Proxy;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    internal class InitializeBrowserProxyStep : IStartupStep
    {
        public string Description => "Initialize Proxy for Browsers";

        private readonly IBrowserProxySettingsProvider _browserProxySettingsProvider;

        public InitializeBrowserProxyStep(IBrowserProxySettingsProvider browserProxySettingsProvider)
        {
            _browserProxySettingsProvider = browserProxySettingsProvider;
        }

        public async Task Perform(StartupContext startupContext)
        {
            // Exceptions from Initialize are not caught here and fault the returned task.
            await _browserProxySettingsProvider.Initialize();
        }
    }
}
