/*
 * Kinds of WebView2 browser: ordinary, popup or authentication, numbered 0 to 2.
 */
namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    internal enum WebView2BrowserType
    {
        Ordinary = 0,
        Popup = 1,
        Authentication = 2
    }
}
