/*
 * Carries a single long Epoch value, and two heartbeats are equal exactly when their Epoch values
 * match.
 */
using System.Diagnostics.CodeAnalysis;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	[ProtoContract(Name=@"HeartbeatMessage")]
	[global::System.Serializable, ExcludeFromCodeCoverage]
	internal class HeartbeatMessage : global::DB.ProtoBuf.IExtensible
	{
		/// <summary>
		/// A long with TwosComplement, so a negative value is written as a full ten-byte varint.
		/// </summary>
		private long _Epoch;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Epoch", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
        public long Epoch
		{
			get { return _Epoch; }
			set { _Epoch = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof (HeartbeatMessage)) return false;
			return Equals((HeartbeatMessage) obj);
		}

		public bool Equals(HeartbeatMessage other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			return other._Epoch == _Epoch;
		}

		public override int GetHashCode()
		{
			// Hashes the single field, consistent with Equals comparing only Epoch.
			return DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<long>(_Epoch);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
}
