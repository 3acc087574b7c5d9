/*
 * Protobuf contract with no declared fields beyond its extension object. The client handshake
 * finishes when an envelope of this payload type arrives, without deserializing the payload bytes.
 */
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.Handshake
{
  /// <summary>
  /// The server response if the client requested version is accepted.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"VersionAcceptedMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal  class VersionAcceptedMessage : global::DB.ProtoBuf.IExtensible
  {
    public VersionAcceptedMessage() {}

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    private global::DB.ProtoBuf.IExtension extensionObject;
  }
}
