/*
 * Describes a remote broker by Guid, machine name, connected application instances and an integer
 * version, and a read-only map of such brokers with a list-change event, a per-broker change event
 * and lookup by Guid.
 */
using System;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    public interface IRemoteBrokerInfo
    {
        Guid BrokerId { get; }

        string MachineName { get; }

        IApplicationInstanceReference[] ConnectedApps { get; }

        int Version { get; }
    }

    public interface IRemoteBrokersMap
    {
        event Action<IRemoteBrokersMap> BrokerListChanged;

        event Action<Guid> BrokerInfoChanged;

        IRemoteBrokerInfo[] RemoteBrokers { get; }

        bool TryGetRemoteBroker(Guid key, out IRemoteBrokerInfo value);
    }
}
