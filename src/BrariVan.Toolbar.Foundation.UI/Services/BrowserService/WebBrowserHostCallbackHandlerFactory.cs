/*
 * Builds a callback handler for a browser engine. Each Create call gets a settings provider from
 * the supplied delegate, awaits that engine's settings, then passes both to the new handler along
 * with the shared actions handler.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.Foundation.UI.Services.BrowserService
{
    internal class WebBrowserHostCallbackHandlerFactory : IWebBrowserHostCallbackHandlerFactory
    {
        private readonly IBrowserActionsHandler _browserActionsHandler;
        private readonly System.Func<IWebBrowserHostSettingsProvider> _webBrowserSettingsProviderFactory;

        public WebBrowserHostCallbackHandlerFactory(
            IBrowserActionsHandler browserActionsHandler,
            System.Func<IWebBrowserHostSettingsProvider> webBrowserSettingsProviderFactory)
        {
            _browserActionsHandler = browserActionsHandler;
            _webBrowserSettingsProviderFactory = webBrowserSettingsProviderFactory;
        }

        public async Task<IWebBrowserHostCallback> Create(BrowserEngineDescriptor browserEngineDescriptor)
        {
            // The delegate runs on every Create call, and the handler keeps this provider for its
            // later propagation queries.
            IWebBrowserHostSettingsProvider webBrowserSettingsProvider = _webBrowserSettingsProviderFactory();
            WebBrowserHostSettingsDto webBrowserSettingsDto =
                await webBrowserSettingsProvider.GetSettings(browserEngineDescriptor).ConfigureAwait(true);

            return new WebBrowserHostCallbackHandler(
                browserEngineDescriptor,
                _browserActionsHandler,
                webBrowserSettingsProvider,
                webBrowserSettingsDto);
        }
    }
}
