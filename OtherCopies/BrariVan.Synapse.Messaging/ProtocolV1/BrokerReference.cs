/*
 * Protobuf contract pairing an Id with an optional machine name. ApplicationInstanceMessage and
 * DiscoveryCandidateMessage embed it as their optional Broker field. Equality and hashing are
 * value-based over those two fields only.
 */
using global::System;
using global::System.Collections.Generic;
using global::DB.ProtoBuf;
using global::DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name="BrokerReference")]
    internal class BrokerReference : global::DB.ProtoBuf.IExtensible
    {
  		private global::DB.ProtoBuf.Common.Guid _Id;
  		/// <summary>
  		/// Field number 1 is Id's identity on the wire; renumbering it stops this class reading
  		/// messages written with the old number.
  		/// </summary>
  		[global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name="Id", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public global::DB.ProtoBuf.Common.Guid Id
  		{
  			get { return this._Id; }
  			set { this._Id = value; }
  		}


  		/// <summary>
  		/// The initializer matches the DefaultValue attribute, so a new instance already holds the
  		/// declared default; keep the two in step.
  		/// </summary>
  		private string _MachineName = "";
  		[global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name="MachineName", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
  		public string MachineName
  		{
  			get { return this._MachineName; }
  			set { this._MachineName = value; }
  		}


        /// <summary>
        /// Holds wire fields this contract does not declare; neither Equals nor GetHashCode reads
        /// it, so references differing only there are equal.
        /// </summary>
        private global::DB.ProtoBuf.IExtension extensionObject;
	
		public BrokerReference() {}

        /// <summary>
        /// Requires the exact runtime type, so a subclass instance never compares equal, which
        /// keeps Equals symmetric.
        /// </summary>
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

            if (obj.GetType() != typeof(BrokerReference))
            {
                return false;
            }

            return this.Equals((BrokerReference) obj);
        }

        public bool Equals(BrokerReference other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Static object.Equals returns true for two nulls and false for one null before
            // calling the instance Equals.
            return object.Equals(other._Id, this._Id) && object.Equals(other._MachineName, this._MachineName);
        }

        public override int GetHashCode()
        {
            // Hashes exactly the fields Equals compares; both have setters, so mutating an
            // instance while it is a dictionary key changes its hash and strands it.
            return HashCodeHelper.Combine(HashCodeHelper.GetHashCode(this._Id), HashCodeHelper.GetHashCode(this._MachineName));
        }
        
        #region Implementation of IExtensible<BrokerReference>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
         }
		#endregion
    }
}
