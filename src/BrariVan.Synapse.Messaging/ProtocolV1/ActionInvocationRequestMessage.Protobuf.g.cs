#pragma warning disable CS1591, CS0612, CS3021, IDE1006
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"ActionInvocationRequestMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal partial class ActionInvocationRequestMessage : global::DB.ProtoBuf.IExtensible
    {
        private RouteMessage _Route;
        [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"Route", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public RouteMessage Route
        {
            get { return _Route; }
            set { _Route = value; }
        }
        private byte[] _InputMessageData;
        [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"InputMessageData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public byte[] InputMessageData
        {
            get { return _InputMessageData; }
            set { _InputMessageData = value; }
        }
        private MessageReferenceMessage _InputMessageReference;
        [global::DB.ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"InputMessageReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public MessageReferenceMessage InputMessageReference
        {
            get { return _InputMessageReference; }
            set { _InputMessageReference = value; }
        }
        private ApplicationInstanceMessage _Originator;
        [global::DB.ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"Originator", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(ApplicationInstanceMessage))]
        public ApplicationInstanceMessage Originator
        {
            get { return _Originator; }
            set { _Originator = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (object.ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(ActionInvocationRequestMessage)) return false;

            return Equals((ActionInvocationRequestMessage)obj);
        }

        public bool Equals(ActionInvocationRequestMessage other)
        {
            if (other == null) return false;
            if (object.ReferenceEquals(this, other)) return true;

            return object.Equals(other._Route, _Route)
                && global::DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._InputMessageData, _InputMessageData)
                && object.Equals(other._InputMessageReference, _InputMessageReference)
                && object.Equals(other._Originator, _Originator);
        }

        public override int GetHashCode()
        {
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(
                global::DB.ProtoBuf.Common.HashCodeHelper.Combine(
                    global::DB.ProtoBuf.Common.HashCodeHelper.Combine(
                        global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Route),
                        global::DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(_InputMessageData)
                    ),
                    global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_InputMessageReference)
                ),
                global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Originator)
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
