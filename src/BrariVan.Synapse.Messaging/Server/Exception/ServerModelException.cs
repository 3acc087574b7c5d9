using System;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Synapse.Messaging.Server.Exception
{
    /// <summary>
    /// Model-level failure, optionally tied to the id of the request that caused it.
    /// </summary>
    [Serializable]
    internal class ServerModelException : System.Exception
    {
        #region Ctor

        public ServerModelException(string message)
            : 
            base(message)
        {
        }

        public ServerModelException(string message, System.Exception innerException)
            : 
            base(message, innerException)
        {
        }

        /// <remarks>
        ///     Custom exception constructor must be implemented correctly.
        /// </remarks> 
        public ServerModelException(string message, Guid requestId)
            :
            base(message)
        { 
            // Only this constructor sets RequestId. The other two constructors leave it as
            // Guid.Empty.
            RequestId = requestId;
        }

        #endregion

        /// <summary>
        ///     Request id for which error has occurred.
        /// </summary>
        public Guid RequestId { get; private set; }
    }
}
