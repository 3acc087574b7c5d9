/*
 * Asynchronously supplies host settings for a given browser engine, and reports whether browser UI
 * event propagation is enabled.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Services.BrowserService
{
    public interface IWebBrowserHostSettingsProvider
    {
        Task<WebBrowserHostSettingsDto> GetSettings(BrowserEngineDescriptor browserEngineDescriptor);
        Task<bool> IsBrowserUiEventPropagationEnabled();
    }
}
