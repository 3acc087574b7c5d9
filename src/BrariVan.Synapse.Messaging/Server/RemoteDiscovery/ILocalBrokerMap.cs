/*
 * Exposes the local broker's info, refreshed from a collection of available application
 * references, plus an event carrying that info; it is also an event listener.
 */
using System;
using System.Collections.Generic;
using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    internal interface ILocalBrokerMap : IEventListener
    {
        event Action<IRemoteBrokerInfo> BrokerInfoChanged;

        IRemoteBrokerInfo LocalBrokerInfo { get; }

        void RefreshAvailableLocalApps(ICollection<IApplicationReference> availableApps);
    }
}
