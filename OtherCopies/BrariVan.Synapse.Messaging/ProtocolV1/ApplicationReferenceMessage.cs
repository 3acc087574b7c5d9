/*
 * Defines a protocol-buffer contract that identifies an application by namespace, name and integer
 * version, with all three fields marked required. Equality needs both strings and the version to
 * match, and the hash combines those same values in that order. Extension data is kept through the
 * library's Extensible helper.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    /// <summary>
    /// Tags 1 to 3 are the wire positions of the fields. Peers decode by these numbers, so they
    /// must stay fixed.
    /// </summary>
    [global::DB.ProtoBuf.ProtoContract(Name = @"ApplicationReferenceMessage")]
    [global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class ApplicationReferenceMessage : global::DB.ProtoBuf.IExtensible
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
        /// With TwosComplement, Version is encoded as an ordinary int32 varint. A version of 1
        /// costs one byte, and a negative version costs ten because it is sign-extended.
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

            // Only an object of exactly this type can be equal to this one, so a derived instance
            // always returns false here.
            if (obj.GetType() != typeof(ApplicationReferenceMessage))
                return false; // Shortcut with false since we know ReferenceEquals(this, obj) is false here

            return Equals(other: (ApplicationReferenceMessage)obj); // Type is correct => Safe to cast
        }

        public bool Equals(ApplicationReferenceMessage other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Strings are compared ordinally and case-sensitively through object.Equals, which
            // also counts null against null as a match. For example, "App" v2 and "App" v3 are
            // unequal because only the versions differ.
            return object.Equals(other._Namespace, _Namespace) && object.Equals(other._Name, _Name) && other._Version == _Version;
        }

        public override int GetHashCode()
        {
            // Nests Combine so Namespace and Name are hashed before Version, in the same order as
            // Equals.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Namespace), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Name)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Version));
        }

        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            // The helper receives the field by ref and can create and store an extension object in
            // it when createIfMissing is true.
            return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
