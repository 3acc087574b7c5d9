/*
 * Exception raised by the messaging server for connection errors. Its only constructor is internal
 * and takes a message.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Synapse.Messaging.Server.Exception
{
    [Serializable]
    public sealed class MessagingServerException : System.Exception
    {
        internal MessagingServerException(string message)
            :
            base(message)
        {
        }
    }
}
