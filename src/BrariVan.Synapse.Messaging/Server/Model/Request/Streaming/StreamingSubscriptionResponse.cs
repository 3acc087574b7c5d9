/*
 * Id-only model with nothing but the base id; Accept dispatches it to the visitor.
 */
using System;

namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    internal class StreamingSubscriptionResponse : BaseModel, IStreamingSubscriptionResponse
    {
        public StreamingSubscriptionResponse(Guid id)
            : base(id)
        {
        }

        public void Accept(IModelTransitVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
