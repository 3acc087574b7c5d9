/*
 * Request identified only by its base id, with no other fields; Accept passes it to the visitor.
 */
using System;

namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    internal class StreamingDisposeRequest : BaseModel, IStreamingDisposeRequest
    {
        public StreamingDisposeRequest(Guid id)
            : base(id)
        {
        }

        public void Accept(IModelTransitVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
