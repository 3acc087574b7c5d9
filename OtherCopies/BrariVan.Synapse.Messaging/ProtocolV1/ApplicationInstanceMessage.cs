/*
 * Describes one running instance of an application as a protobuf contract: a required application
 * reference, a required int instance number and an optional broker. Equality covers all three
 * fields. The hash code is built from the same three fields in the same order, so equal messages
 * hash alike and can serve as dictionary keys. Extension data kept by the serializer is left out
 * of both.
 */
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	[ProtoContract(Name=@"ApplicationInstanceMessage")]
	[global::System.Serializable]
	internal class ApplicationInstanceMessage : global::DB.ProtoBuf.IExtensible
	{
		private ApplicationReferenceMessage _ApplicationReference;
		/// <summary>
		/// Tags 1 to 3 identify the fields on the wire, so renumbering one breaks exchange with
		/// peers built against the old contract.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ApplicationReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public ApplicationReferenceMessage ApplicationReference
		{
			get { return _ApplicationReference; }
			set { _ApplicationReference = value; }
		}
		private int _ApplicationInstance;
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"ApplicationInstance", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
        public int ApplicationInstance
		{
			get { return _ApplicationInstance; }
			set { _ApplicationInstance = value; }
		}
		/// <summary>
		/// Optional: the null initializer matches DefaultValue(null), so a message that carries no
		/// broker has Broker null.
		/// </summary>
		private BrokerReference _Broker = null;
		[global::DB.ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"Broker", DataFormat = global::DB.ProtoBuf.DataFormat.Default), System.ComponentModel.DefaultValue(null)]
		public BrokerReference Broker
		{
			get { return _Broker; }
			set { _Broker = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Exact type check, so an instance of a subclass never equals a base instance even
			// when the fields match.
			if (obj.GetType() != typeof (ApplicationInstanceMessage)) return false;
			return Equals((ApplicationInstanceMessage) obj);
		}

		public bool Equals(ApplicationInstanceMessage other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			// Static object.Equals gives true when both sides are null and otherwise calls the
			// nested object's own Equals override.
			return Equals(other._ApplicationReference, _ApplicationReference) && other._ApplicationInstance == _ApplicationInstance && Equals(other._Broker, _Broker);
		}

		public override int GetHashCode()
		{
			return DB.ProtoBuf.Common.HashCodeHelper.Combine(
                DB.ProtoBuf.Common.HashCodeHelper.Combine(
                    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<ApplicationReferenceMessage>(_ApplicationReference),
				    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<int>(_ApplicationInstance)),
				    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<BrokerReference>(_Broker));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
}
