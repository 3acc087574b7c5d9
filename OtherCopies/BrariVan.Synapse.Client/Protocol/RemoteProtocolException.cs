using System;
using BrariVan.Synapse.Client.Protocol.Internal;
using BrariVan.Synapse.Messaging.ProtocolV1;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol {
  /// <summary>
  /// Exception thrown when a remote error occurs.
  /// </summary>
  internal class RemoteProtocolException : ProtocolException {

    internal RemoteProtocolException(FaultMessage faultMessage) : this(faultMessage, null) { }

    /// <summary>
    /// The base call reads faultMessage before the body runs, so faultMessage must not be null.
    /// </summary>
    internal RemoteProtocolException(FaultMessage faultMessage, [CanBeNull] Exception ex) :
      base(string.Format("Fault message of type {0} received: {1}\nRemote stack trace:\n{2}", faultMessage.Type, faultMessage.Reason, faultMessage.StackTrace), ex) {
      OriginalMessage = faultMessage;
      // Maps the wire-level fault type to the client-side enum.
      RemoteFaultType = ProtocolDtoMapper.FromDto(faultMessage.Type);
      // A missing remote stack trace becomes an empty string so RemoteStackTrace keeps its NotNull
      // contract.
      RemoteStackTrace = faultMessage.StackTrace ?? string.Empty;
    }

    /// <summary>
    /// Gets the type of the remote fault.
    /// </summary>
    public RemoteFaultType RemoteFaultType { get; private set; }

    /// <summary>
    /// Gets the remote stack trace.
    /// </summary>
    [NotNull]
    public string RemoteStackTrace { get; private set; }

    /// <summary>
    /// Gets the original message.
    /// </summary>
    internal FaultMessage OriginalMessage { get; private set; }

  }
}
