/*
 * Streaming request with the same shape as the point-to-point invocation request: target, action,
 * input message reference and raw data, all handed to the base.
 */
using System;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Request.Streaming
{
    internal class StreamingRequest : BaseInvocationRequest, IStreamingRequest
    {
        public StreamingRequest(Guid id, IApplicationInstanceReference target, IActionReference action, IMessageReference inputMessage, byte[] inputMessageData)
            : base(id, target, action, inputMessage, inputMessageData)
        {
        }

        /// <summary>
        /// Builds a fresh request with the same id and payload plus the given originator, leaving
        /// this one unchanged.
        /// </summary>
        public IStreamingRequest CopyWithUpdatedOriginator(IApplicationInstanceReference originator)
        {
            var request = new StreamingRequest(Id, Target, Action, InputMessage, InputMessageData) { Originator = originator };

            return request;
        }

        public override void Accept(IModelTransitVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
