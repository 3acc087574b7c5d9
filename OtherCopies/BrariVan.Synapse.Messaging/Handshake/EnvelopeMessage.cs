/*
 * Wraps a handshake payload as a PayloadType tag plus raw bytes in PayloadData. Both are required
 * fields of a protocol buffer contract, and envelopes compare by value.
 */
using System;
using DB.ProtoBuf;
using DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.Handshake
{
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"EnvelopeMessage")]
  [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class EnvelopeMessage : global::DB.ProtoBuf.IExtensible {
    private BrariVan.Synapse.Messaging.Handshake.HandshakePayloadType _PayloadType;
    
    private byte[] _PayloadData;

    public EnvelopeMessage() {}

    /// <summary>
    /// Field 1, encoded in two's-complement form. It tells which kind of payload the bytes in field
    /// 2 hold.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"PayloadType", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public BrariVan.Synapse.Messaging.Handshake.HandshakePayloadType PayloadType
    {
      get { return _PayloadType; }
      set { _PayloadType = value; }
    }

    /// <summary>
    /// Field 2. The getter and setter keep the same array instance, so changes made to the array
    /// through this property show in the message.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"PayloadData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public byte[] PayloadData
    {
      get { return _PayloadData; }
      set { _PayloadData = value; }
    }

    public override bool Equals(object obj)
    {
      if (obj == null){ return false; }
      // The reference check returns early, and the exact runtime-type test keeps subclasses
      // unequal.
      if (object.ReferenceEquals(this, obj)){ return true; }
      var t = obj.GetType();
      if (t != typeof(global::BrariVan.Synapse.Messaging.Handshake.EnvelopeMessage)) { return false; }
      return Equals((global::BrariVan.Synapse.Messaging.Handshake.EnvelopeMessage)obj);
    }

    public bool Equals(global::BrariVan.Synapse.Messaging.Handshake.EnvelopeMessage other)
    {
      if (other == null){ return false; }
      if (object.ReferenceEquals(this, other)){ return true;}
      // The array goes through SequenceEqualHelper.SequentialCompare rather than object.Equals,
      // which on arrays would only compare references.
      return (((this._PayloadType == other._PayloadType) &&
        SequenceEqualHelper.SequentialCompare(other._PayloadData, this._PayloadData)));
    }

    /// <summary>
    /// Uses GetArrayHashCode for the bytes, matching the content comparison in Equals.
    /// </summary>
    public override int GetHashCode()
    {
      return HashCodeHelper.Combine(
        HashCodeHelper.GetHashCode(_PayloadType),
        HashCodeHelper.GetArrayHashCode(_PayloadData));
    }

        /// <summary>
        /// Passes extensionObject by ref to Extensible.GetExtensionObject.
        /// </summary>
        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        private DB.ProtoBuf.IExtension extensionObject;
  }
}
