/*
 * Stores a WebBrowserContainerKeyDto per browser id. Setting it is synchronous, while reading it
 * returns a Task the caller awaits.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Magneto
{
    public interface IContainerKeyCache
    {
        Task<WebBrowserContainerKeyDto> GetWebBrowserContainerKey(int browserId);

        void SetWebBrowserContainerKey(int browserId, WebBrowserContainerKeyDto containerKey);

    }
}
