/*
 * Immutable fault model that carries a reason, an optional stack trace and a FaultType. The
 * shorter constructors all chain to the four-argument one: an omitted stack trace becomes an empty
 * string, and an omitted type becomes InternalError.
 */
using System;

namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    internal class FaultMessage : BaseModel, IFaultMessage
    {
        public FaultMessage(Guid id, string reason) : this(id, reason, string.Empty, FaultType.InternalError)
        {
        }

        public FaultMessage(Guid id, string reason, FaultType faultType) : this(id, reason, string.Empty, faultType)
        {
        }

        public FaultMessage(Guid id, string reason, string stacktrace) : this(id, reason, stacktrace, FaultType.InternalError)
        {
        }

        public FaultMessage(Guid id, string reason, string stacktrace, FaultType type) : base(id)
        {
            Reason = reason;
            StackTrace = stacktrace;
            Type = type;
        }

        public string Reason
        {
            get; 
            private set;
        }

        public string StackTrace
        {
            get; 
            private set;
        }

        public FaultType Type
        {
            get; 
            private set;
        }

        public void Accept(IModelTransitVisitor visitor)
        {
            // The cast to IFaultMessage makes the compiler pick the visitor's fault overload,
            // which ModelRequestHandler's router sends to HandleFaultedAsync.
            visitor.Visit((IFaultMessage)this);
        }

        public override string ToString()
        {
            // Unlike the base ToString, this adds the fault type and reason but leaves out the
            // stack trace.
            return string.Format("[{0} id={1}, faultType={2}, reason={3}]", GetType().Name, Id, Type, Reason);
        }
    }
}
