/*
 * A protocol buffer contract with no fields, whose meaning lies in its type alone. It does not
 * override Equals, so two instances compare by reference.
 */
using System;
using DB.ProtoBuf;
using DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.Handshake
{
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"VersionAcceptedMessage")]
  [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class VersionAcceptedMessage : global::DB.ProtoBuf.IExtensible {
    public VersionAcceptedMessage() {}

        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        private DB.ProtoBuf.IExtension extensionObject;
  }
}
