/*
 * Declares a serializable exception carrying a message and inner exception; the protected
 * constructor lets it be rebuilt during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Common
{
    [Serializable]
    public class FatalServerInteractionException : Exception
    {
        public FatalServerInteractionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FatalServerInteractionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
