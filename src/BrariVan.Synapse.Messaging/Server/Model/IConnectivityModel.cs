/*
 * Keeps a disposable registry that links messaging connections to the application instances they
 * serve. Connections are added with either an application reference or an instance reference, then
 * marked authenticated, resolved back from the raw connection and removed. Lookups for
 * authenticated connections, instance listings and observers all work over this same registry, and
 * Invalidate takes a metadata dictionary and returns application connections.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Protocol;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Transport;

namespace BrariVan.Synapse.Messaging.Server.Model
{

    public interface IConnectivityModel : IDisposable
    {
        int Count { get; }

        IDisposable Subscribe(RunningApplicationReference reference, IObserver<IApplicationConnection> observer);

        void Add(IMessagingConnection connection, IApplicationReference instance, string applicationInstanceId, IClientSettings settings);

        void Add(IMessagingConnection connection, IApplicationInstanceReference applicationInstance, string applicationInstanceId,
            IClientSettings settings);

        /// <summary>
        /// This call is separate from Add, so a connection can be registered before it counts as
        /// authenticated for the authenticated lookups below.
        /// </summary>
        void SetAuthenticated(IMessagingConnection connection);

        IApplicationConnection Resolve(IMessagingConnection connection);

        void Remove(IApplicationConnection connection);

        IApplicationConnection GetAuthenticatedApplicationConnection(IApplicationInstanceReference reference);

        IApplicationConnection GetAuthenticatedApplicationConnection(
            IApplicationInstanceReference reference, IConnection transportConnection);

        IEnumerable<IApplicationInstanceReference> GetInstances(IApplicationReference reference);

        IEnumerable<IApplicationConnection> Invalidate(IMetadataDictionary dictionary);

        IObservable<IApplicationConnection> ListenToConnections(IApplicationReference reference);
    }
}
