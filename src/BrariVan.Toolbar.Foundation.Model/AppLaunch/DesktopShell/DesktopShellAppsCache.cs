/*
 * Keeps lookups of desktop shell bundles and entry point apps taken from the general apps cache.
 * Results are memoized per key on first request. Both memos are dropped whenever the apps cache
 * reports an update, and the update is then passed on to this cache's own subscribers. The bundle
 * app list and related applications are read through on every call.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.MyApps;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class DesktopShellAppsCache : IDesktopShellAppsCache
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopShellAppLaunchState>();

        private readonly IAppsCache _appsCache;
        private readonly ConcurrentDictionary<string, IDesktopShellBundleApp> _bundleCache = new ConcurrentDictionary<string, IDesktopShellBundleApp>();

        /// <summary>
        /// Keyed by entry point id and app key; Tuple compares its items by value, so a new tuple
        /// with the same two strings finds the stored entry.
        /// </summary>
        private readonly ConcurrentDictionary<Tuple<string, string>, IDesktopShellApp> _entryPointCache =
            new ConcurrentDictionary<Tuple<string, string>, IDesktopShellApp>();

        /// <summary>
        /// Starts with an empty handler so OnUpdated can raise it without a null check when nobody
        /// has subscribed.
        /// </summary>
        public event Action Updated = () => { };

        public DesktopShellAppsCache(IAppsCache appsCache)
        {
            _appsCache = appsCache;
            _appsCache.Updated += OnUpdated;
        }

        public IDesktopShellApp GetEntryPointApp(string entryPointId, string appKey)
        {
            Log.TraceFormat("Get entry point app by id {0} bundle {1}", entryPointId, appKey);

            // If the lookup throws, ConcurrentDictionary stores nothing, so a missing entry point
            // is searched for again on the next call instead of being cached as a failure.
            return _entryPointCache.GetOrAdd(new Tuple<string, string>(entryPointId, appKey), tuple => GetEntryPointAppInternal(tuple.Item1, tuple.Item2));
        }

        public IDesktopShellBundleApp GetBundleForApp(string appKey)
        {
            Log.TraceFormat("Get bundle app by id {0}", appKey);

            return _bundleCache.GetOrAdd(appKey, GetBundleForAppInternal);
        }

        public IDesktopShellBundleApp[] GetBundleApps()
        {
            Log.Trace("Get bundle apps");

            return _appsCache.AllApps.OfType<IDesktopShellBundleApp>().ToArray();
        }

        public ILaunchable[] GetRelatedApplications(IDesktopShellApp app)
        {
            return _appsCache.GetRelatedApplications(app);
        }

        private IDesktopShellBundleApp GetBundleForAppInternal(string appKey)
        {
            var baseBundle = _appsCache.GetAppOrNull(appKey);
            // A missing key and an app of another type end in the same exception.
            if (!(baseBundle is IDesktopShellBundleApp bundle))
            {
                throw new InvalidOperationException("Not found bundle by key '" + appKey + "'");
            }

            return bundle;
        }

        private IDesktopShellApp GetEntryPointAppInternal(string entryPointId, string appKey)
        {
            var app = _appsCache.AllApps.OfType<IDesktopShellApp>().FirstOrDefault(x => x.EntryPointKey == entryPointId && x.BundleAppKey == appKey);
            if (app is null)
            {
                throw new InvalidOperationException("Not found entry point '" + entryPointId + "' of bundle '" + appKey + "'");
            }

            return app;
        }

        private void OnUpdated()
        {
            Log.Trace("Cache updated");

            // Both memos are cleared before subscribers are notified, so a handler that looks apps
            // up again reads the updated apps cache.
            _bundleCache.Clear();
            _entryPointCache.Clear();
            Updated();
        }
    }
}
