/*
 * Protobuf contract that wraps every handshake message. Field 1 says which payload type the bytes
 * in field 2 hold, so the receiver reads the type first and then deserializes the payload to
 * match. Both fields are required.
 */
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.Handshake
{
  /// <summary>
  /// Wrapper for any serialized message.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"EnvelopeMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal  class EnvelopeMessage : global::DB.ProtoBuf.IExtensible
  {
    public EnvelopeMessage() {}

    private BrariVan.Synapse.Messaging.Handshake.HandshakePayloadType _PayloadType;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"PayloadType", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public BrariVan.Synapse.Messaging.Handshake.HandshakePayloadType PayloadType
    {
      get { return _PayloadType; }
      set { _PayloadType = value; }
    }

    /// <summary>
    /// Holds another message that is already serialized to bytes; in the client handshake it
    /// carries the serialized version request.
    /// </summary>
    private byte[] _PayloadData;
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"PayloadData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public byte[] PayloadData
    {
      get { return _PayloadData; }
      set { _PayloadData = value; }
    }
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }
      if (object.ReferenceEquals(this, obj))
      {
        return true;
      }
      if (obj.GetType() != typeof(EnvelopeMessage))
      {
        return false;
      }
      return Equals((EnvelopeMessage) obj);
    }

    public bool Equals(EnvelopeMessage other)
    {
      if (other == null)
      {
        return false;
      }
      if (object.ReferenceEquals(this, other))
      {
        return true;
      }
      // Equality needs the same payload type and passes both payload arrays to the sequence
      // helper. GetHashCode pairs the type hash with the array helper's hash, and the two must
      // agree on which envelopes match.
      return other._PayloadType == _PayloadType
             && global::DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._PayloadData, _PayloadData);
    }

    public override int GetHashCode()
    {
      return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(
        global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_PayloadType),
        global::DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(_PayloadData)
      );
    }

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    private global::DB.ProtoBuf.IExtension extensionObject;
  }
}
