/*
 * Sealed, serializable exception that offers the usual no-argument, message and message-plus-inner
 * constructors and passes each to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.Synapse
{
    [Serializable]
    public sealed class SynapseNotInitializedException : Exception
    {
        public SynapseNotInitializedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public SynapseNotInitializedException()
        {
        }

        public SynapseNotInitializedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Binary serialization calls this constructor when rebuilding the exception. Private
        /// access is enough because the class is sealed and cannot be derived from.
        /// </summary>
        private SynapseNotInitializedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
