using System;
using System.Runtime.Serialization;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about style.
    /// </summary>
    /// <typeparam name="T">Style type.</typeparam>
    [Serializable]
    [DataContract(Name = "componentStyle", Namespace = "autobahn")]
    public sealed class ComponentStyleMetadata<T> : BaseLeafMetadata
    {
        /// <summary>
        /// Serialized under the name "key" though it holds the style; renaming it breaks stored
        /// data.
        /// </summary>
        [DataMember(Name = "key", IsRequired = true, Order = 0)]
        private readonly T _style;

        /// <summary>
        /// Returns a new <see cref="ComponentStyleMetadata{T}"/> type.
        /// </summary>
        /// <param name="style">The style.</param>
        public ComponentStyleMetadata(T style)
        {
            _style = style;
        }

        /// <summary>
        /// Gets the style.
        /// </summary>
        public T Style => _style;

        /// <summary>
        /// Overload resolution picks the Visit overload for this closed generic type at compile
        /// time.
        /// </summary>
        protected override void AcceptCore(IUiMetadataVisitor visitor) =>
            visitor.Visit(this);
    }
}
