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
    /// <summary> Represents the prerequisite batch completed metadata. </summary>
    [Serializable]
    [DataContract(Name = "BatchCompletedMetadata")]
    [ImmutableObject(true)]
    public sealed class BatchCompletedMetadata : BaseMetadata, IEquatable<BatchCompletedMetadata>
    {
        #region object Members

        /// <summary> Determines whether the specified object is equal to the current <see cref="BatchCompletedMetadata"/>. </summary>
        /// <param name="obj"> The object to compare with the current <see cref="BatchCompletedMetadata"/>. </param>
        /// <returns>
        /// 	<c>true</c> if the specified object is equal to the current <see cref="BatchCompletedMetadata"/>; otherwise, <c>false</c>.
        /// </returns>
        public override Boolean Equals(Object obj)
        {
            return Equals(obj as BatchCompletedMetadata);
        }

        #endregion

        #region IEquatable<BatchCompletedMetadata> Members

        /// <summary> Determines whether the specified batch completed metadata is equal to the current <see cref="BatchCompletedMetadata"/>. </summary>
        /// <param name="other"> The prerequisite batch completed metadata to compare with the current <see cref="BatchCompletedMetadata"/>. </param>
        /// <returns>
        /// 	<c>true</c> if the specified batch completed metadata is equal to the current <see cref="BatchCompletedMetadata"/>; otherwise, <c>false</c>.
        /// </returns>
        public Boolean Equals(BatchCompletedMetadata other)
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
