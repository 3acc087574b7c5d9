/*
 * Holds the latest known info for each remote broker, keyed by broker id, and tells listeners what
 * changed. Adding a new broker or removing one raises BrokerListChanged, while replacing a known
 * broker's info with a newer version raises BrokerInfoChanged with its id.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Common.Logging;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    internal class RemoteBrokersMap : IModifiableRemoteBrokersMap
    {
        #region Fields

        private readonly ConcurrentDictionary<Guid, IRemoteBrokerInfo> _remoteBrokers = new ConcurrentDictionary<Guid, IRemoteBrokerInfo>();
        private static readonly ILog Log = LogManager.GetLogger<RemoteBrokersMap>();

        #endregion

        #region Public Events

        public event Action<IRemoteBrokersMap> BrokerListChanged = x => { };

        public event Action<Guid> BrokerInfoChanged = x => { };

        #endregion

        #region Public Properties

        public IRemoteBrokerInfo[] RemoteBrokers
        {
            get
            {
                // Returns a copied array, so callers may enumerate it while the map changes.
                return _remoteBrokers.Values.ToArray();
            }
        }

        #endregion

        #region Public Methods and Operators

        public bool TryGetRemoteBroker(Guid key, out IRemoteBrokerInfo value)
        {
            return _remoteBrokers.TryGetValue(key, out value);
        }

        public void Update(IRemoteBrokerInfo brokerInfo)
        {
            var brokerId = brokerInfo.BrokerId;
            var updated = false;
            var triedUpdate = false;
            // The update delegate runs only when the id already exists, so triedUpdate staying
            // false means the info was added. New info replaces the stored info only when its
            // version is strictly higher: with 3 stored, an incoming 3 keeps the stored info and
            // an incoming 4 replaces it.
            _remoteBrokers.AddOrUpdate(brokerId, brokerInfo, (guid, current) =>
                                                                        {
                                                                            // ConcurrentDictionary may run this delegate more
                                                                            // than once under contention; the flags keep the
                                                                            // result of the last run.
                                                                            triedUpdate = true;
                                                                            updated = brokerInfo.Version > current.Version;
                                                                            return updated ? brokerInfo : current;
                                                                        });

            if (!triedUpdate)
            {
                Log.TraceFormat("Remote Brokers Map updated (broker {0} added):\n{1}", brokerId, string.Join("\n", RemoteBrokers.AsEnumerable()));
                BrokerListChanged(this);
                return;
            }

            // Equal or older versions end here, with no event and no log.
            if (updated)
            {
                Log.TraceFormat("Remote Brokers Map updated (broker {0} updated):\n{1}", brokerId, string.Join("\n", RemoteBrokers.AsEnumerable()));
                BrokerInfoChanged(brokerId);
            }
        }

        public void Remove(Guid brokerId)
        {
            IRemoteBrokerInfo removedInfo;
            // Only a broker that was present raises the event, so removing an unknown id does
            // nothing.
            if (_remoteBrokers.TryRemove(brokerId, out removedInfo))
            {
                Log.TraceFormat("Remote Brokers Map updated (broker {0} removed):\n{1}", brokerId, string.Join("\n", RemoteBrokers.AsEnumerable()));
                BrokerListChanged(this);
            }
        }

        #endregion
    }
}
