/*
 * These classes define the version 1 wire messages: an envelope, the payloads it can carry, and
 * the reference and fault types they share. Each is a protobuf contract whose members are keyed by
 * tag number. A sender serializes a payload, takes the payload's fixed MessageType, and wraps both
 * with a request id in an EnvelopeMessage. A receiver rebuilds the envelope with
 * EnvelopeMessage.Deserialize, reads PayloadType, and calls DeserializePayload with the matching
 * class. Classes with fields override Equals and GetHashCode over those same fields, so equal
 * objects hash alike; the field-less payload classes keep reference equality.
 */
using BrariVan.Synapse.Messaging.Server.Protocol;
using BrariVan.Synapse.Messaging.Server.Protocol.V1;
using V1 = BrariVan.Synapse.Messaging.Server.Protocol.V1;
using scg = global::System.Collections.Generic;

namespace BrariVan.Synapse.Messaging.ProtocolV1 {
  
  #region Messages
  /// <summary>
  /// Carries the discovery result as a list of DiscoveryCandidateMessage entries; an empty list is
  /// a valid response with zero candidates.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  [global::System.Serializable]
  [global::DB.ProtoBuf.ProtoContractAttribute(Name=@"DiscoveryResponseMessage")]
  internal class DiscoveryResponseMessage : V1.IProtocolMessage, global::DB.ProtoBuf.IExtensible {
    /// <summary>
    /// Copies the given candidates into the list in the order they are enumerated; passing null
    /// makes List.AddRange throw ArgumentNullException.
    /// </summary>
    public DiscoveryResponseMessage(scg::IEnumerable<DiscoveryCandidateMessage> candidates) {
      _Candidates.AddRange(candidates);
    }
    /// <summary>
    /// Fixed tag that goes into EnvelopeMessage.PayloadType so the receiver knows to deserialize
    /// PayloadData as this class.
    /// </summary>
    public PayloadMessageType MessageType { get { return PayloadMessageType.DiscoveryResponseMessageType; } }
  
    public DiscoveryResponseMessage() {
    }


    /// <summary>
    /// Readonly and exposed without a setter, so Candidates is never null and every change goes
    /// through the existing list instance.
    /// </summary>
    private readonly scg::List<DiscoveryCandidateMessage> _Candidates = new scg::List<DiscoveryCandidateMessage>();
    /// <summary>
    /// Tag 1 carries no IsRequired flag, so a response with no candidates is still well formed;
    /// keep the tag number stable, since peers match fields by tag.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMemberAttribute(1, Name=@"Candidates", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public scg::List<DiscoveryCandidateMessage> Candidates {
      get { return _Candidates; }
    }
  
    private global::DB.ProtoBuf.IExtension extensionObject;

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

    /// <summary>
    /// Uses an exact GetType check rather than a type test, so an instance of a derived class never
    /// equals a DiscoveryResponseMessage even if its candidates match.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(DiscoveryResponseMessage)) return false;
      return Equals((DiscoveryResponseMessage) obj);
    }

    public bool Equals(DiscoveryResponseMessage other) {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // Equality depends only on the candidate list as judged by SequentialCompare; the extension
      // object plays no part.
      return DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other.Candidates, Candidates);
    }

    public override int GetHashCode() {
      // Built from the same list that Equals compares, which keeps hash codes consistent with
      // equality.
      int hash = DB.ProtoBuf.Common.HashCodeHelper.GetCollectionHashCode(Candidates);
      return hash;
    }

  }

  #endregion
}

#region Messages
namespace BrariVan.Synapse.Messaging.ProtocolV1 {
  
  #region Envelope
  /// <summary>
  /// Outer frame for every transport message: a request id, a payload type tag and the payload as
  /// opaque serialized bytes.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  [global::System.Serializable]
  [global::DB.ProtoBuf.ProtoContractAttribute(Name=@"EnvelopeMessage")]
  internal class EnvelopeMessage : global::DB.ProtoBuf.IExtensible {
    /// <summary>
    /// The payload array is stored by reference, not copied, so a caller who changes it afterwards
    /// also changes the envelope. The System.Guid request id is converted to the serializable Guid
    /// type that RequestId holds.
    /// </summary>
    internal EnvelopeMessage(PayloadMessageType type, byte[] payload, System.Guid requestId) {
      this.PayloadType = type;
      this.PayloadData = payload;
      this.RequestId = Converter.Convert(requestId);
    }
    
    /// <summary>
    /// Converts RequestId back to System.Guid for readable output, and omits PayloadData so that
    /// large payloads stay out of logs.
    /// </summary>
    public override string ToString() {
      System.Guid requestId = Converter.Convert(this.RequestId);
      return $"EnvelopeMessage: type={this.PayloadType}, id={requestId}";
    }

    /// <summary>Deserializes an envelope from a transport message</summary>
    internal static EnvelopeMessage Deserialize(byte[] transportMessage)
    => ProtoHelper.Deserialize<EnvelopeMessage>(transportMessage);

    /// <summary>Extracts the payload</summary>
    internal TProtocolMessage DeserializePayload<TProtocolMessage>() where TProtocolMessage : class, DB.ProtoBuf.IExtensible, V1.IProtocolMessage
    => ProtoHelper.Deserialize<TProtocolMessage>(this.PayloadData);

    /// <summary>
    /// Leaves RequestId and PayloadData null and PayloadType at its default until they are assigned
    /// or filled by deserialization.
    /// </summary>
    public EnvelopeMessage() {
    }


    /// <summary>
    /// Tag 1 correlates responses with requests; it is stored as the serializer's own Guid type,
    /// not System.Guid.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"RequestId", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public DB.ProtoBuf.Common.Guid RequestId { get; set; }
    /// <summary>
    /// Tag 2 is the discriminator that tells a receiver which class to pass to DeserializePayload.
    /// Nothing in DeserializePayload checks that its type argument matches this value.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"PayloadType", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public PayloadMessageType PayloadType { get; set; }
    /// <summary>
    /// Tag 3 holds the payload already serialized to bytes, so the envelope can be read without
    /// knowing the payload's class.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMemberAttribute(3, IsRequired = true, Name=@"PayloadData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public byte[] PayloadData { get; set; }

    private global::DB.ProtoBuf.IExtension extensionObject;

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(EnvelopeMessage)) return false;
      return Equals((EnvelopeMessage) obj);
    }

    public bool Equals(EnvelopeMessage other) {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // Compares PayloadData by content through SequentialCompare, so two envelopes built with
      // different array instances but the same bytes, type and id are equal.
      return object.Equals(other.RequestId, RequestId) && other.PayloadType.Equals(PayloadType) && DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other.PayloadData, PayloadData);
    }

    public override int GetHashCode() {
      int hash = DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(RequestId);
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(PayloadType));
      // Hashes the array through GetArrayHashCode, in line with the content comparison in Equals.
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(PayloadData));
      return hash;
    }

  }

  #endregion
  #region Message Reference
  /// <summary>
  /// Identifies a message type by namespace, name and version. It is used as the input and output
  /// references in discovery and streaming payloads.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  [global::System.Serializable]
  [global::DB.ProtoBuf.ProtoContractAttribute(Name=@"MessageReferenceMessage")]
  internal class MessageReferenceMessage : global::DB.ProtoBuf.IExtensible {
    /// <summary>
    /// Takes the parts as given, with no null or range checks; version is a plain int and can be
    /// zero or negative.
    /// </summary>
    internal MessageReferenceMessage(string @namespace, string name, int version) {
      this.Namespace = @namespace;
      this.Name = name;
      this.Version = version;
    }
    public MessageReferenceMessage() {
    }


    [global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"Namespace", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public string Namespace { get; set; }
    [global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"Name", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public string Name { get; set; }
    /// <summary>
    /// Version uses TwosComplement encoding. All three fields carry IsRequired.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMemberAttribute(3, IsRequired = true, Name=@"Version", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public int Version { get; set; }

    private global::DB.ProtoBuf.IExtension extensionObject;

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(MessageReferenceMessage)) return false;
      return Equals((MessageReferenceMessage) obj);
    }

    public bool Equals(MessageReferenceMessage other) {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // object.Equals on strings is an ordinal, case-sensitive compare. For example,
      // ("Orders","Created",1) and ("orders","Created",1) are unequal, and so are two references
      // that differ only in Version, such as 1 and 2.
      return object.Equals(other.Namespace, Namespace) && object.Equals(other.Name, Name) && other.Version.Equals(Version);
    }

    public override int GetHashCode() {
      int hash = DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(Namespace);
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(Name));
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(Version));
      return hash;
    }

  }

  #endregion
}

#endregion

#region Messages
namespace BrariVan.Synapse.Messaging.ProtocolV1 {
  
  #region Fault
  /// <summary>
  /// Payload sent in place of a normal result when handling fails, carrying a reason, an optional
  /// stack trace and a fault category.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  [global::System.Serializable]
  [global::DB.ProtoBuf.ProtoContractAttribute(Name=@"FaultMessage")]
  internal class FaultMessage : V1.IProtocolMessage, global::DB.ProtoBuf.IExtensible {
    /// <summary>
    /// Chains to the full constructor with an empty stack trace and FaultType.InternalError, so
    /// callers that only have a reason still get a fully populated fault.
    /// </summary>
    internal FaultMessage(string reason) : this(reason, string.Empty, FaultType.InternalError) {}
    /// <summary>
    /// Same as the one-argument form, but keeps the given stack trace; the category still defaults
    /// to InternalError.
    /// </summary>
    internal FaultMessage(string reason, string stacktrace) : this(reason, stacktrace, FaultType.InternalError) {}
    internal FaultMessage(string reason, string stacktrace, FaultType faultType) {
      this.Reason = reason;
      this.StackTrace = stacktrace;
      this.Type = faultType;
    }
    public PayloadMessageType MessageType { get { return PayloadMessageType.FaultMessageType; } }
  
    public FaultMessage() {
    }


    /// <summary>
    /// Reason is the only required field of this payload.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"Reason", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public string Reason { get; set; }
    /// <summary>
    /// The initializer and DefaultValue both use "", so a fault built without a stack trace holds
    /// "" rather than null. Keep the two in step if either changes.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name=@"StackTrace", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string StackTrace { get; set; } = "";

    /// <summary>
    /// As with StackTrace, the initializer and DefaultValue agree on InternalError, and the
    /// two-argument constructor relies on that category as well.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name=@"Type", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(FaultType.InternalError)]
    public FaultType Type { get; set; } = FaultType.InternalError;

    private global::DB.ProtoBuf.IExtension extensionObject;

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(FaultMessage)) return false;
      return Equals((FaultMessage) obj);
    }

    public bool Equals(FaultMessage other) {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // All three fields take part, so faults with the same reason but different categories are
      // unequal.
      return object.Equals(other.Reason, Reason) && object.Equals(other.StackTrace, StackTrace) && other.Type.Equals(Type);
    }

    public override int GetHashCode() {
      int hash = DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(Reason);
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(StackTrace));
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(Type));
      return hash;
    }

  }
  #endregion
  #region Heartbeat
  /// <summary>
  /// Payload whose only content is the Epoch value.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  [global::System.Serializable]
  [global::DB.ProtoBuf.ProtoContractAttribute(Name=@"HeartbeatMessage")]
  internal class HeartbeatMessage : V1.IProtocolMessage, global::DB.ProtoBuf.IExtensible {
    public PayloadMessageType MessageType { get { return PayloadMessageType.HeartbeatMessageType; } }
  
    public HeartbeatMessage() {
    }


    /// <summary>
    /// Epoch is a required long with TwosComplement encoding; nothing here fixes its unit or
    /// origin.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"Epoch", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public long Epoch { get; set; }
  
    private global::DB.ProtoBuf.IExtension extensionObject;

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(HeartbeatMessage)) return false;
      return Equals((HeartbeatMessage) obj);
    }

    public bool Equals(HeartbeatMessage other) {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // Equality rests solely on Epoch, so two heartbeats with the same value are equal.
      return other.Epoch.Equals(Epoch);
    }

    public override int GetHashCode() => DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(Epoch);

  }
  #endregion
  #region Ready
  /// <summary>
  /// Field-less signal payload. It does not override Equals, so two distinct instances are never
  /// equal under object.Equals.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  [global::System.Serializable]
  [global::DB.ProtoBuf.ProtoContractAttribute(Name=@"ReadyMessage")]
  internal class ReadyMessage : V1.IProtocolMessage, global::DB.ProtoBuf.IExtensible {
    public PayloadMessageType MessageType { get { return PayloadMessageType.ReadyMessageType; } }
  
    public ReadyMessage() {
    }

    
    private global::DB.ProtoBuf.IExtension extensionObject;

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}
  #endregion
  #region Streaming
  /// <summary>
  /// Field-less payload whose meaning lies wholly in its StreamingCompleteMessageType tag. Like
  /// ReadyMessage, it keeps reference equality.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  [global::System.Serializable]
  [global::DB.ProtoBuf.ProtoContractAttribute(Name=@"StreamingCompleteMessage")]
  internal class StreamingCompleteMessage : V1.IProtocolMessage, global::DB.ProtoBuf.IExtensible {
    public PayloadMessageType MessageType { get { return PayloadMessageType.StreamingCompleteMessageType; } }
  
    public StreamingCompleteMessage() {
    }

    
    private global::DB.ProtoBuf.IExtension extensionObject;

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}
  #endregion

  #region Streaming
  /// <summary>
  /// Carries one serialized stream item together with a reference naming the item's message type,
  /// so the receiver knows how to read the bytes.
  /// </summary>
  [global::DB.ProtoBuf.ProtoContractAttribute(Name=@"StreamingDataMessage")]
  [global::System.Serializable]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class StreamingDataMessage : V1.IProtocolMessage, global::DB.ProtoBuf.IExtensible {
    /// <summary>
    /// The data array is stored by reference, not copied.
    /// </summary>
    public StreamingDataMessage(MessageReferenceMessage outputMessage, byte[] outputMessageData) {
      this.OutputMessageReference = outputMessage;
      this.OutputMessageData = outputMessageData;
    }
  
    public PayloadMessageType MessageType { get { return PayloadMessageType.StreamingDataMessageType; } }
  
    public StreamingDataMessage() {
    }


    /// <summary>
    /// Tag 1 is the item's serialized bytes and tag 2 is the type reference. The declaration order
    /// of the properties does not affect the wire format, which follows the tags.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"OutputMessageData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public byte[] OutputMessageData { get; set; }
    [global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"OutputMessageReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public MessageReferenceMessage OutputMessageReference { get; set; }
  
    private global::DB.ProtoBuf.IExtension extensionObject;

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(StreamingDataMessage)) return false;
      return Equals((StreamingDataMessage) obj);
    }

    public bool Equals(StreamingDataMessage other) {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // Compares the data by content, then the reference through MessageReferenceMessage.Equals;
      // both must match.
      return DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other.OutputMessageData, OutputMessageData) && object.Equals(other.OutputMessageReference, OutputMessageReference);
    }

    public override int GetHashCode() {
      int hash = DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(OutputMessageData);
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(OutputMessageReference));
      return hash;
    }

  }
  #endregion
  #region Streaming
  /// <summary>
  /// Field-less payload carrying only its StreamingDataProcessedMessageType tag, with reference
  /// equality.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  [global::System.Serializable]
  [global::DB.ProtoBuf.ProtoContractAttribute(Name=@"StreamingDataProcessedMessage")]
  internal class StreamingDataProcessedMessage : V1.IProtocolMessage, global::DB.ProtoBuf.IExtensible {
    public PayloadMessageType MessageType { get { return PayloadMessageType.StreamingDataProcessedMessageType; } }
  
    public StreamingDataProcessedMessage() {
    }
    
    private global::DB.ProtoBuf.IExtension extensionObject;

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}
  #endregion
  #region Streaming
  /// <summary>
  /// Field-less payload carrying only its StreamingDisposeMessageType tag, with reference equality.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  [global::System.Serializable]
  [global::DB.ProtoBuf.ProtoContractAttribute(Name=@"StreamingDisposeMessage")]
  internal class StreamingDisposeMessage : V1.IProtocolMessage, global::DB.ProtoBuf.IExtensible {
    public PayloadMessageType MessageType { get { return PayloadMessageType.StreamingDisposeMessageType; } }
  
    public StreamingDisposeMessage() {
    }
    
    private global::DB.ProtoBuf.IExtension extensionObject;

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}
  #endregion
}

#endregion
#region Messages
namespace BrariVan.Synapse.Messaging.ProtocolV1 {
  
  #region Streaming
  /// <summary>
  /// Request payload for a streaming call: a route, the serialized input with a reference naming
  /// its type, and an optional originator.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  [global::System.Serializable]
  [global::DB.ProtoBuf.ProtoContractAttribute(Name=@"StreamingRequestMessage")]
  internal class StreamingRequestMessage : V1.IProtocolMessage, global::DB.ProtoBuf.IExtensible {
    /// <summary>
    /// Stores each argument as given, with no null checks. The input array is kept by reference,
    /// not copied.
    /// </summary>
    public StreamingRequestMessage(RouteMessage route, MessageReferenceMessage inputMessage, byte[] inputMessageData, ApplicationInstanceMessage originator) {
      this.Route = route;
      this.InputMessageReference = inputMessage;
      this.InputMessageData = inputMessageData;
      this.Originator = originator;
    }
  
    public PayloadMessageType MessageType { get { return PayloadMessageType.StreamingRequestMessageType; } }
  
    public StreamingRequestMessage() {
    }


    /// <summary>
    /// Route, InputMessageData and InputMessageReference are required; only Originator may be
    /// absent.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name=@"Route", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public RouteMessage Route { get; set; }

    [global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name=@"InputMessageData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public byte[] InputMessageData { get; set; }
    [global::DB.ProtoBuf.ProtoMemberAttribute(3, IsRequired = true, Name=@"InputMessageReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public MessageReferenceMessage InputMessageReference { get; set; }
    /// <summary>
    /// Optional tag 4 with a default of null, so a request without an originator leaves this
    /// property null.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMemberAttribute(4, IsRequired = false, Name=@"Originator", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(string))]
    public ApplicationInstanceMessage Originator { get; set; }

    private global::DB.ProtoBuf.IExtension extensionObject;

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(StreamingRequestMessage)) return false;
      return Equals((StreamingRequestMessage) obj);
    }

    public bool Equals(StreamingRequestMessage other) {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // Originator takes part in equality, so otherwise identical requests from different
      // originators, or one with none, are unequal.
      return object.Equals(other.Route, Route) && DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other.InputMessageData, InputMessageData) && object.Equals(other.InputMessageReference, InputMessageReference) && object.Equals(other.Originator, Originator);
    }

    public override int GetHashCode() {
      // Hashes the same four fields that Equals compares, with the byte array hashed through
      // GetArrayHashCode to match its content comparison.
      int hash = DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(Route);
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(InputMessageData));
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(InputMessageReference));
      hash = DB.ProtoBuf.Common.HashCodeHelper.Combine(hash, DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(Originator));
      return hash;
    }

  }
  #endregion
}

#endregion
