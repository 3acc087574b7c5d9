/*
 * A field-less protocol buffer contract whose type alone is the message. With no Equals override,
 * instances compare by reference.
 */
using System;
using DB.ProtoBuf;
using DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"ReadyMessage")]
  [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class ReadyMessage : global::DB.ProtoBuf.IExtensible {
    public ReadyMessage() {}

        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        private DB.ProtoBuf.IExtension extensionObject;
  }
}
