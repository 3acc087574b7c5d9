/*
 * A protocol buffer contract with no fields, identified only by its type. Without an Equals
 * override, two distinct instances compare unequal by reference.
 */
using System;
using DB.ProtoBuf;
using DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"AuthenticationSucceededMessage")]
  [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class AuthenticationSucceededMessage : global::DB.ProtoBuf.IExtensible {
    public AuthenticationSucceededMessage() {}

        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        private DB.ProtoBuf.IExtension extensionObject;
  }
}
