/*
 * Carries a discovery result as a list of DiscoveryCandidateMessage entries, its only declared
 * field. Equality and hashing depend solely on that list's contents, so two distinct response
 * objects holding matching candidates compare equal. Undeclared wire fields kept in the extension
 * object play no part in either.
 */
using global::System;
using global::System.Collections.Generic;
using global::DB.ProtoBuf;
using global::DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name="DiscoveryResponseMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class DiscoveryResponseMessage : global::DB.ProtoBuf.IExtensible
    {
  		/// <summary>
  		/// Readonly and initialized at construction, so Candidates is never null; an empty list
  		/// means no candidates, and entries are added to this list rather than a new list being
  		/// assigned.
  		/// </summary>
  		private readonly global::System.Collections.Generic.List<DiscoveryCandidateMessage> _Candidates = new global::System.Collections.Generic.List<DiscoveryCandidateMessage>();
  		[global::DB.ProtoBuf.ProtoMemberAttribute(1, Name="Candidates", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<DiscoveryCandidateMessage> Candidates
        {
            get { return this._Candidates; }
        }


        private global::DB.ProtoBuf.IExtension extensionObject;
	
		public DiscoveryResponseMessage() {}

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

            if (obj.GetType() != typeof(DiscoveryResponseMessage))
            {
                return false;
            }

            return this.Equals((DiscoveryResponseMessage) obj);
        }

        public bool Equals(DiscoveryResponseMessage other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Uses SequenceEqualHelper because object.Equals would compare the two List
            // references, making every pair of separately built responses unequal.
            return SequenceEqualHelper.SequentialCompare(other._Candidates, this._Candidates);
        }

        public override int GetHashCode()
        {
            // The collection hash matches the sequence comparison in Equals, so responses that
            // compare equal also hash alike.
            return HashCodeHelper.GetCollectionHashCode(this._Candidates);
        }
        
        #region Implementation of IExtensible<DiscoveryResponseMessage>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
         }
		#endregion
    }
}
