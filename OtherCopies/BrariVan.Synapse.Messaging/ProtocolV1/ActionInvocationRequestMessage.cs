/*
 * Defines a protocol-buffer contract for an action invocation request: a route, an input payload
 * as raw bytes, a namespace/name/version reference for that payload, and an optional originator.
 * Fields 1 to 3 are marked required. Field 4 is optional with null as its declared default. Equals
 * and GetHashCode cover all four fields. Extension data is kept in a field that the library's
 * Extensible helper manages.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    /// <summary>
    /// The contract name is the message name used by the serializer, and tags 1 to 4 below fix each
    /// field's position on the wire. Renumbering a tag breaks decoding with any peer that still
    /// uses the old numbers.
    /// </summary>
    [global::DB.ProtoBuf.ProtoContract(Name = @"ActionInvocationRequestMessage")]
    [global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class ActionInvocationRequestMessage : global::DB.ProtoBuf.IExtensible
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
        /// This is the only optional field. With DefaultValue(null), an unset originator counts as
        /// the default value.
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

            // The exact type match means an instance of a derived class never equals a plain
            // ActionInvocationRequestMessage, even if all its fields match.
            if (obj.GetType() != typeof(ActionInvocationRequestMessage))
                return false; // Shortcut with false since we know ReferenceEquals(this, obj) is false here

            return Equals(other: (ActionInvocationRequestMessage)obj); // Type is correct => Safe to cast
        }

        public bool Equals(ActionInvocationRequestMessage other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // The payload is compared with SequentialCompare rather than by array reference. The
            // other fields use object.Equals, which is true when both sides are null, false when
            // only one side is null, and otherwise calls the nested message's own Equals. All four
            // comparisons must succeed.
            return object.Equals(other._Route, _Route) && DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._InputMessageData, _InputMessageData) && object.Equals(other._InputMessageReference, _InputMessageReference) && object.Equals(other._Originator, _Originator);
        }

        public override int GetHashCode()
        {
            // Hashes the four fields in the same order Equals compares them. Combine is nested
            // left to right, and GetArrayHashCode is used for the array to pair with the
            // SequentialCompare check.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Route), global::DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(_InputMessageData)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_InputMessageReference)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Originator));
        }

        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            // The field is passed by ref so the helper can store an extension object it creates
            // when createIfMissing is true.
            return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
