/*
 * Carries the result of an invoked action back from the server: the encoded output bytes and a
 * reference describing that output message. It follows the same pattern as the request type. There
 * is a convenience constructor, a parameterless one for the serializer, and a fixed MessageType
 * tag. Equality and hashing are by value over both fields.
 */
using DB.ProtoBuf;
using BrariVan.Synapse.Messaging.Server.Protocol.V1;
using System;
using System.Linq;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    /// <summary>
    /// Message issued from a Server containing the result of a message routed to an application.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"ActionInvocationResponseMessage")]
    internal class ActionInvocationResponseMessage : IExtensible, global::BrariVan.Synapse.Messaging.Server.Protocol.V1.IProtocolMessage
    {
        /// <summary>
        /// Takes the reference first, but on the wire the data is tag 1 and the reference is tag 2.
        /// Only the tags matter to the serializer, not the argument order.
        /// </summary>
        public ActionInvocationResponseMessage(MessageReferenceMessage outputMessage, byte[] outputMessageData)
        {
            this.OutputMessageReference = outputMessage;
            this.OutputMessageData = outputMessageData;
        }

        /// <summary>
        /// Parameterless so the serializer can create an empty instance before filling the two
        /// members.
        /// </summary>
        public ActionInvocationResponseMessage()
        {
        }

        /// <summary>
        /// Returns the same constant for every instance, so a consumer can branch on the payload
        /// kind without inspecting any field.
        /// </summary>
        public PayloadMessageType MessageType
        {
            get { return PayloadMessageType.ActionInvocationResponseMessageType; }
        }

        private byte[] _OutputMessageData;
        /// <summary>
        /// Both members are marked required in the contract. The constructor still accepts null for
        /// either.
        /// </summary>
        [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"OutputMessageData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public byte[] OutputMessageData
        {
            get { return _OutputMessageData; }
            set { _OutputMessageData = value; }
        }
        
        private MessageReferenceMessage _OutputMessageReference;
        [global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"OutputMessageReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public MessageReferenceMessage OutputMessageReference
        {
            get { return _OutputMessageReference; }
            set { _OutputMessageReference = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Exact runtime-type test, so a derived instance never equals this one.
            if (obj.GetType() != typeof(ActionInvocationResponseMessage))
                return false;
            
            return Equals((ActionInvocationResponseMessage)obj);
        }
        
        public bool Equals(ActionInvocationResponseMessage other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return
                global::DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._OutputMessageData, _OutputMessageData) && object.Equals(other._OutputMessageReference, _OutputMessageReference);
        }
        
        public override int GetHashCode()
        {
            // Hashes the data array first and then the reference, the same two fields Equals
            // compares.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(_OutputMessageData), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_OutputMessageReference));
        }
        
        /// <summary>
        /// Keeps stream fields that match no member. The helper receives it by ref so a holder it
        /// creates on demand stays on this instance.
        /// </summary>
        private global::DB.ProtoBuf.IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    
}
