namespace GarlaTro.Contracts.Exceptions {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    ///  Exception thrown when <see cref="ModuleBase.Load"/> fails. This exception typically wraps any other inner exception.
    /// </summary>
    [Serializable]
    public class InvalidModuleException : Exception {
        /// <summary>
        ///     Initializes a new instance of the <see cref="InvalidModuleException" /> class.
        /// </summary>
        public InvalidModuleException() {}

        /// <summary>
        ///     Initializes a new instance of the <see cref="InvalidModuleException" /> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InvalidModuleException(string message)
            : base(message) {}

        /// <summary>
        ///     Initializes a new instance of the <see cref="InvalidModuleException" /> class with a specified error message and a
        ///     reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public InvalidModuleException(string message, Exception innerException)
            : base(message, innerException) {}

        /// <summary>
        ///     Initializes a new instance of the <see cref="InvalidModuleException" /> class with serialized data.
        /// </summary>
        /// <param name="info">The
        ///     <see cref="System.Runtime.Serialization.SerializationInfo">
        ///             SerializationInfo
        ///             </see>
        ///     that holds the serialized object data about the exception being thrown.
        ///     <paramref>
        ///              <name>info</name>
        ///          </paramref>
        /// </param>
        /// <param name="context">
        ///     The
        ///     <see cref="System.Runtime.Serialization.StreamingContext">
        ///             StreamingContext
        ///             </see>
        ///     that contains contextual information about the source or destination.
        ///     <paramref>
        ///             <name>context</name>
        ///         </paramref>
        /// </param>
        protected InvalidModuleException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}
    }
}
