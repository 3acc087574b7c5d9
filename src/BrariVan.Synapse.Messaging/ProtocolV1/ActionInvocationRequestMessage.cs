/*
 * Carries a request to run an action: a route, a reference describing the input message, that
 * message's encoded bytes, and optionally the application instance that sent it. An instance is
 * built either through the four-argument constructor or through the parameterless one, after which
 * the serializer sets the tagged members. MessageType returns a fixed tag that IProtocolMessage
 * consumers can read to tell this payload from the other protocol messages. Equals and GetHashCode
 * both cover the same four fields. Two separately built requests with equal route, reference,
 * originator and byte content therefore compare equal and hash alike.
 */
using DB.ProtoBuf;
using BrariVan.Synapse.Messaging.Server.Protocol.V1;
using System;
using System.ComponentModel;
using System.Linq;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    /// <summary>
	/// Message issued from Client to Server containing a specific message instance to be distributed to a specific application/version/instance
    /// and to be dispatched to the mesh to invoke a given specific action.
	/// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"ActionInvocationRequestMessage")]
    internal class ActionInvocationRequestMessage : IExtensible, global::BrariVan.Synapse.Messaging.Server.Protocol.V1.IProtocolMessage
    {
        /// <summary>
        /// Only stores the arguments and checks none of them. A null route, reference or data array
        /// is accepted here even though the contract marks those members required.
        /// </summary>
        public ActionInvocationRequestMessage(RouteMessage route, MessageReferenceMessage inputMessage, byte[] inputMessageData, ApplicationInstanceMessage originator)
        {
            this.Route = route;
            this.InputMessageReference = inputMessage;
            this.InputMessageData = inputMessageData;
            this.Originator = originator;
        }

        /// <summary>
        /// Parameterless so the serializer can create an empty instance and then fill each member
        /// from the stream.
        /// </summary>
        public ActionInvocationRequestMessage()
        {
        }

        public PayloadMessageType MessageType
        {
            get { return PayloadMessageType.ActionInvocationRequestMessageType; }
        }
        
        /// <summary>
        /// Tag 1. On the wire the tag numbers identify each field, not the property names, so
        /// renumbering a member stops older encoded data from reading back into it.
        /// </summary>
        private RouteMessage _Route;
        [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Route", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public RouteMessage Route
        {
            get { return _Route; }
            set { _Route = value; }
        }
        
        private byte[] _InputMessageData;
        /// <summary>
        /// The input payload travels as an opaque byte array beside the reference that describes
        /// it; nothing here parses it.
        /// </summary>
        [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"InputMessageData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public byte[] InputMessageData
        {
            get { return _InputMessageData; }
            set { _InputMessageData = value; }
        }
        
        private MessageReferenceMessage _InputMessageReference;
        [global::DB.ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"InputMessageReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public MessageReferenceMessage InputMessageReference
        {
            get { return _InputMessageReference; }
            set { _InputMessageReference = value; }
        }
        
        private ApplicationInstanceMessage _Originator;
        /// <summary>
        /// The one optional member. With DefaultValue(null), an originator absent from the stream
        /// reads back as null.
        /// </summary>
        [global::DB.ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"Originator", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public ApplicationInstanceMessage Originator
        {
            get { return _Originator; }
            set { _Originator = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Compares the exact runtime type, so an instance of a derived class never equals this
            // one, even when every field matches.
            if (obj.GetType() != typeof(ActionInvocationRequestMessage))
                return false;
            
            return Equals((ActionInvocationRequestMessage)obj);
        }
        
        public bool Equals(ActionInvocationRequestMessage other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Static object.Equals on two arrays matches only the same instance, so the input
            // bytes go through SequentialCompare instead. The other members use static
            // object.Equals, which treats two nulls as equal and one null as unequal.
            return
                object.Equals(other._Route, _Route) && global::DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._InputMessageData, _InputMessageData) && object.Equals(other._InputMessageReference, _InputMessageReference) && object.Equals(other._Originator, _Originator);
        }
        
        public override int GetHashCode()
        {
            // Hashes the same four fields that Equals compares, nesting Combine calls in field
            // order. The extension object takes part in neither method.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Route), global::DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(_InputMessageData)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_InputMessageReference)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Originator));
        }
        
        /// <summary>
        /// Holds stream fields that match no member of this class. It is passed by ref so the
        /// library helper can create the holder when createIfMissing is true and keep it here for
        /// later calls.
        /// </summary>
        private global::DB.ProtoBuf.IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    
}
