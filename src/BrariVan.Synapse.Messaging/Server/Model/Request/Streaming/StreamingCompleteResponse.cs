/*
 * Id-only model with no payload beyond the base id; Accept hands it to the visitor's matching
 * Visit overload.
 */
using System;

namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    internal class StreamingCompleteResponse : BaseModel, IStreamingCompleteResponse
    {
        public StreamingCompleteResponse(Guid id)
            : base(id)
        {
        }

        public void Accept(IModelTransitVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
