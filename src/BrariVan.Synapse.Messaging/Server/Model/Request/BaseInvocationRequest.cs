/*
 * Abstract base for invocation requests. It holds the target instance, the action, the input
 * message reference and its raw bytes, and passes the id on to BaseModel.
 */
using System;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    internal abstract class BaseInvocationRequest
        : BaseModel,
        IBaseInvocationRequest
    {
        protected BaseInvocationRequest(Guid id,
                                        IApplicationInstanceReference target,
                                        IActionReference action,
                                        IMessageReference inputMessage,
                                        byte[] inputMessageData)
            : base(id)
        {
            Target = target;
            Action = action;
            InputMessage = inputMessage;
            InputMessageData = inputMessageData;
        }

        public IApplicationInstanceReference Target { get; private set; }
        /// <summary>
        /// Unlike the other properties, Originator is not set by this constructor; subclasses
        /// assign it.
        /// </summary>
        public IApplicationInstanceReference Originator { get; protected set; }

        public IActionReference Action { get; private set; }
        public IMessageReference InputMessage { get; private set; }
        public byte[] InputMessageData { get; private set; }


        /// <summary>
        /// Each concrete request decides how it is handed to the visitor.
        /// </summary>
        public abstract void Accept(IModelTransitVisitor visitor);
    }
}
