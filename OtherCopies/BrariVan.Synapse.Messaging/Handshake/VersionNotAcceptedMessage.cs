/*
 * A field-less protocol buffer contract whose type alone carries its meaning. Equals is not
 * overridden, so two separate instances never compare equal.
 */
using System;
using DB.ProtoBuf;
using DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.Handshake
{
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"VersionNotAcceptedMessage")]
  [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class VersionNotAcceptedMessage : global::DB.ProtoBuf.IExtensible {
    public VersionNotAcceptedMessage() {}

        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        private DB.ProtoBuf.IExtension extensionObject;
  }
}
