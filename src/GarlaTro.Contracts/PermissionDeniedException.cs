using System;
using System.Runtime.Serialization;

namespace GarlaTro.Contracts 
{
    /// <summary>
    /// The serialization constructor must stay for the Serializable attribute to work across
    /// boundaries.
    /// </summary>
    [Serializable]
    public class PermissionDeniedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionDeniedException"/> class.
        /// </summary>
        public PermissionDeniedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionDeniedException"/> class.
        /// </summary>
        /// <param name="message">
        /// A <see cref="System.String"/> that describes the exception. 
        /// </param>
        public PermissionDeniedException(string message) : base(message)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionDeniedException"/> class.
        /// </summary>
        /// <param name="message">
        /// A <see cref="System.String"/> that describes the exception. 
        /// </param>
        /// <param name="innerException">
        /// The exception that caused this exception. 
        /// </param>
        public PermissionDeniedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionDeniedException"/>
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information about the source or destination.
        /// </param>
        protected PermissionDeniedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
