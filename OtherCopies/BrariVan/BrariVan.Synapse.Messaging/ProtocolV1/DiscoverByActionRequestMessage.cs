/*
 * Asks for discovery by action, carrying an ActionReferenceMessage and a DiscoveryLocation that
 * defaults to Local. Equality and hashing cover both fields, so two separately built requests with
 * the same action and location compare equal and hash alike.
 */
using global::System;
using global::System.Collections.Generic;
using global::DB.ProtoBuf;
using global::DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name="DiscoverByActionRequestMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class DiscoverByActionRequestMessage : global::DB.ProtoBuf.IExtensible
    {
  		private ActionReferenceMessage _Action;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name="Action", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public ActionReferenceMessage Action
  		{
  			get { return this._Action; }
  			set { this._Action = value; }
  		}


  		/// <summary>
  		/// Initializer and DefaultValue both give Local, so a request built without setting
  		/// Location carries Local; keep the two in step.
  		/// </summary>
  		private DiscoveryLocation _Location = DiscoveryLocation.Local;
  		/// <summary>
  		/// ZigZag applies to the enum's underlying integer, keeping negative values short on the
  		/// wire.
  		/// </summary>
  		[global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name="Location", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag), global::System.ComponentModel.DefaultValue(DiscoveryLocation.Local)]
  		public DiscoveryLocation Location
  		{
  			get { return this._Location; }
  			set { this._Location = value; }
  		}


        private global::DB.ProtoBuf.IExtension extensionObject;
	
		public DiscoverByActionRequestMessage() {}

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

            // Exact type match only, so subclass instances never compare equal.
            if (obj.GetType() != typeof(DiscoverByActionRequestMessage))
            {
                return false;
            }

            return this.Equals((DiscoverByActionRequestMessage) obj);
        }

        public bool Equals(DiscoverByActionRequestMessage other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // The action goes through object.Equals, so its equality is whatever
            // ActionReferenceMessage defines; the location is an enum compared with ==.
            return object.Equals(other._Action, this._Action) && other._Location == this._Location;
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields Equals compares; changing either through its setter
            // changes the hash.
            return HashCodeHelper.Combine(HashCodeHelper.GetHashCode(this._Action), HashCodeHelper.GetHashCode(this._Location));
        }
        
        #region Implementation of IExtensible<DiscoverByActionRequestMessage>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
         }
		#endregion
    }
}
