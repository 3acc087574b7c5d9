/*
 * Pairs a messaging connection with the application instance, the instance id string and the
 * client settings bound to it, and lets such pairs be compared for equality.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Protocol;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model
{

    public interface IApplicationConnection : IEquatable<IApplicationConnection>
    {
        IMessagingConnection Connection { get; }
        IApplicationInstanceReference ApplicationInstance { get; }
        string ApplicationInstanceId { get; }
        IClientSettings Settings { get; }
    }
}
