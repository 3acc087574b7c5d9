/*
 * Pairs a specific application instance with an ActionReferenceMessage. Because Application is an
 * ApplicationInstanceMessage rather than a bare application reference, equality reaches down
 * through it. Two routes are equal only when the application reference, instance number, broker Id
 * and broker MachineName all match, along with the action.
 */
using global::System;
using global::System.Collections.Generic;
using global::DB.ProtoBuf;
using global::DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name="RouteMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class RouteMessage : global::DB.ProtoBuf.IExtensible
    {
  		/// <summary>
  		/// Holds the whole instance, not just the application; ApplicationInstanceMessage is
  		/// mutable, so changing it after the route is stored as a key changes this route's hash
  		/// too.
  		/// </summary>
  		private ApplicationInstanceMessage _Application;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name="Application", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public ApplicationInstanceMessage Application
  		{
  			get { return this._Application; }
  			set { this._Application = value; }
  		}


  		private ActionReferenceMessage _ActionReference;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name="ActionReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public ActionReferenceMessage ActionReference
  		{
  			get { return this._ActionReference; }
  			set { this._ActionReference = value; }
  		}


        private global::DB.ProtoBuf.IExtension extensionObject;
	
		public RouteMessage() {}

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
            if (obj.GetType() != typeof(RouteMessage))
            {
                return false;
            }

            return this.Equals((RouteMessage) obj);
        }

        public bool Equals(RouteMessage other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Delegates to ApplicationInstanceMessage.Equals and the action's own Equals through
            // object.Equals, which treats two nulls as equal.
            return object.Equals(other._Application, this._Application) && object.Equals(other._ActionReference, this._ActionReference);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields Equals compares, so equal routes hash alike.
            return HashCodeHelper.Combine(HashCodeHelper.GetHashCode(this._Application), HashCodeHelper.GetHashCode(this._ActionReference));
        }
        
        #region Implementation of IExtensible<RouteMessage>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
         }
		#endregion
    }
}
