/*
 * Has the same try-get shape as the properties-keyed cache, but is keyed by a URL string.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.WebApps.BrowsersCache {
    internal interface IAppPreloadedBrowsersCache {
        bool TryGetBrowserId(string url, out Task<int> browserId);
        void CloseWebBrowsers();
    }
}
