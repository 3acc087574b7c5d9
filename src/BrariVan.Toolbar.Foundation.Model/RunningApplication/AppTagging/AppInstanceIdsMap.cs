/*
 * Keeps a two-way map between toolbar area keys and interop app instance ids, so either id can be
 * looked up from the other. A reader-writer lock guards both dictionaries, and every write changes
 * both of them together. Pairs enter the map in two ways. BindInstanceIds parses string ids and
 * refuses to replace a different existing pairing. GetOrCreateInteropAppInstanceId generates a
 * fresh interop id for an area key that has none. Initialize subscribes to app-closed events,
 * which remove the pair named by the closing launch message.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
using BrariVan.Toolbar.Foundation.Synchronization;
using Plexus;
using LogManager = Common.Logging.LogManager;
using UiKey = BrariVan.Shell.Contracts.Modularity.UiKey;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging
{
    [ManualRegistration]
    internal class AppInstanceIdsMap : IAppInstanceIdsMap, IToolbarApplicationService
    {
        private static readonly ILog Log = LogManager.GetLogger<AppInstanceIdsMap>();

        private readonly IAppLaunchEventProvider _appLaunchEventProvider;
        /// <summary>
        /// Each write to either dictionary happens under the write lock, together with the matching
        /// write to the other, so every key in one map has its reverse in the other.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
        private readonly Dictionary<UiKey, UniqueId> _areaKeyToInteropAppInstanceMap = new Dictionary<UiKey, UniqueId>();
        private readonly Dictionary<UniqueId, UiKey> _interopAppInstanceIdToAreaKeyMap = new Dictionary<UniqueId, UiKey>();

        public AppInstanceIdsMap(IAppLaunchEventProvider appLaunchEventProvider)
        {
            _appLaunchEventProvider = appLaunchEventProvider;
        }

        public Task Initialize()
        {
            // The closed app's launch message supplies both ids as strings. They are parsed here
            // and passed on to be cleared only if they still match.
            _appLaunchEventProvider.AppClosedEvents.Subscribe(message => ClearAppInstanceBinding(UiKey.Create(message.LaunchMessage.AppInstanceId), UniqueId.FromString(message.LaunchMessage.InteropAppInstanceId)));
            return TaskHelper.CompletedTask;
        }

        public void BindInstanceIds(string toolbarAppInstanceId, string plexusAppInstanceId)
        {
            UniqueId parsedPlexusAppInstanceId;
            UiKey parsedAreaId;

            // Either id may fail to parse. The error is logged and nothing is bound, so a
            // malformed id never leaves half a pair.
            try
            {
                parsedAreaId = UiKey.Create(toolbarAppInstanceId);
                parsedPlexusAppInstanceId = UniqueId.FromString(plexusAppInstanceId);
            }
            catch (System.Exception e)
            {
                Log.Error("Caught exception during attempt parse toolbar app instance id or plexus app instance id", e);
                return;
            }

            BindAppInstanceIds(parsedAreaId, parsedPlexusAppInstanceId);
        }

        public UniqueId GetOrCreateInteropAppInstanceId(UiKey areaKey)
        {
            // An upgradeable read lock can be held by only one thread at a time, so two callers
            // cannot both miss the lookup and generate different ids for the same area key.
            using (_lock.GetUpgradeableReadLock())
            {
                if (_areaKeyToInteropAppInstanceMap.TryGetValue(areaKey, out var existingAppInstanceId))
                {
                    return existingAppInstanceId;
                }

                // A new id is generated only on a miss, so repeated calls for the same area key
                // return the id created by the first call.
                var newAppInstanceId = UniqueId.Generate();

                using (_lock.GetWriteLock())
                {
                    // map must be symmetrical by design, while binding appInstanceId always requires area id,
                    // fill it in advance and save two lookups vs 1 lookup
                    _interopAppInstanceIdToAreaKeyMap[newAppInstanceId] = areaKey;
                    _areaKeyToInteropAppInstanceMap[areaKey] = newAppInstanceId;
                }

                return newAppInstanceId;
            }
        }

        public bool TryGetValue(UiKey areaDtoAreaId, out UniqueId plexusAppInstanceId)
        {
            using (_lock.GetReadLock())
            {
                return _areaKeyToInteropAppInstanceMap.TryGetValue(areaDtoAreaId, out plexusAppInstanceId);
            }
        }

        public bool TryGetValue(UniqueId plexusAppInstanceId, out UiKey areaDtoAreaId)
        {
            using (_lock.GetReadLock())
            {
                return _interopAppInstanceIdToAreaKeyMap.TryGetValue(plexusAppInstanceId, out areaDtoAreaId);
            }
        }

        private void BindAppInstanceIds(UiKey areaId, UniqueId interopAppInstanceId)
        {
            using (_lock.GetWriteLock())
            {
                // Binding a pair that already exists just rewrites it. If either side already maps
                // to something else, the bind is logged and skipped. For example, if interop id A
                // maps to area X, binding A to Y leaves A mapped to X.
                if (_interopAppInstanceIdToAreaKeyMap.TryGetValue(interopAppInstanceId, out var existingAreaId) && !existingAreaId.Equals(areaId))
                {
                    Log.Error($"_interopAppInstanceIdToAreaKeyMap already contains different area id {existingAreaId} for plexus id {interopAppInstanceId}");
                    return;
                }

                if (_areaKeyToInteropAppInstanceMap.TryGetValue(areaId, out var existingAppInstanceId) && !existingAppInstanceId.Equals(interopAppInstanceId))
                {
                    Log.Error($"_areaKeyToInteropAppInstanceMap already contains different plexus id {existingAppInstanceId} for area id {areaId}");
                    return;
                }

                // Both directions are written inside the same write lock, so readers never see one
                // map updated without the other.
                _interopAppInstanceIdToAreaKeyMap[interopAppInstanceId] = areaId;
                _areaKeyToInteropAppInstanceMap[areaId] = interopAppInstanceId;
            }
        }

        public void ClearAppInstanceBinding(UiKey areaDtoAreaId, UniqueId plexusAppInstanceId)
        {
            using (_lock.GetWriteLock())
            {
                // The pair is removed only while the area key still maps to this interop id. A
                // close for an older instance therefore leaves a newer binding for the same area
                // in place.
                if (_areaKeyToInteropAppInstanceMap.TryGetValue(areaDtoAreaId, out var existingPlexusId) && existingPlexusId == plexusAppInstanceId)
                {
                    _areaKeyToInteropAppInstanceMap.Remove(areaDtoAreaId);
                    _interopAppInstanceIdToAreaKeyMap.Remove(plexusAppInstanceId);
                }
            }
        }
    }
}
