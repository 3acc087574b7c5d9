/*
 * Base exception for protocol failures in the client. Its message constructors are internal, and
 * the protected serialization constructor supports the Serializable attribute and subclasses.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Synapse.Client.Protocol
{
  [Serializable]
  public class ProtocolException : Exception
  {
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

    protected ProtocolException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
