using System;
using System.Runtime.Serialization;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about an selecton.
    /// </summary>
    [Serializable]
    [DataContract(Name = "isSelection", Namespace = "autobahn")]
    public sealed class SelectionMetadata :
        BaseLeafMetadata, IEquatable<SelectionMetadata>
    {
        /// <summary>
        /// The contract name is "isSelection" while the member is "value"; both names are part of
        /// stored data.
        /// </summary>
        [DataMember(Name = "value", IsRequired = true, Order = 0)]
        private readonly bool _isSelected;

        /// <summary>
        /// Returns a new <see cref="SelectionMetadata"/> type.
        /// </summary>
        /// <param name="isSelected">The value for selection.</param>
        public SelectionMetadata(bool isSelected)
        {
            _isSelected = isSelected;
        }

        /// <summary>
        /// Gets the value for selection.
        /// </summary>
        public bool IsSelected => _isSelected;

        public override bool Equals(object obj) => Equals(obj as SelectionMetadata);

        public bool Equals(SelectionMetadata other)
        {
            if (other is null)
            {
                return false;
            }

            return other._isSelected == _isSelected;
        }

        /// <summary>
        /// Maps true to 1 and false to 0, in line with Equals, which compares only the flag.
        /// </summary>
        public override int GetHashCode() => _isSelected ? 1 : 0;

        protected override void AcceptCore(IUiMetadataVisitor visitor) => visitor.Visit(this);
    }
}
