/*
 * Groups the server's streaming, invocation, discovery and authentication sub-models behind one
 * disposable object. Besides exposing them, it handles fault messages from a source connection,
 * maps a raw messaging connection to its application connection, and drops a connection.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model.Discovery;
using BrariVan.Synapse.Messaging.Server.Model.PointToPoint;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Streaming;

namespace BrariVan.Synapse.Messaging.Server.Model
{

    internal interface IServerModel : IDisposable
    {
        IStreamingModel StreamingModel { get; }
        IInvocationModel InvocationModel { get; }
        IDiscoveryModel DiscoveryModel { get; }
        IAuthenticationModel AuthenticationModel { get; }

        Task<Request.Response> HandleFaultedAsync(IFaultMessage message, IApplicationConnection source);

        IApplicationConnection ResolveConnection(IMessagingConnection connection);

        void Drop(IMessagingConnection connection);
    }
}
