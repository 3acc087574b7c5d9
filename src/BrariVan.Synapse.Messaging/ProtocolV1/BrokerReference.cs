/*
 * Identifies a broker by a required Guid Id and an optional machine name that defaults to an empty
 * string. Equality needs both Id and MachineName to match, so the same Id paired with a different
 * machine name is a different reference. The hash uses the same pair.
 */
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	[ProtoContract(Name=@"BrokerReference")]
	[global::System.Serializable]
	internal class BrokerReference : global::DB.ProtoBuf.IExtensible
	{
		private DB.ProtoBuf.Common.Guid _Id;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Id", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public DB.ProtoBuf.Common.Guid Id
		{
			get { return _Id; }
			set { _Id = value; }
		}
		/// <summary>
		/// The empty-string initializer matches DefaultValue(""), so an unset name reads as ""
		/// rather than null.
		/// </summary>
		private string _MachineName = "";
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"MachineName", DataFormat = global::DB.ProtoBuf.DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string MachineName
		{
			get { return _MachineName; }
			set { _MachineName = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof (BrokerReference)) return false;
			return Equals((BrokerReference) obj);
		}

		public bool Equals(BrokerReference other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			// MachineName is compared with string equality, which is ordinal and case-sensitive.
			return Equals(other._Id, _Id) && Equals(other._MachineName, _MachineName);
		}

		public override int GetHashCode()
		{
			return DB.ProtoBuf.Common.HashCodeHelper.Combine(
                    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<DB.ProtoBuf.Common.Guid>(_Id),
				    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<string>(_MachineName));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
}
