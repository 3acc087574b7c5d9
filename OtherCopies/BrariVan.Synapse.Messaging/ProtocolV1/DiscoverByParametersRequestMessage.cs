/*
 * Requests discovery by message types: a required input message reference, an optional output
 * message reference, and a Location that defaults to Local. A null OutputMessage is a legal state,
 * and Equals counts two requests that both leave it null as matching on that field. Equality and
 * hashing cover the same three fields in the same order.
 */
using System.Diagnostics.CodeAnalysis;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	[ProtoContract(Name=@"DiscoverByParametersRequestMessage")]
	[global::System.Serializable, ExcludeFromCodeCoverage]
	internal class DiscoverByParametersRequestMessage : global::DB.ProtoBuf.IExtensible
	{
		private MessageReferenceMessage _InputMessage;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"InputMessage", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public MessageReferenceMessage InputMessage
		{
			get { return _InputMessage; }
			set { _InputMessage = value; }
		}
		/// <summary>
		/// Optional: stays null unless set, matching DefaultValue(null).
		/// </summary>
		private MessageReferenceMessage _OutputMessage = null;
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"OutputMessage", DataFormat = global::DB.ProtoBuf.DataFormat.Default), System.ComponentModel.DefaultValue(null)]
		public MessageReferenceMessage OutputMessage
		{
			get { return _OutputMessage; }
			set { _OutputMessage = value; }
		}
		/// <summary>
		/// Location is tag 3 here but tag 2 in the action request, so the two request types do not
		/// share tag numbers for it.
		/// </summary>
		private DiscoveryLocation _Location = DiscoveryLocation.Local;
		[global::DB.ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"Location", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement), System.ComponentModel.DefaultValue(DiscoveryLocation.Local)]
        public DiscoveryLocation Location
		{
			get { return _Location; }
			set { _Location = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof (DiscoverByParametersRequestMessage)) return false;
			return Equals((DiscoverByParametersRequestMessage) obj);
		}

		public bool Equals(DiscoverByParametersRequestMessage other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			// The input and output references are compared by their own Equals and Location by
			// enum value, and all three must match.
			return Equals(other._InputMessage, _InputMessage) && Equals(other._OutputMessage, _OutputMessage) && other._Location == _Location;
		}

		public override int GetHashCode()
		{
			// Nested Combine calls hash input with output first, then fold in Location, the same
			// fields that Equals checks.
			return DB.ProtoBuf.Common.HashCodeHelper.Combine(
                DB.ProtoBuf.Common.HashCodeHelper.Combine(
                    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<MessageReferenceMessage>(_InputMessage),
				    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<MessageReferenceMessage>(_OutputMessage)),
				    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<DiscoveryLocation>(_Location));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
}
