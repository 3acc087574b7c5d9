/*
 * Picks a preloaded browser for a web launch. Each web app with preloading enabled gets its own
 * per-app cache, and every other request falls back to one shared default cache. The per-app
 * caches live in a concurrent dictionary keyed by app key and are created through the injected
 * factory. The dictionary is kept in sync with the apps cache through its Updated and UpdatedApp
 * events, plus one full refresh at construction. Turning preload off for an app removes its cache
 * and closes its browsers.
 */
using System;
using System.Collections.Concurrent;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using Common.Logging;

namespace BrariVan.Toolbar.WebApps.BrowsersCache
{
    [ManualRegistration]
    internal sealed class AppCollectionPreloadedBrowserCache : IAppCollectionPreloadedBrowsersCache
    {
        private static readonly ILog Log = LogManager.GetLogger<AppCollectionPreloadedBrowserCache>();

        private readonly IAppsCache _appsCache;
        private readonly IPreloadedBrowsersCache _defaultBrowserCache;
        private readonly Func<string, IAppPreloadedBrowsersCache> _webBrowserCacheFactory;
        /// <summary>
        /// Holds entries only for web apps whose preload is enabled; only RefreshApplication adds
        /// or removes them.
        /// </summary>
        private readonly ConcurrentDictionary<string, IAppPreloadedBrowsersCache> _applicationBrowserCache;

        public AppCollectionPreloadedBrowserCache(
            IAppsCache appsCache,
            IPreloadedBrowsersCache defaultBrowserCache,
            Func<string, IAppPreloadedBrowsersCache> webBrowserCacheFactory)
        {
            _appsCache = appsCache;
            _defaultBrowserCache = defaultBrowserCache;
            _webBrowserCacheFactory = webBrowserCacheFactory;
            _applicationBrowserCache = new ConcurrentDictionary<string, IAppPreloadedBrowsersCache>();
            // The handlers are subscribed before the first refresh, so an update raised while that
            // refresh runs is still handled.
            appsCache.Updated += RefreshApplications;
            appsCache.UpdatedApp += RefreshApplication;
            RefreshApplications();
        }

        public bool TryGetBrowserId(WebBrowserProperties properties, out System.Threading.Tasks.Task<int> browserId)
        {
            // && binds tighter than ||, so the default cache is asked whenever the key is null,
            // the app has no cache, or its cache has nothing ready. Example: an app with preload
            // enabled and an empty queue gets the default cache's result instead.
            return
                properties.AppKey != null
                && _applicationBrowserCache.TryGetValue(properties.AppKey, out var appBrowserCache)
                && appBrowserCache.TryGetBrowserId(properties.Url, out browserId)
                || _defaultBrowserCache.TryGetBrowserId(out browserId);
        }

        public void CloseWebBrowsers()
        {
            // Entries stay in the dictionary. Each per-app cache only drops its inner cache, so
            // its next take builds a new one.
            foreach (var applicationCache in _applicationBrowserCache.Values)
            {
                applicationCache.CloseWebBrowsers();
            }

            _defaultBrowserCache.CloseWebBrowsers();
        }

        private void RefreshApplications()
        {
            using (LogContextExtensions.CreateRoutineScope())
            {
                foreach (var app in _appsCache.AllApps)
                {
                    RefreshApplication(app);
                }
            }
        }

        private void RefreshApplication(IToolbarApp app)
        {
            // Apps that are not web apps never get an entry and are never removed.
            if (!(app is IWebApp webApp))
            {
                return;
            }

            var appKey = app.AppKey;

            if (webApp.WebAppDetails.PreloadEnabled)
            {
                // TryAdd keeps an existing entry, so refreshing an app that is already enabled
                // leaves its preloaded browsers untouched. The factory is still invoked before
                // TryAdd decides.
                if (_applicationBrowserCache.TryAdd(appKey, _webBrowserCacheFactory(appKey)))
                {
                    Log.Debug($"Browser cache is enabled for {webApp.AppKey}.");
                }
            }
            else if (_applicationBrowserCache.TryRemove(appKey, out var appBrowserCache))
            {
                Log.Debug($"Browser cache is disabled for {webApp.AppKey}.");

                // The browsers are closed after the entry is removed, so a concurrent take may
                // already fall back to the default cache.
                appBrowserCache.CloseWebBrowsers();
            }
        }
    }
}
