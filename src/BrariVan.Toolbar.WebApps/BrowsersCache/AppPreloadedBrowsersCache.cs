/*
 * Keeps one preloaded-browser cache for an app, bound to the URL of the most recent request. When
 * a request brings a different URL, the old cache is swapped out under the lock and closed outside
 * it. A new cache is then built through the factory from the URL and the app key. Closing clears
 * the current cache, so the next request rebuilds it.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using Common.Logging;

namespace BrariVan.Toolbar.WebApps.BrowsersCache
{
    [ManualRegistration]
    internal sealed class AppPreloadedBrowsersCache : IAppPreloadedBrowsersCache
    {
        private static readonly ILog Log = LogManager.GetLogger<AppPreloadedBrowsersCache>();

        private readonly string _appKey;
        private readonly Func<string, string, IPreloadedBrowsersCache> _webBrowserCacheFactory;

        private readonly object _sync = new object();

        /// <summary>
        /// A null URL together with a null _cache is the reset state.
        /// </summary>
        private string _cacheUrl = null;
        private IPreloadedBrowsersCache _cache = null;

        public AppPreloadedBrowsersCache(string appKey, Func<string, string, IPreloadedBrowsersCache> webBrowserCacheFactory)
        {
            _appKey = appKey;
            _webBrowserCacheFactory = webBrowserCacheFactory;
        }

        public void CloseWebBrowsers()
        {
            IPreloadedBrowsersCache cacheToClose;
            lock (_sync)
            {
                cacheToClose = _cache;
                _cache = null;
                _cacheUrl = null;
            }

            // Browsers are closed outside the lock so a slow shutdown does not block other
            // callers.
            cacheToClose?.CloseWebBrowsers();
        }

        public bool TryGetBrowserId(string url, out Task<int> browserId)
        {
            IPreloadedBrowsersCache cache;
            IPreloadedBrowsersCache cacheToClose = null;
            lock (_sync)
            {
                // Example: a first call with "a" finds a null URL, closes nothing and creates a
                // cache for "a". A later call with "b" closes the "a" cache and creates one for
                // "b".
                if (_cacheUrl != url)
                {
                    Log.Debug($"Browser cache url {_cacheUrl} was changed to {url} for {_appKey}");

                    cacheToClose = _cache;
                    _cache = null;
                    _cacheUrl = null;
                }

                if (_cache == null)
                {
                    _cacheUrl = url;
                    _cache = _webBrowserCacheFactory(_cacheUrl, _appKey);

                    Log.Debug($"Browser cache was created for {_appKey}");
                }

                cache = _cache;
            }

            cacheToClose?.CloseWebBrowsers();

            // The inner cache is called outside the lock. For a freshly built
            // PreloadedBrowsersCache this first take finds an empty queue, returns false and
            // schedules preloading.
            return cache.TryGetBrowserId(out browserId);
        }
    }
}
