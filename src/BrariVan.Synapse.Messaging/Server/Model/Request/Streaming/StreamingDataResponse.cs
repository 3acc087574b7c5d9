/*
 * Streamed output item: the output message reference and its raw bytes, set once in the
 * constructor under the base id, with Accept dispatching it to the visitor.
 */
using System;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    internal class StreamingDataResponse : BaseModel, IStreamingDataResponse
    {
        public StreamingDataResponse(Guid id, IMessageReference outputMessage, byte[] outputMessageData)
            : base(id)
        {
            OutputMessage = outputMessage;
            OutputMessageData = outputMessageData;
        }

        public IMessageReference OutputMessage { get; private set; }

        public byte[] OutputMessageData { get; private set; }

        public void Accept(IModelTransitVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
