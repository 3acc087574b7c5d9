/*
 * Contract for stepping the zoom of a given WPF WebView2 control up or down or back to default,
 * and for turning its zoom handling off and on.
 */
using Microsoft.Web.WebView2.Wpf;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.EventHandlers
{
    using WebView2 = Microsoft.Web.WebView2.Wpf.WebView2;
    internal interface IZoomHandler
    {
        void IncreaseZoom(WebView2 webView2Control);
        void DecreaseZoom(WebView2 webView2Control);
        void ResetZoom(WebView2 webView2Control);
        void DisableZoomHandling(WebView2 webView2Control);
        void EnableZoomHandling(WebView2 webView2Control);
    }
}
