/*
 * Exception for a transport channel whose underlying connection was lost. PipeChannel throws it
 * with the triggering error as inner exception.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol.Internal.Transport
{
    /// <summary>
    /// Serializable, with the protected serialization constructor, so it can be serialized like a
    /// standard exception.
    /// </summary>
    [Serializable]
    internal class TransportChannelDisconnectedException : Exception
    {
        public TransportChannelDisconnectedException()
        {
        }

        public TransportChannelDisconnectedException(string message)
            : base(message)
        {
        }

        public TransportChannelDisconnectedException(string message, [CanBeNull] Exception? inner)
            : base(message, inner)
        {
        }

        protected TransportChannelDisconnectedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
