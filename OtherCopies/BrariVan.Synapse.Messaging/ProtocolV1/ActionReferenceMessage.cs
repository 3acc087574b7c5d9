/*
 * Defines a protocol-buffer contract that identifies an action by namespace, name and integer
 * version, with all three fields marked required. Two instances are equal when both strings and
 * the version match. The hash combines the same three values in the same order, and extension data
 * goes through the library's Extensible helper.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    /// <summary>
    /// Tags 1 to 3 below fix each field's position on the wire, so renumbering them breaks
    /// compatibility with peers.
    /// </summary>
    [global::DB.ProtoBuf.ProtoContract(Name = @"ActionReferenceMessage")]
    [global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class ActionReferenceMessage : global::DB.ProtoBuf.IExtensible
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
        /// TwosComplement writes Version as a standard int32 varint rather than zigzag. A version
        /// such as 3 takes one byte, while any negative version takes ten.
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

            // The exact type test keeps derived instances from ever comparing equal to this type.
            if (obj.GetType() != typeof(ActionReferenceMessage))
                return false; // Shortcut with false since we know ReferenceEquals(this, obj) is false here

            return Equals(other: (ActionReferenceMessage)obj); // Type is correct => Safe to cast
        }

        public bool Equals(ActionReferenceMessage other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // object.Equals on strings compares them ordinally and case-sensitively, so "Orders"
            // and "orders" differ. It also treats two null namespaces or names as equal. Version
            // is compared as a plain int.
            return object.Equals(other._Namespace, _Namespace) && object.Equals(other._Name, _Name) && other._Version == _Version;
        }

        public override int GetHashCode()
        {
            // Hashes Namespace and Name first, then folds in Version, in the same order Equals
            // compares them.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Namespace), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Name)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Version));
        }

        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            // The field is passed by ref so the helper can assign the extension object it creates
            // when createIfMissing is true.
            return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
