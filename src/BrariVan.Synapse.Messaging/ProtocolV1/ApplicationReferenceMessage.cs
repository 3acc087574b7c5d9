/*
 * Identifies an application by namespace, name and version. CredentialMessage,
 * DiscoverByApplicationRequestMessage and ApplicationInstanceMessage use it as a nested value.
 * Equals and GetHashCode cover all three parts, so two references built separately for the same
 * application version compare equal.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    [ExcludeFromCodeCoverage]
    [Serializable, 
        ProtoContract(Name=@"ApplicationReferenceMessage")]
    internal class ApplicationReferenceMessage : IExtensible
    {
	    /// <summary>
	    /// Internal, so only this assembly can build a filled instance directly. Other code goes
	    /// through the parameterless constructor and the setters.
	    /// </summary>
	    internal ApplicationReferenceMessage(string @namespace, string name, int version)
	    {
	        this.Namespace = @namespace;
	        this.Name = name;
	        this.Version = version;
	    }

        public ApplicationReferenceMessage()
        {
        }

        private string _Namespace;
        [ProtoMember(1, IsRequired = true, Name=@"Namespace", DataFormat = DataFormat.Default)]
        public string Namespace
        {
            get { return _Namespace; }
            set { _Namespace = value; }
        }
        
        private string _Name;
        [ProtoMember(2, IsRequired = true, Name=@"Name", DataFormat = DataFormat.Default)]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        
        private int _Version;
        /// <summary>
        /// The version is written as a plain two's-complement varint: small positive numbers take
        /// one byte, and any negative number takes ten.
        /// </summary>
        [ProtoMember(3, IsRequired = true, Name=@"Version", DataFormat = DataFormat.TwosComplement)]
        public int Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Exact-type test: an ActionReferenceMessage with the same three values is never equal
            // to this.
            if (obj.GetType() != typeof(ApplicationReferenceMessage))
                return false;
            
            return Equals((ApplicationReferenceMessage)obj);
        }
        
        public bool Equals(ApplicationReferenceMessage other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return
                object.Equals(other._Namespace, _Namespace) && object.Equals(other._Name, _Name) && other._Version == _Version;
        }
        
        public override int GetHashCode()
        {
            // Folds namespace, name and version into one hash, in the same order Equals checks
            // them.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Namespace), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Name)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Version));
        }
        
        /// <summary>
        /// Keeps unknown stream fields, created on demand through the ref parameter. They are
        /// ignored by equality and hashing.
        /// </summary>
        private global::DB.ProtoBuf.IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
