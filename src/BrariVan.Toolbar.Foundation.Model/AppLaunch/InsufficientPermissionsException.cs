/*
 * Serializable exception for insufficient permissions. Its constructors pass a message, an inner
 * exception or serialization data on to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    [Serializable]
    public class InsufficientPermissionsException : Exception
    {
        public InsufficientPermissionsException() : base()
        { }

        public InsufficientPermissionsException(string message) : base(message)
        { }

        public InsufficientPermissionsException(string message, Exception inner) : base(message, inner)
        { }

        /// <summary>
        /// Used when the exception is rebuilt from serialized data.
        /// </summary>
        protected InsufficientPermissionsException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
