/*
 * Requests discovery by action reference, carrying the required action and a Location that
 * defaults to DiscoveryLocation.Local. Equality and hashing cover exactly those two fields, so
 * equal requests hash alike.
 */
using System.Diagnostics.CodeAnalysis;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	[ProtoContract(Name=@"DiscoverByActionRequestMessage")]
	[global::System.Serializable, ExcludeFromCodeCoverage]
	internal class DiscoverByActionRequestMessage : global::DB.ProtoBuf.IExtensible
	{
		private ActionReferenceMessage _Action;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Action", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public ActionReferenceMessage Action
		{
			get { return _Action; }
			set { _Action = value; }
		}
		/// <summary>
		/// The initializer and DefaultValue both give Local, so a request that never sets Location
		/// reads as Local.
		/// </summary>
		private DiscoveryLocation _Location = DiscoveryLocation.Local;
		/// <summary>
		/// TwosComplement writes the enum's integer value as a plain varint.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"Location", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement), System.ComponentModel.DefaultValue(DiscoveryLocation.Local)]
        public DiscoveryLocation Location
		{
			get { return _Location; }
			set { _Location = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Exact type comparison keeps the relation symmetric when subclasses are involved.
			if (obj.GetType() != typeof (DiscoverByActionRequestMessage)) return false;
			return Equals((DiscoverByActionRequestMessage) obj);
		}

		public bool Equals(DiscoverByActionRequestMessage other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			return Equals(other._Action, _Action) && other._Location == _Location;
		}

		public override int GetHashCode()
		{
			return DB.ProtoBuf.Common.HashCodeHelper.Combine(
                    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<ActionReferenceMessage>(_Action),
				    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<DiscoveryLocation>(_Location));
		}
		/// <summary>
		/// Extension data held here plays no part in Equals or GetHashCode.
		/// </summary>
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
}
