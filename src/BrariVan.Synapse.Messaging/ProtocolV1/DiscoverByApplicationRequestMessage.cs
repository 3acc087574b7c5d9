/*
 * Builds a discovery query keyed by one application reference, with a Location scope that defaults
 * to Local. Its structure matches the by-action query, with the action replaced by an
 * ApplicationReferenceMessage. MessageType is implemented explicitly, so only an IProtocolMessage
 * reference exposes the tag.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using DB.ProtoBuf;
using BrariVan.Synapse.Messaging.Server.Protocol.V1;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    [ExcludeFromCodeCoverage]
    [Serializable, 
    ProtoContract(Name=@"DiscoverByApplicationRequestMessage")]
    internal class DiscoverByApplicationRequestMessage : IExtensible, global::BrariVan.Synapse.Messaging.Server.Protocol.V1.IProtocolMessage
    {
        public DiscoverByApplicationRequestMessage()
        {
        }

        /// <summary>
        /// Explicit implementation, so the property is not visible on the class type without a
        /// cast.
        /// </summary>
        PayloadMessageType global::BrariVan.Synapse.Messaging.Server.Protocol.V1.IProtocolMessage.MessageType
        {
            get { return PayloadMessageType.DiscoverByApplicationRequestMessageType; }
        }

        private ApplicationReferenceMessage _Application;
        /// <summary>
        /// Required in the contract but never set by any constructor. It is null until the
        /// serializer or a caller assigns it.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name=@"Application", DataFormat = DataFormat.Default)]
        public ApplicationReferenceMessage Application
        {
            get { return this._Application; }
            set { this._Application = value; }
        }
        
        /// <summary>
        /// The initializer and DefaultValue agree on Local. A Local location is not written, and a
        /// missing field reads back as Local, so the value survives a round trip.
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
            if (obj.GetType() != typeof(DiscoverByApplicationRequestMessage))
                return false;
            
            return Equals((DiscoverByApplicationRequestMessage)obj);
        }
        
        public bool Equals(DiscoverByApplicationRequestMessage other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return
                object.Equals(other._Application, this._Application) && other._Location == this._Location;
        }
        
        public override int GetHashCode()
        {
            // Hashes the application and the location, mirroring Equals.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(this._Application), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(this._Location));
        }
        
        /// <summary>
        /// Keeps unknown stream fields, created on demand via the ref parameter. They are left out
        /// of equality.
        /// </summary>
        private global::DB.ProtoBuf.IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
