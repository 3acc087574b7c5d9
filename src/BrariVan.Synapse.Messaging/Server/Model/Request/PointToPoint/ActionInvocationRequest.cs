/*
 * Point-to-point invocation request holding target, action, input message reference and raw input
 * data, with visitor dispatch through Accept.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Model.Context;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint
{
    internal class ActionInvocationRequest : BaseInvocationRequest, IActionInvocationRequest
    {
        public ActionInvocationRequest(Guid id, IApplicationInstanceReference target, IActionReference action, IMessageReference inputMessage, byte[] inputMessageData)
            : base(id, target, action, inputMessage, inputMessageData)
        {
        }

        /// <summary>
        /// Returns a new request with the same id and payload and the given originator; this
        /// instance keeps its own originator untouched.
        /// </summary>
        public IActionInvocationRequest CopyWithUpdatedOriginator(IApplicationInstanceReference originator)
        {
            var request = new ActionInvocationRequest(Id, Target, Action, InputMessage, InputMessageData) { Originator = originator };

            return request;
        }

        public override void Accept(IModelTransitVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
