/*
 * Declares a field-less streaming contract used as an acknowledgement signal. With no Equals
 * override, two instances are equal only if they are the same object.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::DB.ProtoBuf.ProtoContract(Name = @"StreamingDataProcessedMessage")]
    [global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class StreamingDataProcessedMessage : global::DB.ProtoBuf.IExtensible
    {
        private global::DB.ProtoBuf.IExtension extensionObject;

        /// <summary>
        /// The library helper reads and, when asked to create, writes the extension field through
        /// the ref.
        /// </summary>
        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
