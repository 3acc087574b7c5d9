/*
 * Wraps a serialized payload for transport: a request id Guid, a PayloadMessageType tag for the
 * bytes, and the raw payload bytes, all three required. Equality compares the id, the type and the
 * byte contents. The hash uses a content hash of the array, so two envelopes holding separate but
 * identical byte arrays are equal and hash alike.
 */
using System.Diagnostics.CodeAnalysis;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	[ProtoContract(Name=@"EnvelopeMessage")]
	[global::System.Serializable, ExcludeFromCodeCoverage]
	internal class EnvelopeMessage : global::DB.ProtoBuf.IExtensible
	{
		private DB.ProtoBuf.Common.Guid _RequestId;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"RequestId", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public DB.ProtoBuf.Common.Guid RequestId
		{
			get { return _RequestId; }
			set { _RequestId = value; }
		}
		private PayloadMessageType _PayloadType;
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"PayloadType", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
        public PayloadMessageType PayloadType
		{
			get { return _PayloadType; }
			set { _PayloadType = value; }
		}
		/// <summary>
		/// The setter stores the array reference as given, so changing the array afterwards changes
		/// the envelope and its hash.
		/// </summary>
		private byte[] _PayloadData;
		[global::DB.ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"PayloadData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public byte[] PayloadData
		{
			get { return _PayloadData; }
			set { _PayloadData = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof (EnvelopeMessage)) return false;
			return Equals((EnvelopeMessage) obj);
		}

		public bool Equals(EnvelopeMessage other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			// Byte arrays compare by reference under Equals, so SequentialCompare is used on the
			// contents.
			return Equals(other._RequestId, _RequestId) && other._PayloadType == _PayloadType && DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._PayloadData, _PayloadData);
		}

		public override int GetHashCode()
		{
			// GetArrayHashCode hashes the array rather than its reference, in line with the
			// content comparison in Equals.
			return DB.ProtoBuf.Common.HashCodeHelper.Combine(
                DB.ProtoBuf.Common.HashCodeHelper.Combine(
                    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<DB.ProtoBuf.Common.Guid>(_RequestId),
				    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<PayloadMessageType>(_PayloadType)),
				    DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(_PayloadData));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
}
