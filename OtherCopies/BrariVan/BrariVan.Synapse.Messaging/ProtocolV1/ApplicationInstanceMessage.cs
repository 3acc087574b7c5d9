/*
 * Identifies one application instance: an ApplicationReferenceMessage, a signed instance number
 * and an optional BrokerReference. RouteMessage embeds it as its Application field, so this
 * class's equality is part of route equality. Equals and GetHashCode cover all three fields and
 * ignore undeclared extension data.
 */
using global::System;
using global::System.Collections.Generic;
using global::DB.ProtoBuf;
using global::DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name="ApplicationInstanceMessage")]
    internal class ApplicationInstanceMessage : global::DB.ProtoBuf.IExtensible
    {
  		private ApplicationReferenceMessage _ApplicationReference;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name="ApplicationReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public ApplicationReferenceMessage ApplicationReference
  		{
  			get { return this._ApplicationReference; }
  			set { this._ApplicationReference = value; }
  		}


  		/// <summary>
  		/// ZigZag writes instance 0 as 0, 2 as 4 and -1 as 1.
  		/// </summary>
  		private int _ApplicationInstance;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = true, Name="ApplicationInstance", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag)]
  		public int ApplicationInstance
  		{
  			get { return this._ApplicationInstance; }
  			set { this._ApplicationInstance = value; }
  		}


  		/// <summary>
  		/// Optional with a null default; two instances without a broker are equal on this field,
  		/// while a set broker is compared by its Id and MachineName.
  		/// </summary>
  		private BrokerReference _Broker;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name="Broker", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(null)]
  		public BrokerReference Broker
  		{
  			get { return this._Broker; }
  			set { this._Broker = value; }
  		}


        private global::DB.ProtoBuf.IExtension extensionObject;
	
		public ApplicationInstanceMessage() {}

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

            // Exact type match only, so subclasses never compare equal and Equals stays symmetric.
            if (obj.GetType() != typeof(ApplicationInstanceMessage))
            {
                return false;
            }

            return this.Equals((ApplicationInstanceMessage) obj);
        }

        public bool Equals(ApplicationInstanceMessage other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // A field added to the contract belongs both here and in GetHashCode; hashing a field
            // that Equals skips would give equal instances different hashes.
            return object.Equals(other._ApplicationReference, this._ApplicationReference) && other._ApplicationInstance == this._ApplicationInstance && object.Equals(other._Broker, this._Broker);
        }

        public override int GetHashCode()
        {
            // Every hashed field has a setter, so an instance must not change while it is a
            // dictionary or set key.
            return HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.GetHashCode(this._ApplicationReference), HashCodeHelper.GetHashCode(this._ApplicationInstance)), HashCodeHelper.GetHashCode(this._Broker));
        }
        
        #region Implementation of IExtensible<ApplicationInstanceMessage>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
         }
		#endregion
    }
}
