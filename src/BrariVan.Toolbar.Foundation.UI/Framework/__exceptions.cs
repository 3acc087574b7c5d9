/*
 * Two exception types, each with the usual four constructors and nothing added. [Serializable] and
 * the protected SerializationInfo constructors let formatter-based serialization carry them across
 * boundaries. No extra state exists, so the base class restores everything.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.Foundation.UI.Framework
{
    [Serializable]
    public class UndefinedApplicationGuidException : Exception
    {
        public UndefinedApplicationGuidException()
        {
        }

        public UndefinedApplicationGuidException(string message)
            : base(message)
        {
        }

        public UndefinedApplicationGuidException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Called only by the serialization runtime to rebuild the exception; the message and inner
        /// exception come back through the base class.
        /// </summary>
        protected UndefinedApplicationGuidException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class UnexpectedInstanceAwareApplicationException : Exception
    {
        public UnexpectedInstanceAwareApplicationException()
        {
        }

        public UnexpectedInstanceAwareApplicationException(string message)
            : base(message)
        {
        }

        public UnexpectedInstanceAwareApplicationException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Same pattern as above; it has no fields of its own to restore.
        /// </summary>
        protected UnexpectedInstanceAwareApplicationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
