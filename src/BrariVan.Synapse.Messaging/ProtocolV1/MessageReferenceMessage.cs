/*
 * Defines a protocol-buffer contract that identifies a message type by namespace, name and integer
 * version, with all three fields marked required. The request, response and streaming data
 * messages use it to describe their byte payloads. Equality requires all three values to match,
 * and the hash combines them in the same order. Extension data goes through the library's
 * Extensible helper.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    /// <summary>
    /// Tags 1 to 3 below set the wire position of each field. Other messages embed this one, so
    /// changing a tag breaks all of them on the wire.
    /// </summary>
    [global::DB.ProtoBuf.ProtoContract(Name = @"MessageReferenceMessage")]
    [global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class MessageReferenceMessage : global::DB.ProtoBuf.IExtensible
    {
        private string _Namespace;
        private string _Name;
        private int _Version;
        private global::DB.ProtoBuf.IExtension extensionObject;

        [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"Namespace", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public string Namespace
        {
            get => _Namespace;
            set => _Namespace = value;
        }

        [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"Name", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public string Name
        {
            get => _Name;
            set => _Name = value;
        }

        /// <summary>
        /// TwosComplement gives Version a standard int32 varint encoding: small non-negative
        /// versions such as 5 take one byte, and negative ones take ten.
        /// </summary>
        [global::DB.ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"Version", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
        public int Version
        {
            get => _Version;
            set => _Version = value;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The exact type check makes a derived instance always compare unequal to this one.
            if (obj.GetType() != typeof(MessageReferenceMessage))
                return false; // Shortcut with false since we know ReferenceEquals(this, obj) is false here

            return Equals(other: (MessageReferenceMessage)obj); // Type is correct => Safe to cast
        }

        public bool Equals(MessageReferenceMessage other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Equals on the containing messages reaches this method through object.Equals. Strings
            // match ordinally and case-sensitively, and a null namespace matches only another
            // null.
            return object.Equals(other._Namespace, _Namespace) && object.Equals(other._Name, _Name) && other._Version == _Version;
        }

        public override int GetHashCode()
        {
            // Combines the Namespace and Name hashes, then the Version hash, mirroring the
            // comparison order in Equals.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Namespace), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Name)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Version));
        }

        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            // The field is passed by ref so a newly created extension object can be stored back
            // into it when createIfMissing is true.
            return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
