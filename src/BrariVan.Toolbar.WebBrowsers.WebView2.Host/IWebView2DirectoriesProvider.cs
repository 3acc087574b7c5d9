/*
 * Extends the setting directory provider with the path for WebView2 logs.
 */
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    internal interface IWebView2DirectoriesProvider : ISettingDirectoryProvider
    {
        string WebView2LogDirectory { get; }
    }
}
