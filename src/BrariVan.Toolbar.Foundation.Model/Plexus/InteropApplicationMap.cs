/*
 * Keeps a lookup from interop id to app key. The map is rebuilt from the apps cache on Initialize
 * and on every cache Updated event, and is read through TryGetAppKey.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Synapse.Client;

namespace BrariVan.Toolbar.Foundation.Model.Plexus {
    [ManualRegistration]
    internal sealed class InteropApplicationMap : IInteropApplicationMap, IToolbarApplicationService {

        readonly IAppsCache _appsCache;
        readonly Dictionary<string, string> _interopIdToAppKeyMap = new Dictionary<string, string>();

        public InteropApplicationMap(IAppsCache appsCache) {
            _appsCache = appsCache;
        }

        void OnAppsCacheUpdated() {
            // Clearing and rebuilding happen under one lock, so a concurrent TryGetAppKey never
            // sees a half-filled map.
            lock (_interopIdToAppKeyMap) {
                _interopIdToAppKeyMap.Clear();
                // The fixed mapping is added first, so a cached app claiming the same interop id
                // overwrites it; among apps, a later duplicate id wins too.
                AddWellKnownMappingNoLock();
                foreach (var app in _appsCache.AllApps) {
                    if (app.InteropDetails.PlexusInteropEnabled) {
                        foreach (var interopId in app.InteropDetails.PlexusIds) {
                            _interopIdToAppKeyMap[interopId] = app.AppKey;
                        }
                    }
                }
            }
        }

        public bool TryGetAppKey(string interopId, out string appKey) {
            lock (_interopIdToAppKeyMap) {
                return _interopIdToAppKeyMap.TryGetValue(interopId, out appKey);
            }
        }

        public Task Initialize() {
            // Subscribing before the first rebuild means an update raised during startup is not
            // missed.
            _appsCache.Updated += OnAppsCacheUpdated;
            OnAppsCacheUpdated();
            return TaskHelper.CompletedTask;
        }

        void AddWellKnownMappingNoLock() {
            _interopIdToAppKeyMap["brarivan.pandora.PandaPlugin"] = "Pandora";
        }
    }
}
