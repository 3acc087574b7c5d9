/*
 * Declares a lookup that takes WebBrowserProperties and may hand back a browser id as a pending
 * Task<int>, plus closing browsers.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.WebApps.BrowsersCache {
    internal interface IAppCollectionPreloadedBrowsersCache {
        bool TryGetBrowserId(WebBrowserProperties properties, out Task<int> browserId);
        void CloseWebBrowsers();
    }
}
