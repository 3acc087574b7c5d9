/*
 * Builds a per-app stream of version strings from the apps cache. Each subscription hooks the
 * UpdatedApp event, keeps apps with a matching key and maps them to Version. The stream starts
 * with the cached version when the app is known, and consecutive repeats are dropped.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    [ManualRegistration]
    internal sealed class ApplicationVersionProvider : IApplicationVersionProvider
    {
        private readonly IAppsCache _appsCache;

        public ApplicationVersionProvider(IAppsCache appsCache)
        {
            _appsCache = appsCache;
        }

        public IObservable<string> GetVersionUpdates(string appKey)
        {
            var versionUpdates = Observable
                .FromEvent<IToolbarApp>(
                    x => _appsCache.UpdatedApp += x,
                    x => _appsCache.UpdatedApp -= x)
                .Where(x => string.Equals(appKey, x.AppKey))
                .Select(x => x.Version);

            // Read once here, when the method is called, not at each subscription.
            var initialApp = _appsCache.GetAppOrNull(appKey);
            if (initialApp != null)
            {
                versionUpdates = Observable
                    .Return(initialApp.Version)
                    .Merge(versionUpdates);
            }

            return versionUpdates.DistinctUntilChanged();
        }
    }
}
