/*
 * Exception that carries a Reason string beside the usual message and inner exception, for
 * reporting why a component failed to initialize. The shorter constructors chain into the full
 * one, defaulting reason and message to empty strings, and a null message is also replaced by an
 * empty string. Reason survives serialization because GetObjectData and the protected
 * serialization constructor use the same ReasonKey.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Application.Contracts
{
    [Serializable]
    public class ComponentInitializationException : Exception
    {
        public ComponentInitializationException()
            : this(string.Empty)
        {
        }

        public ComponentInitializationException(string reason)
            : this(reason, string.Empty)
        {
        }

        public ComponentInitializationException(string reason, string message)
            : this(reason, message, null)
        {
        }

        public ComponentInitializationException(string reason, string message, Exception innerException)
            : base(message ?? string.Empty, innerException)
        {
            _reason = reason;
        }

        protected ComponentInitializationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            _reason = info.GetString(ReasonKey);
        }

        private const string ReasonKey = "Reason";

        private readonly string _reason;

        public string Reason => _reason;

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(ReasonKey, Reason);
        }
    }
}
