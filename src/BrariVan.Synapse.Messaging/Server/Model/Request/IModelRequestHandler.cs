/*
 * Handles a model request asynchronously and returns a response, and drops a messaging connection
 * when asked.
 */
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server.Connection;

namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    internal interface IModelRequestHandler
    {
        Task<Response> Handle(Request request);
        void Drop(IMessagingConnection connection);
    }

}
