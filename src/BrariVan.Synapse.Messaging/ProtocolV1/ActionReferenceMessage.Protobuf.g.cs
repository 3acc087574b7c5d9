#pragma warning disable CS1591, CS0612, CS3021, IDE1006
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"ActionReferenceMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal partial class ActionReferenceMessage : global::DB.ProtoBuf.IExtensible
    {
        private string _Namespace;
        [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"Namespace", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public string Namespace
        {
            get { return _Namespace; }
            set { _Namespace = value; }
        }
        private string _Name;
        [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"Name", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private int _Version;
        [global::DB.ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"Version", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
        public int Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (object.ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(ActionReferenceMessage)) return false;

            return Equals((ActionReferenceMessage)obj);
        }

        public bool Equals(ActionReferenceMessage other)
        {
            if (other == null) return false;
            if (object.ReferenceEquals(this, other)) return true;

            return object.Equals(other._Namespace, _Namespace)
                && object.Equals(other._Name, _Name)
                && other._Version == _Version;
        }

        public override int GetHashCode()
        {
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(
                global::DB.ProtoBuf.Common.HashCodeHelper.Combine(
                    global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Namespace),
                    global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Name)
                ),
                global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Version)
            );
        }

        #region Implementation of DB.ProtoBuf.IExtensible
        private global::DB.ProtoBuf.IExtension extensionObject;
        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        #endregion
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
