/*
 * Carries just the base id and routes itself to the visitor through Accept; it holds no data of
 * its own.
 */
using System;

namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    internal class StreamingDataProcessedResponse : BaseModel, IStreamingDataProcessedResponse
    {
        public StreamingDataProcessedResponse(Guid id)
            : base(id)
        {
        }

        public void Accept(IModelTransitVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
