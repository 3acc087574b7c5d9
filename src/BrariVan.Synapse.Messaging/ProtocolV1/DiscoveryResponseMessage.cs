/*
 * Wraps a discovery reply as a repeated list of candidate messages, and an empty list is a valid
 * reply. Equality and hashing depend only on the list contents, compared through SequentialCompare
 * and GetCollectionHashCode.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	[ProtoContract(Name=@"DiscoveryResponseMessage")]
	[global::System.Serializable, ExcludeFromCodeCoverage]
	internal class DiscoveryResponseMessage : global::DB.ProtoBuf.IExtensible
	{
		/// <summary>
		/// Readonly and never reassigned, so candidates are added to this same list.
		/// </summary>
		private readonly List<DiscoveryCandidateMessage> _Candidates = new List<DiscoveryCandidateMessage>();
		[global::DB.ProtoBuf.ProtoMember(1, Name=@"Candidates", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public List<DiscoveryCandidateMessage> Candidates
		{
			get { return _Candidates; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof (DiscoveryResponseMessage)) return false;
			return Equals((DiscoveryResponseMessage) obj);
		}

		public bool Equals(DiscoveryResponseMessage other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			// Two distinct lists are never reference-equal, so the contents are compared instead.
			return DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._Candidates, _Candidates);
		}

		public override int GetHashCode()
		{
			// The hash comes from the list contents, matching the content-based Equals.
			return DB.ProtoBuf.Common.HashCodeHelper.GetCollectionHashCode(_Candidates);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
}
