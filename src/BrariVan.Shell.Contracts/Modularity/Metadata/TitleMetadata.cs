/*
 * Leaf metadata holding a title string that must be non-null, with equality and hashing both
 * ordinal.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about a title.
    /// </summary>
    [Serializable]
    [DataContract(Name = "title", Namespace = "autobahn")]
    public sealed class TitleMetadata :
        BaseLeafMetadata,
        IEquatable<TitleMetadata>
    {
        [DataMember(Name = "value", IsRequired = true, Order = 0)]
        private readonly string _title;

        /// <summary>
        /// Returns a new <see cref="TitleMetadata"/> type.
        /// </summary>
        /// <param name="title">The title.</param>
        public TitleMetadata(string title)
        {
            Guard.ArgumentIsNotNull(title, nameof(title));

            _title = title;
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title => _title;

        public override bool Equals(object obj) => Equals(obj as TitleMetadata);

        public bool Equals(TitleMetadata other)
        {
            if (other is null)
            {
                return false;
            }
            // String == is ordinal and case-sensitive, so "File" and "file" differ.
            return other._title == _title;
        }

        /// <summary>
        /// The ordinal hash matches the ordinal == above, so equal titles always produce equal
        /// hashes.
        /// </summary>
        public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(_title);

        protected override void AcceptCore(IUiMetadataVisitor visitor) => visitor.Visit(this);
    }
}
