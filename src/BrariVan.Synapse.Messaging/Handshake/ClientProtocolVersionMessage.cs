/*
 * Serializable protobuf contract that the client sends, inside an envelope, during the handshake
 * to request a protocol version and a serialization format. Both fields are required members
 * numbered 1 and 2 and are encoded as two's-complement integers. Equality and the hash code use
 * both field values. The explicit IExtensible member returns the stored extension object and
 * creates it when asked to.
 */
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.Handshake
{
  /// <summary>
  /// A message sent by the client with the protocol version and serialization type requested by the client.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"ClientProtocolVersionMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal  class ClientProtocolVersionMessage : global::DB.ProtoBuf.IExtensible
  {
    public ClientProtocolVersionMessage() {}

    private int _Version;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Version", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public int Version
    {
      get { return _Version; }
      set { _Version = value; }
    }

    private BrariVan.Synapse.Messaging.Handshake.SerializationKind _SerializationType;
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"SerializationType", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public BrariVan.Synapse.Messaging.Handshake.SerializationKind SerializationType
    {
      get { return _SerializationType; }
      set { _SerializationType = value; }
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
      // The exact type check, unlike is, stops a subclass instance from comparing equal to a base
      // instance.
      if (obj.GetType() != typeof(ClientProtocolVersionMessage))
      {
        return false;
      }
      return Equals((ClientProtocolVersionMessage) obj);
    }

    public bool Equals(ClientProtocolVersionMessage other)
    {
      // The class defines no == operator, so this is a plain reference null check.
      if (other == null)
      {
        return false;
      }
      if (object.ReferenceEquals(this, other))
      {
        return true;
      }
      // For example, version 1 with binary serialization equals any other message with version 1
      // and binary, whatever extension data either one carries.
      return other._Version == _Version
             && other._SerializationType == _SerializationType;
    }

    public override int GetHashCode()
    {
      return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(
        global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Version),
        global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_SerializationType)
      );
    }

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    private global::DB.ProtoBuf.IExtension extensionObject;
  }
}
