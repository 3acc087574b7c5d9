/*
 * Takes each model response through a single Handle method.
 */
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal interface IModelResponseHandler
    {
        void Handle(Response response);
    }
}
