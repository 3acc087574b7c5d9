/*
 * Builds a discovery query keyed by one action reference, with a Location scope that defaults to
 * Local. MessageType is implemented explicitly, so it can only be read through an IProtocolMessage
 * reference, not on the class type. Equality and hashing are by value over the action and the
 * location.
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
    ProtoContract(Name=@"DiscoverByActionRequestMessage")]
    internal class DiscoverByActionRequestMessage : IExtensible, global::BrariVan.Synapse.Messaging.Server.Protocol.V1.IProtocolMessage
    {
        public DiscoverByActionRequestMessage()
        {
        }

        /// <summary>
        /// Explicit interface implementation: calling code needs a cast to IProtocolMessage to read
        /// the tag.
        /// </summary>
        PayloadMessageType global::BrariVan.Synapse.Messaging.Server.Protocol.V1.IProtocolMessage.MessageType
        {
            get { return PayloadMessageType.DiscoverByActionRequestMessageType; }
        }
        
        private ActionReferenceMessage _Action;
        /// <summary>
        /// Required in the contract, but there is no constructor that sets it, so it stays null
        /// until assigned.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name=@"Action", DataFormat = DataFormat.Default)]
        public ActionReferenceMessage Action
        {
            get { return this._Action; }
            set { this._Action = value; }
        }
        
        /// <summary>
        /// The initializer and DefaultValue both use Local. A Local value is therefore not written,
        /// and an absent field reads back as Local. If the two disagreed, an unset location would
        /// change value across a round trip.
        /// </summary>
        private DiscoveryLocation _Location = DiscoveryLocation.Local;
        [ProtoMember(2, IsRequired = false, Name=@"Location", DataFormat = DataFormat.TwosComplement)]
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
            if (obj.GetType() != typeof(DiscoverByActionRequestMessage))
                return false;
            
            return Equals((DiscoverByActionRequestMessage)obj);
        }
        
        public bool Equals(DiscoverByActionRequestMessage other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return
                object.Equals(other._Action, this._Action) && other._Location == this._Location;
        }
        
        public override int GetHashCode()
        {
            // Combines the action and location hashes, the same two fields Equals uses.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(this._Action), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(this._Location));
        }
        
        private global::DB.ProtoBuf.IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    
}
