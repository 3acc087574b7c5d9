/*
 * Exception that carries a ShutdownReason along with its message to end startup early. It is
 * marked serializable and keeps the standard exception constructors.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.Foundation.UI.Startup
{
    [Serializable]
    public class StartupInterruptedException : Exception
    {
        /// <summary>
        /// Set only by the message-and-reason constructor; the other constructors leave the enum's
        /// default value.
        /// </summary>
        public ShutdownReason ShutdownReason { get; }

        public StartupInterruptedException()
        {
        }

        public StartupInterruptedException(string message, ShutdownReason shutdownReason) : base(message)
        {
            ShutdownReason = shutdownReason;
        }

        public StartupInterruptedException(string message, Exception inner) : base(message, inner)
        {
        }

        protected StartupInterruptedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
