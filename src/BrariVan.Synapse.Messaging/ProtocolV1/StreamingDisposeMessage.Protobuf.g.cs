#pragma warning disable CS1591, CS0612, CS3021, IDE1006
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"StreamingDisposeMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal partial class StreamingDisposeMessage : global::DB.ProtoBuf.IExtensible
    {
        #region Implementation of DB.ProtoBuf.IExtensible
        private global::DB.ProtoBuf.IExtension extensionObject;
        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        #endregion
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
