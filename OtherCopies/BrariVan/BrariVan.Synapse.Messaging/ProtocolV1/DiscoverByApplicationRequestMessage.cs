/*
 * Asks for discovery by application, carrying an ApplicationReferenceMessage and a
 * DiscoveryLocation that defaults to Local. Equality and hashing cover both fields and ignore
 * undeclared extension data. Two separately built requests with the same application and location
 * therefore compare equal and hash alike.
 */
using global::System;
using global::System.Collections.Generic;
using global::DB.ProtoBuf;
using global::DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name="DiscoverByApplicationRequestMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class DiscoverByApplicationRequestMessage : global::DB.ProtoBuf.IExtensible
    {
  		private ApplicationReferenceMessage _Application;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name="Application", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public ApplicationReferenceMessage Application
  		{
  			get { return this._Application; }
  			set { this._Application = value; }
  		}


  		/// <summary>
  		/// Initializer and DefaultValue both give Local, so an unset Location reads as Local;
  		/// change both together.
  		/// </summary>
  		private DiscoveryLocation _Location = DiscoveryLocation.Local;
  		/// <summary>
  		/// ZigZag applies to the enum's underlying integer on the wire.
  		/// </summary>
  		[global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name="Location", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag), global::System.ComponentModel.DefaultValue(DiscoveryLocation.Local)]
  		public DiscoveryLocation Location
  		{
  			get { return this._Location; }
  			set { this._Location = value; }
  		}


        private global::DB.ProtoBuf.IExtension extensionObject;
	
		public DiscoverByApplicationRequestMessage() {}

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type match only, so subclass instances never compare equal and Equals stays
            // symmetric.
            if (obj.GetType() != typeof(DiscoverByApplicationRequestMessage))
            {
                return false;
            }

            return this.Equals((DiscoverByApplicationRequestMessage) obj);
        }

        public bool Equals(DiscoverByApplicationRequestMessage other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // object.Equals returns true when both applications are null and otherwise defers to
            // ApplicationReferenceMessage's own Equals; the enum compares with ==.
            return object.Equals(other._Application, this._Application) && other._Location == this._Location;
        }

        public override int GetHashCode()
        {
            // Hashes the same fields Equals compares, so equal requests hash alike; mutating
            // either field while used as a key changes the hash.
            return HashCodeHelper.Combine(HashCodeHelper.GetHashCode(this._Application), HashCodeHelper.GetHashCode(this._Location));
        }
        
        #region Implementation of IExtensible<DiscoverByApplicationRequestMessage>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
         }
		#endregion
    }
}
