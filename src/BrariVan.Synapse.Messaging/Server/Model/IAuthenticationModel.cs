/*
 * Authenticates an application over a messaging connection from its authentication request and
 * returns a model Response asynchronously; the connection is passed separately from the request.
 */
using System.Threading.Tasks;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model.Authentication;
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal interface IAuthenticationModel
    {
        Task<Response> AuthenticateApplicationAsync(IMessagingConnection connection, IAuthenticationRequest request);
    }
}
