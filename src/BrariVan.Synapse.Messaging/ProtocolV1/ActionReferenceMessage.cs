/*
 * Identifies an action by namespace, name and version, and appears as a value inside other
 * messages, such as the Action member of DiscoverByActionRequestMessage. Equals and GetHashCode
 * are by value over all three parts. Two separately built references to the same action therefore
 * compare equal and hash alike.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    [ExcludeFromCodeCoverage]
    [Serializable, 
	ProtoContract(Name=@"ActionReferenceMessage")]
    internal class ActionReferenceMessage : IExtensible
    {
		/// <summary>
		/// Internal, so only code in this assembly can build a filled instance in one call. The
		/// public parameterless constructor is the one the serializer uses.
		/// </summary>
		internal ActionReferenceMessage(string @namespace, string name, int version)
	    {
	        this.Namespace = @namespace;
	        this.Name = name;
	        this.Version = version;
	    }

        public ActionReferenceMessage()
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
        /// TwosComplement writes the version as a plain varint. A version of 3 takes one byte,
        /// while any negative value takes ten.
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
            // Exact-type test: an ApplicationReferenceMessage holding the same namespace, name and
            // version is never equal to this, because the types differ.
            if (obj.GetType() != typeof(ActionReferenceMessage))
                return false;
            
            return Equals((ActionReferenceMessage)obj);
        }
        
        public bool Equals(ActionReferenceMessage other)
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
            // Combines the namespace and name hashes first, then folds in the version, matching
            // the fields Equals checks.
            return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Namespace), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Name)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Version));
        }
        
        private global::DB.ProtoBuf.IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    
}
