using System;
using System.Runtime.Serialization;
using System.Windows;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about size.
    /// </summary>
    [Serializable]
    [DataContract(Name = "size", Namespace = "autobahn")]
    public sealed class SizeMetadata :
        BaseLeafMetadata
    {
        /// <summary>
        /// Each size is nullable; null means no value was given for that bound.
        /// </summary>
        [DataMember(Name = "value", IsRequired = true, Order = 0)]
        private readonly Size? _size;

        /// <summary>
        /// Min and max share Order 1, so their relative order in stored data follows the
        /// serializer's tie rule, by name.
        /// </summary>
        [DataMember(Name = "minValue", IsRequired = true, Order = 1)]
        private readonly Size? _minSize;

        [DataMember(Name = "maxValue", IsRequired = true, Order = 1)]
        private readonly Size? _maxSize;

        /// <summary>
        /// Returns the <see cref="SizeMetadata"/> type.
        /// </summary>
        /// <param name="size">The view size.</param>
        /// <param name="minSize">The view min size.</param>
        /// <param name="maxSize">The view max size.</param>
        public SizeMetadata(Size? size, Size? minSize, Size? maxSize)
        {
            // No check that min is below max or that size lies between them; any mix is kept as
            // given.
            _size       = size;
            _minSize    = minSize;
            _maxSize    = maxSize;
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        public Size? Size => _size;

        /// <summary>
        /// Gets the min size.
        /// </summary>
        public Size? MinSize => _minSize;

        /// <summary>
        /// Gets the max size.
        /// </summary>
        public Size? MaxSize => _maxSize;

        protected override void AcceptCore(IUiMetadataVisitor visitor) =>
            visitor.Visit(this);
    }
}
