using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;
#if !NET_PROJECT
using System.Runtime.Serialization.Formatters;
#endif

namespace GarlaTro.Contracts.Metadata
{
    /// <summary> Represents the prerequisite batch started metadata. </summary>
    [Serializable]
    [DataContract(Name = "BatchStartedMetadata")]
    [ImmutableObject(true)]
    public sealed class BatchStartedMetadata : BaseMetadata, IEquatable<BatchStartedMetadata>
    {
        #region object Members

        /// <summary> Determines whether the specified object is equal to the current <see cref="BatchStartedMetadata"/>. </summary>
        /// <param name="obj"> The object to compare with the current <see cref="BatchStartedMetadata"/>. </param>
        /// <returns>
        /// 	<c>true</c> if the specified object is equal to the current <see cref="BatchStartedMetadata"/>; otherwise, <c>false</c>.
        /// </returns>
        public override Boolean Equals(Object obj)
        {
            return Equals(obj as BatchStartedMetadata);
        }

        #endregion

        #region IEquatable<BatchStartedMetadata> Members

        /// <summary> Determines whether the specified batch started metadata is equal to the current <see cref="BatchStartedMetadata"/>. </summary>
        /// <param name="other"> The prerequisite batch started metadata to compare with the current <see cref="BatchStartedMetadata"/>. </param>
        /// <returns>
        /// 	<c>true</c> if the specified batch started metadata is equal to the current <see cref="BatchStartedMetadata"/>; otherwise, <c>false</c>.
        /// </returns>
        public Boolean Equals(BatchStartedMetadata other)
        {
            return other != null;
        }

        #endregion

        /// <summary> Gets the hash code value. </summary>
        /// <returns> Hash code value. </returns>
        public override int GetHashCode()
        {
            return 0;
        }

        public override void Accept(IMetadataVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, nameof(visitor));

            visitor.Visit(this);
        }
    }
}
