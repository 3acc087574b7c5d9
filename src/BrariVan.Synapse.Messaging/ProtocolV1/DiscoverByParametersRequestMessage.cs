/*
 * Builds a discovery query keyed by message references: a required input message, an optional
 * output message and a Location scope defaulting to Local. MessageType is implemented explicitly,
 * so the tag is read through an IProtocolMessage reference. Equality and hashing cover all three
 * fields.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using BrariVan.Synapse.Messaging.Server.Protocol.V1;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    [ExcludeFromCodeCoverage]
    [Serializable, 
    ProtoContract(Name=@"DiscoverByParametersRequestMessage")]
    internal class DiscoverByParametersRequestMessage : IExtensible, global::BrariVan.Synapse.Messaging.Server.Protocol.V1.IProtocolMessage
    {
        public DiscoverByParametersRequestMessage()
        {
        }

        /// <summary>
        /// Explicit interface implementation; a cast to IProtocolMessage is needed to read the tag.
        /// </summary>
        PayloadMessageType global::BrariVan.Synapse.Messaging.Server.Protocol.V1.IProtocolMessage.MessageType
        {
            get { return PayloadMessageType.DiscoverByParametersRequestMessageType; }
        }
        
        private MessageReferenceMessage _InputMessage;
        /// <summary>
        /// The only required member. No constructor sets it, so it is null until assigned.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name=@"InputMessage", DataFormat = DataFormat.Default)]
        public MessageReferenceMessage InputMessage
        {
            get { return this._InputMessage; }
            set { this._InputMessage = value; }
        }
        
        private MessageReferenceMessage _OutputMessage;
        /// <summary>
        /// Optional, with DefaultValue(null). A query without an output reference skips tag 2, and
        /// one read without it leaves OutputMessage null.
        /// </summary>
        [ProtoMember(2, IsRequired = false, Name=@"OutputMessage", DataFormat = DataFormat.Default)]
        [DefaultValue(null)]
        public MessageReferenceMessage OutputMessage
        {
            get { return this._OutputMessage; }
            set { this._OutputMessage = value; }
        }
        
        /// <summary>
        /// Local is both the initializer and the declared default. Local is therefore not written,
        /// and an absent field still reads as Local.
        /// </summary>
        private DiscoveryLocation _Location = DiscoveryLocation.Local;
        [ProtoMember(3, IsRequired = false, Name=@"Location", DataFormat = DataFormat.TwosComplement)]
        [DefaultValue(DiscoveryLocation.Local)]
        public DiscoveryLocation Location
        {
            get { return this._Location; }
            set { this._Location = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != typeof(DiscoverByParametersRequestMessage))
                return false;
            
            return Equals((DiscoverByParametersRequestMessage)obj);
        }
        
        public bool Equals(DiscoverByParametersRequestMessage other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return
                object.Equals(other._InputMessage, this._InputMessage) && object.Equals(other._OutputMessage, this._OutputMessage) && other._Location == this._Location;
        }
        
        public override int GetHashCode()
        {
            // Combines input and output hashes first, then folds in the location, the same fields
            // in the same order as Equals.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(this._InputMessage), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(this._OutputMessage)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(this._Location));
        }
        
        /// <summary>
        /// Stores unknown stream fields. The helper may create the holder through the ref parameter
        /// when createIfMissing is true.
        /// </summary>
        private global::DB.ProtoBuf.IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    
}
