/*
 * Keeps in-memory lookup tables that connect application instance ids, app keys, Synapse interop
 * instance ids, Plexus interop instance ids and the proxy ids used between the two sides. Launch
 * events add entries as apps start. Close, cancel and failure events only timestamp the instance,
 * and the periodic Job removes entries once they have been closed longer than 20 minutes, so
 * lookups keep resolving for a while after an app exits. Proxy registrations arrive through public
 * methods and are retired the same delayed way. Initialize subscribes to the launch events and
 * fills the well-known Plexus ids.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents.EventMessages;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Synapse.Client;
using Plexus;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    [ManualRegistration]
    internal class InteropAppInstancesRepository : IDisposable, IInteropAppInstancesRepository, IToolbarApplicationService, IJob
    {
        /// <summary>
        /// How long a closed instance or proxy stays resolvable before CleanUpRoutine drops it;
        /// compared against local DateTime.Now timestamps.
        /// </summary>
        private static readonly TimeSpan StorageTimeout = TimeSpan.FromMinutes(20);
        private static global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger<InteropAppInstancesRepository>();
        /// <summary>
        /// Interval returned by GetFrequency for running Job.
        /// </summary>
        private static readonly TimeSpan CleanUpJobFrequency = TimeSpan.FromMinutes(6) + TimeSpan.FromSeconds(47);
        private readonly string _toolbarAppInstanceId;
        private readonly IAppLaunchEventProvider _appLaunchEventProvider;
        private readonly IInteropApplicationMap _interopApplicationMap;
        private IDisposable _disposable;

        // synapse interop application instance id -> app key
        private readonly ConcurrentDictionary<string, string> _instanceIdToAppKey = new ConcurrentDictionary<string, string>();

        // could be not only Toolbar application instance, but also other apps
        private readonly ConcurrentDictionary<UniqueId, string> _plexusInteropAppInstanceIdToAppInstanceId = new ConcurrentDictionary<UniqueId, string>();

        /// <summary>
        /// Proxy app instance id -&gt; app instance id of the real application; filled by
        /// RegisterPlexusToSynapseProxyInstanceMapping and read by GetActualSynapseInstanceId.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _proxyAppInstanceIdMapping = new ConcurrentDictionary<string, string>();

        // (wellKnownInteropId -> PlexusBroker)
        private readonly Dictionary<string, string> _wellKnownInteropPlexusIds = new Dictionary<string, string>();

        /// <summary>
        /// Closed, cancelled or failed app instance ids with the time the event was seen;
        /// CleanUpRoutine uses these times to decide which instance ids to remove.
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> _closedAppInstanceIds = new ConcurrentDictionary<string, DateTime>();

        // proxy that is used when Synapse component communicates with external plexus application
        private readonly ConcurrentDictionary<UniqueId, DateTime> _closed_StP_ProxyInstanceIds = new ConcurrentDictionary<UniqueId, DateTime>();

        // proxy that is used when plexus application communicates with Synapse component
        private readonly ConcurrentDictionary<UniqueId, DateTime> _closed_PtS_ProxyInteropInstanceIds = new ConcurrentDictionary<UniqueId, DateTime>();

        /// <summary>
        /// The toolbar's own session id is mapped to the 'TBNG' app key up front, so it resolves
        /// without any launch event.
        /// </summary>
        public InteropAppInstancesRepository(IAppLaunchEventProvider appLaunchEventProvider, IToolbarContext toolbarContext, IInteropApplicationMap interopApplicationMap)
        {
            _appLaunchEventProvider = appLaunchEventProvider;
            _toolbarAppInstanceId = toolbarContext.ToolbarSessionId.ToString();
            _instanceIdToAppKey.TryAdd(_toolbarAppInstanceId, "TBNG");
            _interopApplicationMap = interopApplicationMap;
        }

        public Task Initialize()
        {
            // Starting events add mappings at once, while closed, cancelled and failed events are
            // merged into one stream that only records a close time. Both subscriptions are held
            // in one CompositeDisposable released by Dispose.
            _disposable = new CompositeDisposable(
                _appLaunchEventProvider.LaunchingEvents.Subscribe(message => OnApplicationInstanceStarting(message.LaunchMessage)),
                _appLaunchEventProvider.AppClosedEvents
                    .Cast<IAppStatusChangedEventMessage>()
                    .Merge(_appLaunchEventProvider.LaunchCancelledEvents)
                    .Merge(_appLaunchEventProvider.LaunchFailedEvents)
                    .Subscribe(message => OnInstanceClosedOrFailed(message.LaunchMessage)));

            // These Plexus interop ids resolve to 'PlexusBroker' in GetAppKeyForPlexusInteropId,
            // ahead of any instance binding.
            _wellKnownInteropPlexusIds.Add("interop.AppLifecycleService", "PlexusBroker");
            _wellKnownInteropPlexusIds.Add("interop.ContextLinkageService", "PlexusBroker");
            _wellKnownInteropPlexusIds.Add("interop.AppRegistrationService", "PlexusBroker");
            _wellKnownInteropPlexusIds.Add("interop.AppLifecycleManager", "PlexusBroker");

            return TaskHelper.CompletedTask;
        }

        /// <summary>
        /// TryAdd keeps an existing binding, so a second call for the same Plexus id with another
        /// instance id is ignored.
        /// </summary>
        public void BindPlexusInteropIdToInstanceId(UniqueId plexusInteropAppInstanceId, string appInstanceId)
        {
            _plexusInteropAppInstanceIdToAppInstanceId.TryAdd(plexusInteropAppInstanceId, appInstanceId);
        }

        /// <summary>
        /// A null id maps to the toolbar's own instance only for app key 'TBNG', and to null
        /// otherwise. A proxy id is swapped for the real instance id it stands for, and any other
        /// id is returned unchanged.
        /// </summary>
        public string GetActualSynapseInstanceId(string initialSynapseInteropAppInstanceId, string appKey)
        {
            if (initialSynapseInteropAppInstanceId == null)
            {
                return appKey == "TBNG"
                    ? _toolbarAppInstanceId
                    : null;
            }

            _proxyAppInstanceIdMapping.TryGetValue(initialSynapseInteropAppInstanceId, out var appInstanceId);
            return appInstanceId ?? initialSynapseInteropAppInstanceId;
        }

        /// <summary>
        /// Returns null when the instance id was never recorded or has been cleaned up.
        /// </summary>
        public string GetAppKeyForSynapseInteropId(string synapseInteropAppInstanceId)
        {
            _instanceIdToAppKey.TryGetValue(synapseInteropAppInstanceId, out var appKey);
            return appKey;
        }

        /// <summary>
        /// Resolution order: well-known broker services first, then the instance binding plus the
        /// app key recorded for that instance, then the external interop application map; null if
        /// none match. Example: 'interop.AppRegistrationService' returns 'PlexusBroker' whatever
        /// the instance id.
        /// </summary>
        public string GetAppKeyForPlexusInteropId(UniqueId plexusInteropAppInstanceId, string plexusInteropId)
        {
            if (_wellKnownInteropPlexusIds.TryGetValue(plexusInteropId, out var wellkKnownPlexusApp))
            {
                return wellkKnownPlexusApp;
            }

            if (_plexusInteropAppInstanceIdToAppInstanceId.TryGetValue(plexusInteropAppInstanceId, out var appInstanceId) && _instanceIdToAppKey.TryGetValue(appInstanceId, out var appKey))
            {
                return appKey;
            }

            if (_interopApplicationMap.TryGetAppKey(plexusInteropId, out appKey))
            {
                return appKey;
            }

            return null;
        }

        /// <summary>
        /// Falls back to the Plexus id's own string form when no instance is bound.
        /// </summary>
        public string GetAppInstanceIdForPlexusInteropId(UniqueId plexusInteropAppInstanceId)
        {
            _plexusInteropAppInstanceIdToAppInstanceId.TryGetValue(plexusInteropAppInstanceId, out var appInstanceId);
            return appInstanceId ?? plexusInteropAppInstanceId.String;
        }

        /// <summary>
        /// Binds a Plexus id of the toolbar itself to the toolbar's session id, which the
        /// constructor already maps to 'TBNG'.
        /// </summary>
        public void RegisterToolbarPLexusInteropInstanceId(UniqueId plexusInteropAppInstanceId)
        {
            _plexusInteropAppInstanceIdToAppInstanceId.TryAdd(plexusInteropAppInstanceId, _toolbarAppInstanceId);
        }

        /// <summary>
        /// Registers only when the Plexus instance is already bound to an app instance; otherwise
        /// nothing is stored. Once stored, the proxy id resolves to that instance through
        /// GetActualSynapseInstanceId.
        /// </summary>
        public void RegisterPlexusToSynapseProxyInstanceMapping(UniqueId interopAppInstanceId, string proxyAppInstanceId)
        {
            _plexusInteropAppInstanceIdToAppInstanceId.TryGetValue(interopAppInstanceId, out var appInstanceId);
            if (appInstanceId == null)
            {
                return;
            }

            _proxyAppInstanceIdMapping.TryAdd(proxyAppInstanceId, appInstanceId);

            _instanceIdToAppKey.TryGetValue(appInstanceId, out var appKey);
            Log.Info($"Register synapse to plexus proxy: plexusInteropId {interopAppInstanceId}, proxy instanceId {proxyAppInstanceId}, actual instance id {appInstanceId}, interopId = {proxyAppInstanceId}");
        }

        /// <summary>
        /// Binds the proxy's Plexus id directly to the given instance, so Plexus lookups for the
        /// proxy resolve to the real instance and its app key.
        /// </summary>
        public void RegisterSynapseToPlexusProxyInstanceMapping(UniqueId proxyInteropAppInstanceId, string appInstanceId)
        {
            _plexusInteropAppInstanceIdToAppInstanceId.TryAdd(proxyInteropAppInstanceId, appInstanceId);

            _instanceIdToAppKey.TryGetValue(appInstanceId, out var appKey);
            Log.Info($"Register plexus to synapse proxy: app key {appKey} proxy plexus InteropId {proxyInteropAppInstanceId}, instanceId {appInstanceId}");
        }

        /// <summary>
        /// Removal is deferred: the proxy is only timestamped here, and CleanUpRoutine handles it
        /// after StorageTimeout.
        /// </summary>
        public void UnregisterSynapseToPlexusProxyInstanceMapping(UniqueId proxyInteropAppInstanceId)
        {
            _closed_StP_ProxyInstanceIds.TryAdd(proxyInteropAppInstanceId, DateTime.Now);
        }

        /// <summary>
        /// Also deferred; once the timestamp has expired, CleanUpRoutine drops both the timestamp
        /// and the proxy's binding in the Plexus-to-instance map.
        /// </summary>
        public void UnregisterPlexusToSynapseProxyInstanceMapping(UniqueId interopAppInstanceId)
        {
            _closed_PtS_ProxyInteropInstanceIds.TryAdd(interopAppInstanceId, DateTime.Now);
        }

        /// <summary>
        /// Runs the cleanup on the thread pool with no cancellation.
        /// </summary>
        public Task Job()
        {
            return TaskHelper.ScheduleOnThreadPool(() => CleanUpRoutine(), CancellationToken.None);
        }

        /// <summary>
        /// Every expiry list is taken as a ToList snapshot before any removal, so no dictionary is
        /// changed while it is being filtered. Example: an instance closed 21 minutes ago is
        /// removed together with its app key and every Plexus id bound to it, while one closed 19
        /// minutes ago stays until a later run.
        /// </summary>
        private void CleanUpRoutine()
        {
            var appInstanceIdsToRemove = _closedAppInstanceIds
                .Where(pair => DateTime.Now - pair.Value > StorageTimeout)
                .Select(pair => pair.Key)
                .ToList();

            // collect candidates for plexus<->synapse proxy mapping
            var interopIdsToRemove = _plexusInteropAppInstanceIdToAppInstanceId
                .Where(pair => appInstanceIdsToRemove.Contains(pair.Value))
                .Select(pair => pair.Key)
                .ToList();

            var stpProxiesToRemove = _closed_StP_ProxyInstanceIds
                .Where(pair => DateTime.Now - pair.Value > StorageTimeout)
                .Select(pair => pair.Key)
                .ToList();

            var ptsProxiesToRemove = _closed_PtS_ProxyInteropInstanceIds
                .Where(pair => DateTime.Now - pair.Value > StorageTimeout)
                .Select(pair => pair.Key)
                .ToList();

            foreach (var id in appInstanceIdsToRemove)
            {
                _closedAppInstanceIds.TryRemove(id, out _);

                _instanceIdToAppKey.TryRemove(id, out _);
                _proxyAppInstanceIdMapping.TryRemove(id, out _);
            }

            // Plexus ids were selected through the instance ids they point to, before the loop
            // above removed anything.
            foreach (var plexusInteropAppInstanceId in interopIdsToRemove)
            {
                _plexusInteropAppInstanceIdToAppInstanceId.TryRemove(plexusInteropAppInstanceId, out _);
            }

            foreach (var proxyId in stpProxiesToRemove)
            {
                _closed_StP_ProxyInstanceIds.TryRemove(proxyId, out _);
            }

            // The proxy's Plexus id is also a key in the binding map, added by
            // RegisterSynapseToPlexusProxyInstanceMapping, so it is removed there too.
            foreach (var proxyId in ptsProxiesToRemove)
            {
                _closed_PtS_ProxyInteropInstanceIds.TryRemove(proxyId, out _);
                _plexusInteropAppInstanceIdToAppInstanceId.TryRemove(proxyId, out _);
            }
        }

        public Task<TimeSpan> GetFrequency()
        {
            return Task.FromResult(CleanUpJobFrequency);
        }

        /// <summary>
        /// TryAdd keeps the first close time if the same instance closes or fails more than once,
        /// so the 20-minute timeout counts from the earliest event.
        /// </summary>
        private void OnInstanceClosedOrFailed(ILaunchMessage message)
        {
            _closedAppInstanceIds.TryAdd(message.AppInstanceId, DateTime.Now);
        }

        /// <summary>
        /// Records the app key for the instance and, when the launch carries an interop id, binds
        /// its parsed Plexus id to the instance; existing entries are kept.
        /// </summary>
        private void OnApplicationInstanceStarting(ILaunchMessage message)
        {
            Log.Info($"App starting app key:{message.AppKey}" + $", instanceId:{message.AppInstanceId}" + $", interopId:{message.InteropAppInstanceId}");
            var interopAppInstanceId = message.InteropAppInstanceId;
            var appInstanceId = message.AppInstanceId;
            var appKey = message.AppKey;
            _instanceIdToAppKey.TryAdd(appInstanceId, appKey);
            if (!string.IsNullOrEmpty(interopAppInstanceId))
            {
                _plexusInteropAppInstanceIdToAppInstanceId.TryAdd(UniqueId.FromString(interopAppInstanceId), appInstanceId);
            }
        }

        /// <summary>
        /// Interlocked.Exchange makes a repeated or concurrent Dispose release the subscriptions
        /// only once.
        /// </summary>
        public void Dispose()
        {
            Interlocked.Exchange(ref _disposable, null)?.Dispose();
        }
    }
}
