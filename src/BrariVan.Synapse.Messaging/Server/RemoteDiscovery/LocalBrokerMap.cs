/*
 * Builds the versioned description of this broker that discovery sends out: connected local
 * multi-machine app instances plus the applications reported as available. Connection events and
 * available-app refreshes each rebuild the snapshot under a lock, bump its version and raise
 * BrokerInfoChanged with it. The constructor builds the first snapshot, so LocalBrokerInfo is set
 * before any event arrives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Environment.Environment.Events;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    internal class LocalBrokerMap : ILocalBrokerMap, IEventListener
    {
        #region Fields

        private static readonly ILog Log = LogManager.GetLogger<LocalBrokerMap>();
        /// <summary>
        /// Keyed by the reference itself and used as a set, so TryAdd and TryRemove turn repeated
        /// connect or disconnect events for one instance into no-ops.
        /// </summary>
        private readonly ConcurrentDictionary<IApplicationInstanceReference, IApplicationInstanceReference> _connectedApps = new ConcurrentDictionary<IApplicationInstanceReference, IApplicationInstanceReference>();
        private readonly IApplicationControl _applicationControl;
        private readonly IIdentityProvider _identityProvider;
        private readonly object _sync = new object();
        private readonly HashSet<IApplicationReference> _availableApps = new HashSet<IApplicationReference>();
        /// <summary>
        /// Incremented on every rebuild, starting at 1 from the constructor, so each snapshot from
        /// this instance carries a higher number than the one before.
        /// </summary>
        private int _version;
        private IRemoteBrokerInfo _localBrokerInfo;

        #endregion

        #region Constructors and Destructors

        public LocalBrokerMap(IIdentityProvider identityProvider, IApplicationControl applicationControl)
        {
            _identityProvider = identityProvider;
            _applicationControl = applicationControl;
            UpdateLocalBrokerInfo();
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check.
        /// </summary>
        public event Action<IRemoteBrokerInfo> BrokerInfoChanged = info => { };

        #endregion

        #region Public Properties

        public IRemoteBrokerInfo LocalBrokerInfo
        {
            get
            {
                return _localBrokerInfo;
            }
        }

        #endregion

        #region Public Methods and Operators

        public void AppConnected(AppConnectedEventArgs args)
        {
            var appRef = args.ApplicationInstanceReference;
            // An instance with no broker, or whose broker id equals this broker's identity, counts
            // as local.
            var isLocalApp = appRef.Broker == null || appRef.Broker.Id == _identityProvider.Id;
            var isMultiMachine = _applicationControl.IsMultiMachine(appRef.Application);

            // The version and event change only when the instance is newly added; a second connect
            // for the same instance leaves the version as it was.
            if (isLocalApp && isMultiMachine && _connectedApps.TryAdd(appRef, appRef))
            {
                Log.InfoFormat("App connected: {0}", appRef);
                var updatedInfo = UpdateLocalBrokerInfo();
                BrokerInfoChanged(updatedInfo);
            }
        }

        public void AppDisconnected(AppDisconnectedEventArgs args)
        {
            var appRef = args.ApplicationInstanceReference;
            var isLocalApp = appRef.Broker == null || appRef.Broker.Id == _identityProvider.Id;

            // No multi-machine check is needed: TryRemove succeeds only for instances AppConnected
            // added, so other apps fall through without an update.
            if (isLocalApp && _connectedApps.TryRemove(appRef, out appRef))
            {
                Log.InfoFormat("App disconnected: {0}", appRef);
                var updatedInfo = UpdateLocalBrokerInfo();
                BrokerInfoChanged(updatedInfo);
            }
        }

        public void RefreshAvailableLocalApps(ICollection<IApplicationReference> availableApps)
        {
            lock (_sync)
            {
                _availableApps.Clear();
                _availableApps.UnionWith(availableApps);
            }

            // Rebuilds and raises the event on every refresh, even when the incoming set is
            // unchanged.
            var updatedInfo = UpdateLocalBrokerInfo();
            BrokerInfoChanged(updatedInfo);
        }

        void IEventListener.RequestStarted(RequestStartedEventArgs args)
        {
        }

        void IEventListener.RequestEnded(RequestEndedEventArgs args)
        {
        }

        #endregion

        #region Methods

        private IRemoteBrokerInfo UpdateLocalBrokerInfo()
        {
            IRemoteBrokerInfo localBrokerInfo;
            lock (_sync)
            {
                // Connected instances come first, then one instance per available app tied to this
                // broker's id and machine name; 2 connected and 3 available give 5 entries.
                var apps = _connectedApps.Values.Concat(_availableApps.Select(x => new ApplicationInstanceReference(x, 0, new BrokerReference(_identityProvider.Id, _identityProvider.MachineName))));
                _version++;
                localBrokerInfo = _localBrokerInfo = new RemoteBrokerInfo(_identityProvider.Id, _identityProvider.MachineName, apps.ToArray(), _version);
            }

            Log.Trace($"Local Broker Info: {localBrokerInfo}");
            return localBrokerInfo;
        }

        #endregion
    }
}
