/*
 * Creates ordinary, authentication or popup WebView2Browser instances by id; a popup may also name
 * a parent browser id.
 */
namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    internal interface IWebView2BrowserFactory
    {
        WebView2Browser Create(int id);
        WebView2Browser CreateAuthenticationBrowser(int id);
        WebView2Browser CreatePopupBrowser(int id, int? parentBrowserId = null);
    }
}
