/*
 * A streaming request that can yield a request with a different originator instance reference.
 */
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    internal interface IStreamingRequest : IBaseInvocationRequest
    {
        IStreamingRequest CopyWithUpdatedOriginator(IApplicationInstanceReference originator);
    }
}
