using System;
using System.ComponentModel;
using GarlaTro.Contracts.Metadata;
using BrariVan.Common;

namespace GarlaTro.Core.Metadata
{
    /// <summary>
    /// Associates the <see cref="MetadataOrder" /> value with the metadata. 
    /// This structure can not be inherited.
    /// </summary>
    /// <see cref="T:GarlaTro.Core.Metadata.MetadataOrderSource" />
    /// <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" />
    [ImmutableObject(true)]
    public struct OrderedMetadata<TMetadata> : IEquatable<OrderedMetadata<TMetadata>>, IComparable<OrderedMetadata<TMetadata>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrderedMetadata&lt;T&gt;" /> structure.
        /// </summary>
        /// <param name="metadata">
        /// in - Metadata instance.
        /// </param>
        /// <param name="order">
        /// in - Numeric order that is associated with the <paramref name="metadata" />.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="metadata" /> is null.</exception>
        public OrderedMetadata(TMetadata metadata, MetadataOrder order)
        {
            // The null check boxes value-type metadata, which is never null, so for those types it
            // always passes.
            Guard.ArgumentIsNotNull(metadata, "metadata");
            _metadata = metadata;
            _order = order;
        }

        #region Public Properties
        /// <summary>
        /// Gets the metadata instance.
        /// </summary>
        public TMetadata Metadata
        {
            get
            {
                return _metadata;
            }
        }
        /// <summary>
        /// Gets the associated metadata order.
        /// </summary>
        public MetadataOrder Order
        {
            get
            {
                return _order;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>Indicates whether the values of two specified <see cref="T:GarlaTro.Core.Metadata.OrderedMetadata`1" /> objects are equal.</summary>
        /// <returns>
        /// <see langword="true" /> if <paramref name="left" /> and <paramref name="right" /> are equal; otherwise, <see langword="false" />.</returns>
        /// <param name="left">
        /// A <see cref="T:GarlaTro.Core.Metadata.OrderedMetadata`1" /> object.
        /// </param>
        /// <param name="right">
        /// A <see cref="T:GarlaTro.Core.Metadata.OrderedMetadata`1" /> object.
        /// </param>
        public static Boolean operator ==(OrderedMetadata<TMetadata> left, OrderedMetadata<TMetadata> right)
        {
            return left.Equals(right);
        }

        /// <summary>Indicates whether the values of two specified <see cref="T:GarlaTro.Core.Metadata.OrderedMetadata`1" /> objects are not equal.</summary>
        /// <returns>
        /// <see langword="true" /> if <paramref name="left" /> and <paramref name="right" /> are not equal; otherwise, <see langword="false" />.</returns>
        /// <param name="left">
        /// A <see cref="T:GarlaTro.Core.Metadata.OrderedMetadata`1" /> object.
        /// </param>
        /// <param name="right">
        /// A <see cref="T:GarlaTro.Core.Metadata.OrderedMetadata`1" /> object.
        /// </param>
        public static Boolean operator !=(OrderedMetadata<TMetadata> left, OrderedMetadata<TMetadata> right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">
        /// An object to compare with this instance. 
        /// </param>
        public override Boolean Equals(Object obj)
        {
            return obj != null
                && this.GetType() == obj.GetType()
                && this.Equals((OrderedMetadata<TMetadata>)obj);
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="other">
        /// An object to compare with this instance. 
        /// </param>
        public Boolean Equals(OrderedMetadata<TMetadata> other)
        {
            // Equality needs both the same order and equal metadata; default(OrderedMetadata) has
            // null metadata, which equals only other null metadata.
            return other.Order.Equals(_order) && Object.Equals(other.Metadata, _metadata);
        }

        /// <summary>Compares this instance to a specified <see cref="T:GarlaTro.Core.Metadata.OrderedMetadata`1" /> by order and returns an indication of their relative values.</summary>
        /// <returns>A signed number indicating the relative values of this instance and <paramref name="other" />.Return Value Description This instance is greater than <paramref name="other" />.Zero This instance is equal to <paramref name="other" />.A negative integer This instance is less than <paramref name="other" />.</returns>
        /// <param name="other">A <see cref="T:GarlaTro.Core.Metadata.OrderedMetadata`1" /> to compare to the current instance.</param>
        public Int32 CompareTo(OrderedMetadata<TMetadata> other)
        {
            // Sorting looks only at the order, so two unequal instances with the same order
            // compare as 0 and their relative order is undefined.
            return _order.CompareTo(other.Order);
        }

        /// <summary>
        /// Returns the hash code for the current instance.
        /// </summary>
        public override Int32 GetHashCode()
        {
            // Hashing only the order is consistent with Equals, because equal instances always
            // share an order.
            return _order.GetHashCode();
        }
        #endregion

        #region Private Fields
        private readonly TMetadata _metadata;
        private readonly MetadataOrder _order;
        #endregion
    }
}
