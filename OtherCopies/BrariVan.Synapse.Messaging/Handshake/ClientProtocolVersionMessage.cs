/*
 * Carries the client's protocol Version and chosen SerializationKind as a two-field protocol
 * buffer contract, with value equality over those fields.
 */
using System;
using DB.ProtoBuf;
using DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.Handshake
{
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"ClientProtocolVersionMessage")]
  [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class ClientProtocolVersionMessage : global::DB.ProtoBuf.IExtensible {
    private int _Version;
    
    private BrariVan.Synapse.Messaging.Handshake.SerializationKind _SerializationType;

    public ClientProtocolVersionMessage() {}

    /// <summary>
    /// Field number 1, marked required and encoded as a two's-complement integer. Fields are
    /// identified on the wire by these numbers, not by property names, so the numbers must stay
    /// stable.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Version", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public int Version
    {
      get { return _Version; }
      set { _Version = value; }
    }

    /// <summary>
    /// Field number 2, also required. The enum is written in two's-complement form as well.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"SerializationType", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
    public BrariVan.Synapse.Messaging.Handshake.SerializationKind SerializationType
    {
      get { return _SerializationType; }
      set { _SerializationType = value; }
    }

    /// <summary>
    /// Matches only when obj's runtime type is exactly this class, so a subclass instance never
    /// compares equal. It then defers to the typed Equals, which compares both fields.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj == null){ return false; }
      if (object.ReferenceEquals(this, obj)){ return true; }
      var t = obj.GetType();
      if (t != typeof(global::BrariVan.Synapse.Messaging.Handshake.ClientProtocolVersionMessage)) { return false; }
      return Equals((global::BrariVan.Synapse.Messaging.Handshake.ClientProtocolVersionMessage)obj);
    }

    public bool Equals(global::BrariVan.Synapse.Messaging.Handshake.ClientProtocolVersionMessage other)
    {
      if (other == null){ return false; }
      if (object.ReferenceEquals(this, other)){ return true;}
      return other._Version == _Version &&
        other._SerializationType == _SerializationType;
    }

    /// <summary>
    /// Hashes the same two fields that Equals compares, so equal messages produce equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
      return HashCodeHelper.Combine(
        HashCodeHelper.GetHashCode(_Version),
        HashCodeHelper.GetHashCode(_SerializationType));
    }

    
        /// <summary>
        /// Hands the extensionObject field by ref, together with createIfMissing, to
        /// Extensible.GetExtensionObject.
        /// </summary>
        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        private DB.ProtoBuf.IExtension extensionObject;
  }
}
