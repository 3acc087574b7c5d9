/*
 * Wraps a fault message received from the remote side as a ProtocolException. It keeps the raw
 * message and exposes the mapped fault type and the remote stack trace.
 */
using BrariVan.Synapse.Client.Protocol.Internal;
using BrariVan.Synapse.Messaging.ProtocolV1;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol
{
  public class RemoteProtocolException : ProtocolException
  {
    internal RemoteProtocolException([NotNull] FaultMessage faultMessage)
      : this(faultMessage, null)
    {
    }

    internal RemoteProtocolException([NotNull] FaultMessage faultMessage, [CanBeNull] System.Exception ex)
      : base(string.Format("Fault message of type {0} received: {1}\nRemote stack trace:\n{2}", faultMessage.Type, faultMessage.Reason, faultMessage.StackTrace), ex)
    {
      OriginalMessage = faultMessage;
      RemoteFaultType = ProtocolDtoMapper.FromDto(faultMessage.Type);
      // A missing remote stack trace becomes an empty string, so this property is never null.
      RemoteStackTrace = faultMessage.StackTrace ?? string.Empty;
    }

    public RemoteFaultType RemoteFaultType { get; private set; }
    public string RemoteStackTrace { get; private set; }
    internal FaultMessage OriginalMessage { get; private set; }
  }
}
