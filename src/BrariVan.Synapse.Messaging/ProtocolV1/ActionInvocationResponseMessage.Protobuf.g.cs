#pragma warning disable CS1591, CS0612, CS3021, IDE1006
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"ActionInvocationResponseMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal partial class ActionInvocationResponseMessage : global::DB.ProtoBuf.IExtensible
    {
        private byte[] _OutputMessageData;
        [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"OutputMessageData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public byte[] OutputMessageData
        {
            get { return _OutputMessageData; }
            set { _OutputMessageData = value; }
        }
        private MessageReferenceMessage _OutputMessageReference;
        [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"OutputMessageReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public MessageReferenceMessage OutputMessageReference
        {
            get { return _OutputMessageReference; }
            set { _OutputMessageReference = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (object.ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(ActionInvocationResponseMessage)) return false;

            return Equals((ActionInvocationResponseMessage)obj);
        }

        public bool Equals(ActionInvocationResponseMessage other)
        {
            if (other == null) return false;
            if (object.ReferenceEquals(this, other)) return true;

            return global::DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._OutputMessageData, _OutputMessageData)
                && object.Equals(other._OutputMessageReference, _OutputMessageReference);
        }

        public override int GetHashCode()
        {
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(
                    global::DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(_OutputMessageData),
                    global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_OutputMessageReference)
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
