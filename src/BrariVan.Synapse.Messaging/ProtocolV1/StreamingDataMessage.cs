/*
 * Defines a protocol-buffer contract for one streaming data item: an output payload as raw bytes
 * and a namespace/name/version reference for it. Both fields are marked required. Equals and
 * GetHashCode cover both fields, and extension data is kept through the library's Extensible
 * helper.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    /// <summary>
    /// Tags 1 and 2 below fix the field positions on the wire and must stay stable for peers
    /// decoding this message.
    /// </summary>
    [global::DB.ProtoBuf.ProtoContract(Name = @"StreamingDataMessage")]
    [global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class StreamingDataMessage : global::DB.ProtoBuf.IExtensible
    {
        private byte[] _OutputMessageData;
        private MessageReferenceMessage _OutputMessageReference;
        private global::DB.ProtoBuf.IExtension extensionObject;

        [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"OutputMessageData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public byte[] OutputMessageData
        {
            get => _OutputMessageData;
            set => _OutputMessageData = value;
        }

        [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"OutputMessageReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public MessageReferenceMessage OutputMessageReference
        {
            get => _OutputMessageReference;
            set => _OutputMessageReference = value;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The type must match exactly, so derived instances never compare equal here.
            if (obj.GetType() != typeof(StreamingDataMessage))
                return false; // Shortcut with false since we know ReferenceEquals(this, obj) is false here

            return Equals(other: (StreamingDataMessage)obj); // Type is correct => Safe to cast
        }

        public bool Equals(StreamingDataMessage other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // The payload bytes go through SequentialCompare instead of an array reference check,
            // and the reference goes through object.Equals, which treats null against null as
            // equal. Both checks must pass.
            return DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._OutputMessageData, _OutputMessageData) && object.Equals(other._OutputMessageReference, _OutputMessageReference);
        }

        public override int GetHashCode()
        {
            // Hashes the array with GetArrayHashCode to pair with the SequentialCompare check,
            // then folds in the reference hash.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(_OutputMessageData), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_OutputMessageReference));
        }

        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            // The ref parameter lets the helper store an extension object it creates when
            // createIfMissing is true.
            return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
