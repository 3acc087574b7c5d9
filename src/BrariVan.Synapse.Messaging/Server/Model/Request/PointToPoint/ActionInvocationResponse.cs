/*
 * Reply carrying an output message reference and its raw bytes under the base id; both are set
 * once in the constructor, and Accept routes the reply to the visitor.
 */
using System;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint
{
    internal class ActionInvocationResponse : BaseModel, IActionInvocationResponse
    {
        public ActionInvocationResponse(Guid id, IMessageReference outputMessage, byte[] data)
            : base(id)
        {
            OutputMessage = outputMessage;
            MessageData = data;
        }

        public IMessageReference OutputMessage { get; private set; }

        public byte[] MessageData { get; private set; }

        public void Accept(IModelTransitVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
