/*
 * Declares the version 1 wire messages as protobuf contracts. These are credential and
 * acknowledgement messages, an envelope that pairs a type tag with raw payload bytes, faults,
 * broker and application-instance references, routing, heartbeats, and discovery requests with
 * their response. Each class keeps its data in private fields behind plain properties, and the
 * ProtoMember field numbers are each member's identity on the wire. Messages nest by reference:
 * RouteMessage holds an ApplicationInstanceMessage, which in turn holds an
 * ApplicationReferenceMessage and an optional BrokerReference. Every class with fields has value
 * equality over all of them and a hash built from the same fields in the same order. Every class
 * keeps its own extension object for the serializer.
 */
namespace BrariVan.Synapse.Messaging.ProtocolV1
{
  using global::System;
  using global::System.Collections.Generic;

  using global::System.Diagnostics.CodeAnalysis;

  using global::DB.ProtoBuf;
  using global::DB.ProtoBuf.Common;

  /// <summary>
  /// Names an application, and optionally one of its instances, to the receiving side. All three
  /// fields count in Equals and GetHashCode. Two credentials for the same application therefore
  /// differ when either the obsolete flag or the instance id differs.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"CredentialMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class CredentialMessage : global::DB.ProtoBuf.IExtensible {

    public CredentialMessage() {}

    /// <summary>
    /// Field 1 is marked required, yet the parameterless constructor leaves it null. A sender has
    /// to assign it before the message is written.
    /// </summary>
    private ApplicationReferenceMessage _Application;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Application", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public ApplicationReferenceMessage Application {
      get {return _Application;}
      set {_Application = value;}
    }

    /// <summary>
    /// Field 2 stays in the contract and in Equals despite the Obsolete attribute, so removing it
    /// changes both the wire layout and equality. Reading the property from other code raises an
    /// obsolete warning at compile time; Equals and GetHashCode avoid that by using the backing
    /// field.
    /// </summary>
    private bool _IsMultiMachine = default(bool);
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"IsMultiMachine", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(bool))]
    [global::System.Obsolete]
    public bool IsMultiMachine {
      get { return _IsMultiMachine; }
      set { _IsMultiMachine = value; }
    }

    /// <summary>
    /// Starts as an empty string, the same value its DefaultValue attribute names. Two instances
    /// that never had the id set therefore compare equal, while an explicit null would not equal
    /// the empty string under object.Equals.
    /// </summary>
    private string _ApplicationInstanceId = "";
    [global::DB.ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"ApplicationInstanceId", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string ApplicationInstanceId {
      get { return _ApplicationInstanceId; }
      set { _ApplicationInstanceId = value; }
    }

    /// <summary>
    /// Requires the exact runtime type, so a derived-class instance is never equal to a
    /// CredentialMessage even when every field matches. The null and same-reference checks run
    /// first, so the cast below cannot fail.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (object.ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(CredentialMessage)) return false;
      return Equals((CredentialMessage)obj);
    }

    /// <summary>
    /// Joins the field results with &amp;= instead of returning early, so every field is compared
    /// on each call. object.Equals counts two null references as equal, so two credentials that
    /// both lack an Application still match on that field.
    /// </summary>
    public bool Equals(CredentialMessage other) {
      if (other == null) return false;
      if (object.ReferenceEquals(this, other)) return true;
      bool ret = true;
      ret &= object.Equals(other._Application, _Application);
      ret &= other._IsMultiMachine == _IsMultiMachine;
      ret &= object.Equals(other._ApplicationInstanceId, _ApplicationInstanceId);
      return ret;
    }

    /// <summary>
    /// Hashes the fields in the same order Equals compares them, so equal instances give equal
    /// hashes. All the fields are settable, so an instance used as a dictionary key or set element
    /// must not be changed while it is stored.
    /// </summary>
    public override int GetHashCode() {
      int result = 0;
      result = HashCodeHelper.GetHashCode(_Application);
      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_IsMultiMachine));

      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_ApplicationInstanceId));
      return result;
    }

    #region Implementation of IExtensible
    /// <summary>
    /// Per-instance store for the serializer's extension data. It takes no part in Equals or
    /// GetHashCode, so two messages can be equal while holding different extension data.
    /// </summary>
    IExtension _extensionObject;

    /// <summary>
    /// Explicit interface implementation, reachable only through IExtensible and not as a public
    /// member. It passes the field by ref so the Extensible helper can store the object in it, with
    /// createIfMissing passed straight through.
    /// </summary>
    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

  /// <summary>
  /// Declares no data members and overrides neither Equals nor GetHashCode, so two instances are
  /// equal only when they are the same object. The message conveys meaning through its type alone.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"AuthenticationSucceededMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class AuthenticationSucceededMessage : global::DB.ProtoBuf.IExtensible {

    public AuthenticationSucceededMessage() {}
    #region Implementation of IExtensible
    IExtension _extensionObject;

    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

  /// <summary>
  /// Like AuthenticationSucceededMessage, it has no data members and keeps the reference equality
  /// inherited from object.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"ReadyMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class ReadyMessage : global::DB.ProtoBuf.IExtensible {

    public ReadyMessage() {}
    #region Implementation of IExtensible
    IExtension _extensionObject;

    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

  /// <summary>
  /// Carries one payload as raw bytes next to a type tag and a request id, all three required. This
  /// class never reads or checks PayloadData, so whoever builds an envelope must keep the bytes and
  /// PayloadType in agreement.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"EnvelopeMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class EnvelopeMessage : global::DB.ProtoBuf.IExtensible {

    public EnvelopeMessage() {}

    /// <summary>
    /// The type name is fully qualified because both System and DB.ProtoBuf.Common are imported,
    /// and a bare Guid would be ambiguous between them.
    /// </summary>
    private DB.ProtoBuf.Common.Guid _RequestId;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"RequestId", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public DB.ProtoBuf.Common.Guid RequestId {
      get {return _RequestId;}
      set {_RequestId = value;}
    }

    /// <summary>
    /// Compared with == in Equals and hashed alongside the other fields. The constructor leaves it
    /// at the type's default value until a sender sets it.
    /// </summary>
    private PayloadMessageType _PayloadType;
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"PayloadType", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public PayloadMessageType PayloadType {
      get {return _PayloadType;}
      set {_PayloadType = value;}
    }

    /// <summary>
    /// Required like the other two members, yet null right after construction. The array is stored
    /// as given, with no copy in the setter.
    /// </summary>
    private byte[] _PayloadData;
    [global::DB.ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"PayloadData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public byte[] PayloadData {
      get {return _PayloadData;}
      set {_PayloadData = value;}
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (object.ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(EnvelopeMessage)) return false;
      return Equals((EnvelopeMessage)obj);
    }

    public bool Equals(EnvelopeMessage other) {
      if (other == null) return false;
      if (object.ReferenceEquals(this, other)) return true;
      bool ret = true;
      ret &= object.Equals(other._RequestId, _RequestId);
      ret &= other._PayloadType == _PayloadType;
      // Goes through SequenceEqualHelper rather than object.Equals, which on arrays only compares
      // references. Without it, two envelopes holding separate arrays would never be equal.
      ret &= SequenceEqualHelper.SequentialCompare(other._PayloadData, _PayloadData);
      return ret;
    }

    public override int GetHashCode() {
      int result = 0;
      result = HashCodeHelper.GetHashCode(_RequestId);
      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_PayloadType));
      // Uses the array-specific hash helper to pair with the sequence comparison in Equals.
      // Changing the contents of PayloadData after the envelope is placed in a hash-based
      // collection can break lookups.
      result = HashCodeHelper.Combine(result, HashCodeHelper.GetArrayHashCode(_PayloadData));
      return result;
    }

    #region Implementation of IExtensible
    IExtension _extensionObject;

    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

  /// <summary>
  /// Reports an error with a required reason, an optional stack trace that starts empty, and a kind
  /// that starts as InternalError.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"FaultMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class FaultMessage : global::DB.ProtoBuf.IExtensible {

    public FaultMessage() {}

    /// <summary>
    /// Required field 1, but null until assigned, because the constructor sets nothing.
    /// </summary>
    private string _Reason;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Reason", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public string Reason {
      get {return _Reason;}
      set {_Reason = value;}
    }

    private string _StackTrace = "";
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"StackTrace", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string StackTrace {
      get { return _StackTrace; }
      set { _StackTrace = value; }
    }

    /// <summary>
    /// A fault whose Type is never set reports InternalError. The field initializer and the
    /// DefaultValue attribute name the same value and need to change together, or a fresh instance
    /// and the declared default disagree.
    /// </summary>
    private FaultType _Type = FaultType.InternalError;
    [global::DB.ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"Type", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(FaultType.InternalError)]
    public FaultType Type {
      get { return _Type; }
      set { _Type = value; }
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (object.ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(FaultMessage)) return false;
      return Equals((FaultMessage)obj);
    }

    /// <summary>
    /// Compares reason, stack trace and kind. Two faults with the same reason but different stack
    /// traces, or one empty and one null trace, are not equal.
    /// </summary>
    public bool Equals(FaultMessage other) {
      if (other == null) return false;
      if (object.ReferenceEquals(this, other)) return true;
      bool ret = true;
      ret &= object.Equals(other._Reason, _Reason);
      ret &= object.Equals(other._StackTrace, _StackTrace);
      ret &= other._Type == _Type;
      return ret;
    }

    public override int GetHashCode() {
      int result = 0;
      result = HashCodeHelper.GetHashCode(_Reason);
      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_StackTrace));

      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_Type));
      return result;
    }

    #region Implementation of IExtensible
    IExtension _extensionObject;

    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

  /// <summary>
  /// Identifies a broker by a required id plus an optional machine name that starts empty. Unlike
  /// most classes here, it lacks ExcludeFromCodeCoverage, so coverage tools count it.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"BrokerReference")]
  internal class BrokerReference : global::DB.ProtoBuf.IExtensible {

    public BrokerReference() {}

    /// <summary>
    /// Required field 1, using the same Guid type as EnvelopeMessage.RequestId. It is compared
    /// through object.Equals, so equality rests on that type's own Equals.
    /// </summary>
    private DB.ProtoBuf.Common.Guid _Id;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Id", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public DB.ProtoBuf.Common.Guid Id {
      get {return _Id;}
      set {_Id = value;}
    }

    private string _MachineName = "";
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"MachineName", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string MachineName {
      get { return _MachineName; }
      set { _MachineName = value; }
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (object.ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(BrokerReference)) return false;
      return Equals((BrokerReference)obj);
    }

    /// <summary>
    /// Both members count, so the same Id with a different MachineName is a different broker as far
    /// as equality and hashing go.
    /// </summary>
    public bool Equals(BrokerReference other) {
      if (other == null) return false;
      if (object.ReferenceEquals(this, other)) return true;
      bool ret = true;
      ret &= object.Equals(other._Id, _Id);
      ret &= object.Equals(other._MachineName, _MachineName);
      return ret;
    }

    public override int GetHashCode() {
      int result = 0;
      result = HashCodeHelper.GetHashCode(_Id);

      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_MachineName));
      return result;
    }

    #region Implementation of IExtensible
    IExtension _extensionObject;

    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

  /// <summary>
  /// Names one instance of an application, with the broker it is tied to as an optional third
  /// member. Like BrokerReference, it is counted by coverage tools.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"ApplicationInstanceMessage")]
  internal class ApplicationInstanceMessage : global::DB.ProtoBuf.IExtensible {

    public ApplicationInstanceMessage() {}

    /// <summary>
    /// Required field 1, null after construction, and compared through the nested type's own
    /// Equals.
    /// </summary>
    private ApplicationReferenceMessage _ApplicationReference;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ApplicationReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public ApplicationReferenceMessage ApplicationReference {
      get {return _ApplicationReference;}
      set {_ApplicationReference = value;}
    }

    /// <summary>
    /// Required int that starts at 0, so an instance number that was never assigned looks the same
    /// as instance 0.
    /// </summary>
    private int _ApplicationInstance;
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"ApplicationInstance", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public int ApplicationInstance {
      get {return _ApplicationInstance;}
      set {_ApplicationInstance = value;}
    }

    /// <summary>
    /// Optional member that stays null unless set, matching DefaultValue(null). Through
    /// object.Equals, two instances with no broker compare equal, while one with a broker and one
    /// without do not.
    /// </summary>
    private BrokerReference _Broker = default(BrokerReference);
    [global::DB.ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"Broker", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public BrokerReference Broker {
      get { return _Broker; }
      set { _Broker = value; }
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (object.ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(ApplicationInstanceMessage)) return false;
      return Equals((ApplicationInstanceMessage)obj);
    }

    public bool Equals(ApplicationInstanceMessage other) {
      if (other == null) return false;
      if (object.ReferenceEquals(this, other)) return true;
      bool ret = true;
      ret &= object.Equals(other._ApplicationReference, _ApplicationReference);
      ret &= other._ApplicationInstance == _ApplicationInstance;
      ret &= object.Equals(other._Broker, _Broker);
      return ret;
    }

    public override int GetHashCode() {
      int result = 0;
      result = HashCodeHelper.GetHashCode(_ApplicationReference);
      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_ApplicationInstance));

      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_Broker));
      return result;
    }

    #region Implementation of IExtensible
    IExtension _extensionObject;

    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

  /// <summary>
  /// Pairs a specific application instance with an action reference. Both members are required
  /// reference types that the constructor leaves null.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"RouteMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class RouteMessage : global::DB.ProtoBuf.IExtensible {

    public RouteMessage() {}

    /// <summary>
    /// Equality and hashing descend into ApplicationInstanceMessage, which compares its reference,
    /// instance number and broker. Two routes that differ only in broker are therefore unequal.
    /// </summary>
    private ApplicationInstanceMessage _Application;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Application", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public ApplicationInstanceMessage Application {
      get {return _Application;}
      set {_Application = value;}
    }

    private ActionReferenceMessage _ActionReference;
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"ActionReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public ActionReferenceMessage ActionReference {
      get {return _ActionReference;}
      set {_ActionReference = value;}
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (object.ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(RouteMessage)) return false;
      return Equals((RouteMessage)obj);
    }

    public bool Equals(RouteMessage other) {
      if (other == null) return false;
      if (object.ReferenceEquals(this, other)) return true;
      bool ret = true;
      // Both comparisons rely on the nested types' Equals. A null on one side and a set value on
      // the other makes the routes unequal.
      ret &= object.Equals(other._Application, _Application);
      ret &= object.Equals(other._ActionReference, _ActionReference);
      return ret;
    }

    public override int GetHashCode() {
      int result = 0;
      result = HashCodeHelper.GetHashCode(_Application);
      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_ActionReference));
      return result;
    }

    #region Implementation of IExtensible
    IExtension _extensionObject;

    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

  /// <summary>
  /// Holds a single required 64-bit number and nothing else.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"HeartbeatMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class HeartbeatMessage : global::DB.ProtoBuf.IExtensible {

    public HeartbeatMessage() {}

    /// <summary>
    /// Starts at 0 until a sender assigns it, and is compared with == in Equals.
    /// </summary>
    private long _Epoch;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Epoch", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public long Epoch {
      get {return _Epoch;}
      set {_Epoch = value;}
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (object.ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(HeartbeatMessage)) return false;
      return Equals((HeartbeatMessage)obj);
    }

    public bool Equals(HeartbeatMessage other) {
      if (other == null) return false;
      if (object.ReferenceEquals(this, other)) return true;
      bool ret = true;
      ret &= other._Epoch == _Epoch;
      return ret;
    }

    public override int GetHashCode() {
      int result = 0;
      // The hash depends on Epoch alone, so heartbeats with the same Epoch always hash alike.
      result = HashCodeHelper.GetHashCode(_Epoch);
      return result;
    }

    #region Implementation of IExtensible
    IExtension _extensionObject;

    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

  /// <summary>
  /// Asks for discovery by application. The application is required, and the location is optional
  /// and starts as Local.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"DiscoverByApplicationRequestMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class DiscoverByApplicationRequestMessage : global::DB.ProtoBuf.IExtensible {

    public DiscoverByApplicationRequestMessage() {}

    private ApplicationReferenceMessage _Application;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Application", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public ApplicationReferenceMessage Application {
      get {return _Application;}
      set {_Application = value;}
    }

    /// <summary>
    /// Holds Local until set. The field initializer and DefaultValue attribute must stay in step so
    /// a fresh request and the declared default agree.
    /// </summary>
    private DiscoveryLocation _Location = DiscoveryLocation.Local;
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"Location", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(DiscoveryLocation.Local)]
    public DiscoveryLocation Location {
      get { return _Location; }
      set { _Location = value; }
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (object.ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(DiscoverByApplicationRequestMessage)) return false;
      return Equals((DiscoverByApplicationRequestMessage)obj);
    }

    /// <summary>
    /// Compares the nested application through its own Equals and the location with ==. The same
    /// application asked at two locations gives unequal requests.
    /// </summary>
    public bool Equals(DiscoverByApplicationRequestMessage other) {
      if (other == null) return false;
      if (object.ReferenceEquals(this, other)) return true;
      bool ret = true;
      ret &= object.Equals(other._Application, _Application);
      ret &= other._Location == _Location;
      return ret;
    }

    public override int GetHashCode() {
      int result = 0;
      result = HashCodeHelper.GetHashCode(_Application);
      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_Location));
      return result;
    }

    #region Implementation of IExtensible
    IExtension _extensionObject;

    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

  /// <summary>
  /// Asks for discovery by message shape. The input message reference is required, and the output
  /// reference and the location are optional.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"DiscoverByParametersRequestMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class DiscoverByParametersRequestMessage : global::DB.ProtoBuf.IExtensible {

    public DiscoverByParametersRequestMessage() {}

    /// <summary>
    /// Required field 1, null after construction.
    /// </summary>
    private MessageReferenceMessage _InputMessage;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"InputMessage", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public MessageReferenceMessage InputMessage {
      get {return _InputMessage;}
      set {_InputMessage = value;}
    }

    /// <summary>
    /// Stays null when no output message is given. Two requests that both omit it compare equal on
    /// this member, while one with it and one without do not.
    /// </summary>
    private MessageReferenceMessage _OutputMessage = default(MessageReferenceMessage);
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"OutputMessage", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public MessageReferenceMessage OutputMessage {
      get { return _OutputMessage; }
      set { _OutputMessage = value; }
    }

    /// <summary>
    /// Same default rule as in the other discovery requests: Local from both the initializer and
    /// the DefaultValue attribute.
    /// </summary>
    private DiscoveryLocation _Location = DiscoveryLocation.Local;
    [global::DB.ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"Location", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(DiscoveryLocation.Local)]
    public DiscoveryLocation Location {
      get { return _Location; }
      set { _Location = value; }
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (object.ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(DiscoverByParametersRequestMessage)) return false;
      return Equals((DiscoverByParametersRequestMessage)obj);
    }

    public bool Equals(DiscoverByParametersRequestMessage other) {
      if (other == null) return false;
      if (object.ReferenceEquals(this, other)) return true;
      bool ret = true;
      ret &= object.Equals(other._InputMessage, _InputMessage);
      ret &= object.Equals(other._OutputMessage, _OutputMessage);
      ret &= other._Location == _Location;
      return ret;
    }

    public override int GetHashCode() {
      int result = 0;
      result = HashCodeHelper.GetHashCode(_InputMessage);
      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_OutputMessage));
      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_Location));
      return result;
    }

    #region Implementation of IExtensible
    IExtension _extensionObject;

    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

  /// <summary>
  /// Asks for discovery by action reference. The action is required and the location defaults to
  /// Local.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"DiscoverByActionRequestMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class DiscoverByActionRequestMessage : global::DB.ProtoBuf.IExtensible {

    public DiscoverByActionRequestMessage() {}

    private ActionReferenceMessage _Action;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Action", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public ActionReferenceMessage Action {
      get {return _Action;}
      set {_Action = value;}
    }

    private DiscoveryLocation _Location = DiscoveryLocation.Local;
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"Location", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(DiscoveryLocation.Local)]
    public DiscoveryLocation Location {
      get { return _Location; }
      set { _Location = value; }
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (object.ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(DiscoverByActionRequestMessage)) return false;
      return Equals((DiscoverByActionRequestMessage)obj);
    }

    public bool Equals(DiscoverByActionRequestMessage other) {
      if (other == null) return false;
      if (object.ReferenceEquals(this, other)) return true;
      bool ret = true;
      // The action goes through the nested type's Equals, and location is compared with ==. Both
      // must match for two requests to be equal.
      ret &= object.Equals(other._Action, _Action);
      ret &= other._Location == _Location;
      return ret;
    }

    public override int GetHashCode() {
      int result = 0;
      result = HashCodeHelper.GetHashCode(_Action);
      result = HashCodeHelper.Combine(result, HashCodeHelper.GetHashCode(_Location));
      return result;
    }

    #region Implementation of IExtensible
    IExtension _extensionObject;

    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

  /// <summary>
  /// Answers a discovery request with a list of candidates.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"DiscoveryResponseMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class DiscoveryResponseMessage : global::DB.ProtoBuf.IExtensible {

    public DiscoveryResponseMessage() {}

    /// <summary>
    /// The field is readonly and has only a getter, so the list reference cannot be replaced;
    /// callers and the serializer fill it through the existing instance. It is never null, and an
    /// empty list means no candidates.
    /// </summary>
    private readonly List<DiscoveryCandidateMessage> _Candidates = new List<DiscoveryCandidateMessage>();
    /// <summary>
    /// Marked neither required nor optional, unlike the other members, so a list with zero entries
    /// is a valid response.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMember(1, Name=@"Candidates", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public List<DiscoveryCandidateMessage> Candidates {
      get { return _Candidates; }
    }
    public override bool Equals(object obj) {
      if (obj == null) return false;
      if (object.ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(DiscoveryResponseMessage)) return false;
      return Equals((DiscoveryResponseMessage)obj);
    }

    public bool Equals(DiscoveryResponseMessage other) {
      if (other == null) return false;
      if (object.ReferenceEquals(this, other)) return true;
      bool ret = true;
      // Compares the two candidate lists through SequenceEqualHelper, so the outcome rests on that
      // helper and on the candidate type's Equals. Two empty responses are equal.
      ret &= SequenceEqualHelper.SequentialCompare(other._Candidates, _Candidates);
      return ret;
    }

    public override int GetHashCode() {
      int result = 0;
      // Hashes the list through the collection helper. Adding or removing candidates while the
      // response sits in a hash-based collection changes its hash and can break lookups.
      result = HashCodeHelper.GetCollectionHashCode(_Candidates);
      return result;
    }

    #region Implementation of IExtensible
    IExtension _extensionObject;

    IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref _extensionObject, createIfMissing);
    #endregion

  }

}
