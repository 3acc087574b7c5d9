/*
 * Contract for receiving the result of a closed browser dialog as a WebBrowserDialogResultDto.
 */
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Dialogs
{
    internal interface IWebView2DialogResolver
    {
        void OnDialogClosed(WebBrowserDialogResultDto result);
    }
}
