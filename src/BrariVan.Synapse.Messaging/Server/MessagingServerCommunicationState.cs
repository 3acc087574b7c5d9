/*
 * Names four states of the messaging server's communication. The members have no explicit values,
 * so they number from zero: Created is 0, which is also the default, and Disposed is 3.
 */
using CmnLog = Common.Logging;

using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Protocol;

using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Transport;
using BrariVan.Synapse.Messaging.Server.Model;
using BrariVan.Synapse.Messaging.Server.MultiMachine;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Messaging.Server.RemoteDiscovery;

namespace BrariVan.Synapse.Messaging.Server
{
    internal enum MessagingServerCommunicationState
    {
        Created,
        Connected,
        Faulted,
        Disposed
    }
}
