/*
 * Identifies a client application to the server through an application reference, an optional
 * instance id string and an obsolete flag. It is built with the parameterless constructor and the
 * property setters, and MessageType gives its fixed protocol tag. Equality and hashing cover all
 * three fields, including the obsolete one.
 */
using DB.ProtoBuf;
using BrariVan.Synapse.Messaging.Server.Protocol.V1;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    [ExcludeFromCodeCoverage]
    [Serializable, 
    ProtoContract(Name=@"CredentialMessage")]
    internal class CredentialMessage : IExtensible, global::BrariVan.Synapse.Messaging.Server.Protocol.V1.IProtocolMessage
    {
        public CredentialMessage()
        {
        }

        public PayloadMessageType MessageType
        {
            get { return PayloadMessageType.CredentialMessageType; }
        }
        
        private ApplicationReferenceMessage _Application;
        [ProtoMember(1, IsRequired = true, Name=@"Application", DataFormat = DataFormat.Default)]
        public ApplicationReferenceMessage Application
        {
            get { return _Application; }
            set { _Application = value; }
        }
        
        private bool _IsMultiMachine;

        /// <summary>
        /// Obsolete only makes the compiler warn on use from code. The serializer still reads and
        /// writes tag 2, and the flag still counts in Equals and GetHashCode. With
        /// DefaultValue(false), false is not written.
        /// </summary>
        [Obsolete]
        [ProtoMember(2, IsRequired = false, Name=@"IsMultiMachine", DataFormat = DataFormat.Default)]
        [DefaultValue(false)]
        public bool IsMultiMachine
        {
            get { return _IsMultiMachine; }
            set { _IsMultiMachine = value; }
        }

        /// <summary>
        /// The initializer matches DefaultValue(""). A value equal to the default is not written,
        /// and a reader that finds no tag 3 keeps the initializer, so "" round-trips as "". A null
        /// value is also skipped on write, so it reads back as "".
        /// </summary>
        private string _ApplicationInstanceId = "";
        [ProtoMember(3, IsRequired = false, Name=@"ApplicationInstanceId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string ApplicationInstanceId
        {
            get { return _ApplicationInstanceId; }
            set { _ApplicationInstanceId = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != typeof(CredentialMessage))
                return false;
            
            return Equals((CredentialMessage)obj);
        }
        
        public bool Equals(CredentialMessage other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return
                object.Equals(other._Application, _Application) && other._IsMultiMachine == _IsMultiMachine && object.Equals(other._ApplicationInstanceId, _ApplicationInstanceId);
        }
        
        public override int GetHashCode()
        {
            // Hashes the application and the flag together, then folds in the instance id,
            // matching Equals field for field.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Application), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_IsMultiMachine)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_ApplicationInstanceId));
        }
        
        private global::DB.ProtoBuf.IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    
}
