/*
 * Enumerates browser engine kinds, with Undefined and Default listed alongside the named engines.
 */
namespace BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web
{
    public enum BrowserEngineType
    {
        InternetExplorer,
        InternetExplorerCompatible,
        Chromium,
        WebView2,
        Undefined,
        Default,
        Electron
    }
}
