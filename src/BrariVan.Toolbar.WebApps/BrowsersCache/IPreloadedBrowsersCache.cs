/*
 * Declares a keyless try-get of a pending browser id, plus closing browsers.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.WebApps.BrowsersCache {
    internal interface IPreloadedBrowsersCache {
        bool TryGetBrowserId(out Task<int> browserId);
        void CloseWebBrowsers();
    }
}
