/*
 * Extends the read-only broker map with updating from broker info and removal by a Guid.
 */
using System;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    internal interface IModifiableRemoteBrokersMap : IRemoteBrokersMap
    {
        void Update(IRemoteBrokerInfo brokerInfo);

        void Remove(Guid brokerInfo);
    }   
}
