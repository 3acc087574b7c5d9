/*
 * Internal exception type that adds no state beyond the base message and an optional inner
 * exception.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Synapse.Client.Protocol
{
    [Serializable]
    internal class ProtocolException : Exception
    {
        #region ctor
        internal ProtocolException()
        {
        }

        internal ProtocolException(string message)
            : base(message)
        {
        }

        internal ProtocolException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds an instance from serialized data, which runtime serialization of this
        /// [Serializable] type calls.
        /// </summary>
        protected ProtocolException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
        #endregion
    }
}
