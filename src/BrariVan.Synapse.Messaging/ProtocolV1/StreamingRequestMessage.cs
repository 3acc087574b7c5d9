/*
 * Defines a protocol-buffer contract for a streaming request. It has the same four fields and tags
 * as ActionInvocationRequestMessage: a route, an input payload as raw bytes, a
 * namespace/name/version reference for it, and an optional originator. Fields 1 to 3 are marked
 * required. Field 4 is optional with null as its declared default. Equals and GetHashCode cover
 * all four fields, and extension data goes through the library's Extensible helper.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    /// <summary>
    /// Tags 1 to 4 below set each field's wire position. Changing any of them breaks decoding with
    /// peers using the current layout.
    /// </summary>
    [global::DB.ProtoBuf.ProtoContract(Name = @"StreamingRequestMessage")]
    [global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class StreamingRequestMessage : global::DB.ProtoBuf.IExtensible
    {
        private RouteMessage _Route;
        private byte[] _InputMessageData;
        private MessageReferenceMessage _InputMessageReference;
        private ApplicationInstanceMessage _Originator;
        private global::DB.ProtoBuf.IExtension extensionObject;

        [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"Route", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public RouteMessage Route
        {
            get => _Route;
            set => _Route = value;
        }

        [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"InputMessageData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public byte[] InputMessageData
        {
            get => _InputMessageData;
            set => _InputMessageData = value;
        }

        [global::DB.ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"InputMessageReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public MessageReferenceMessage InputMessageReference
        {
            get => _InputMessageReference;
            set => _InputMessageReference = value;
        }

        /// <summary>
        /// Originator is the only optional field. DefaultValue(null) marks an unset originator as
        /// the default.
        /// </summary>
        [global::DB.ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"Originator", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public ApplicationInstanceMessage Originator
        {
            get => _Originator;
            set => _Originator = value;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Because the type match is exact, an instance of a derived class never equals a plain
            // StreamingRequestMessage.
            if (obj.GetType() != typeof(StreamingRequestMessage))
                return false; // Shortcut with false since we know ReferenceEquals(this, obj) is false here

            return Equals(other: (StreamingRequestMessage)obj); // Type is correct => Safe to cast
        }

        public bool Equals(StreamingRequestMessage other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Route, reference and originator are compared with object.Equals: true when both are
            // null, false when only one is, otherwise the nested message's Equals. The payload
            // uses SequentialCompare rather than array identity. A mismatch in any field makes the
            // result false.
            return object.Equals(other._Route, _Route) && DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._InputMessageData, _InputMessageData) && object.Equals(other._InputMessageReference, _InputMessageReference) && object.Equals(other._Originator, _Originator);
        }

        public override int GetHashCode()
        {
            // Folds the four field hashes left to right in the order Equals compares them, using
            // GetArrayHashCode for the payload to pair with SequentialCompare.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Route), global::DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(_InputMessageData)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_InputMessageReference)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Originator));
        }

        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            // The helper gets the field by ref so it can assign an extension object it creates
            // when createIfMissing is true.
            return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
