/*
 * Asks for discovery by message types: a required input message, an optional output message and a
 * DiscoveryLocation that defaults to Local. Equality covers all three fields. A request with no
 * output message is therefore distinct from one naming an output, while two requests that both
 * omit it compare equal.
 */
using global::System;
using global::System.Collections.Generic;
using global::DB.ProtoBuf;
using global::DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name="DiscoverByParametersRequestMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class DiscoverByParametersRequestMessage : global::DB.ProtoBuf.IExtensible
    {
  		private MessageReferenceMessage _InputMessage;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name="InputMessage", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public MessageReferenceMessage InputMessage
  		{
  			get { return this._InputMessage; }
  			set { this._InputMessage = value; }
  		}


  		/// <summary>
  		/// Optional with a null default; object.Equals returns true for two nulls, so two requests
  		/// both leaving it unset are equal on this field.
  		/// </summary>
  		private MessageReferenceMessage _OutputMessage;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name="OutputMessage", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(null)]
  		public MessageReferenceMessage OutputMessage
  		{
  			get { return this._OutputMessage; }
  			set { this._OutputMessage = value; }
  		}


  		/// <summary>
  		/// Initializer and DefaultValue both give Local, so an unset Location reads as Local;
  		/// change both together.
  		/// </summary>
  		private DiscoveryLocation _Location = DiscoveryLocation.Local;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name="Location", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag), global::System.ComponentModel.DefaultValue(DiscoveryLocation.Local)]
  		public DiscoveryLocation Location
  		{
  			get { return this._Location; }
  			set { this._Location = value; }
  		}


        private global::DB.ProtoBuf.IExtension extensionObject;
	
		public DiscoverByParametersRequestMessage() {}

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
            if (obj.GetType() != typeof(DiscoverByParametersRequestMessage))
            {
                return false;
            }

            return this.Equals((DiscoverByParametersRequestMessage) obj);
        }

        public bool Equals(DiscoverByParametersRequestMessage other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares input, then output, then location, stopping at the first mismatch;
            // undeclared extension fields are ignored.
            return object.Equals(other._InputMessage, this._InputMessage) && object.Equals(other._OutputMessage, this._OutputMessage) && other._Location == this._Location;
        }

        public override int GetHashCode()
        {
            // Folds input and output hashes first, then the location hash; a field added to the
            // contract belongs here and in Equals.
            return HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.GetHashCode(this._InputMessage), HashCodeHelper.GetHashCode(this._OutputMessage)), HashCodeHelper.GetHashCode(this._Location));
        }
        
        #region Implementation of IExtensible<DiscoverByParametersRequestMessage>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
         }
		#endregion
    }
}
