using System;
using System.ComponentModel;
using GarlaTro.Contracts.Metadata;
using BrariVan.Common;

namespace GarlaTro.Core.Metadata
{
    /// <summary>
    /// Provides a simple order for metadata values.
    /// This structure can not be inherited.
    /// </summary>
    /// <see cref="T:GarlaTro.Core.Metadata.MetadataOrderSource" />
    /// <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" />
    [ImmutableObject(true)]
    public struct MetadataOrder : IEquatable<MetadataOrder>, IComparable<MetadataOrder>
    {
        #region Private Constructors

        /// <summary>
        /// The step is the gap to the next sibling, and levelCapacity is how many children one step
        /// is split into when NextLevel is called.
        /// </summary>
        internal MetadataOrder(Int64 order, Int64 step, Int16 levelCapacity)
        {
            _order = order;
            _step = step;
            _levelCapacity = levelCapacity;
        }
        #endregion

        #region Public Methods

        /// <summary>Indicates whether the values of two specified <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" /> objects are equal.</summary>
        /// <returns>
        /// <see langword="true" /> if <paramref name="left" /> and <paramref name="right" /> are equal; otherwise, <see langword="false" />.</returns>
        /// <param name="left">
        /// A <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" /> object.
        /// </param>
        /// <param name="right">
        /// A <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" /> object.
        /// </param>
        public static Boolean operator ==(MetadataOrder left, MetadataOrder right)
        {
            return left.Equals(right);
        }

        /// <summary>Indicates whether the values of two specified <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" /> objects are not equal.</summary>
        /// <returns>
        /// <see langword="true" /> if <paramref name="left" /> and <paramref name="right" /> are not equal; otherwise, <see langword="false" />.</returns>
        /// <param name="left">
        /// A <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" /> object.
        /// </param>
        /// <param name="right">
        /// A <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" /> object.
        /// </param>
        public static Boolean operator !=(MetadataOrder left, MetadataOrder right)
        {
            return !left.Equals(right);
        }

        /// <summary>Indicates whether a specified <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" />
        /// is greater than another specified <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" />.</summary>
        /// <returns>
        /// <see langword="true" /> if the value of <paramref name="left" /> is greater than the value of <paramref name="right" />;
        /// otherwise, <see langword="false" />.</returns>
        /// <param name="left">
        /// A <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" /> object.
        /// </param>
        /// <param name="right">
        /// A <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" /> object.
        /// </param>
        public static Boolean operator >(MetadataOrder left, MetadataOrder right)
        {
            // Ordering and equality use only _order; values that differ only in step or capacity
            // compare as equal.
            return left._order > right._order;
        }

        /// <summary>Indicates whether a specified <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" />
        /// is less than another specified <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" />.</summary>
        /// <returns>
        /// <see langword="true" /> if the value of <paramref name="left" /> is less than the value of <paramref name="right" />;
        /// otherwise, <see langword="false" />.</returns>
        /// <param name="left">
        /// A <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" /> object.
        /// </param>
        /// <param name="right">
        /// A <see cref="T:GarlaTro.Core.Metadata.MetadataOrder" /> object.
        /// </param>
        public static Boolean operator <(MetadataOrder left, MetadataOrder right)
        {
            return left._order < right._order;
        }

        /// <summary>
        /// Gets the next <see cref="MetadataOrder" />.
        /// </summary>
        public static MetadataOrder operator ++(MetadataOrder order)
        {
            return order.Next();
        }

        /// <summary>
        /// Converts the specific value into the <see cref="MetadataOrder" />.
        /// </summary>
        /// <param name="order">
        /// An 64-bit signed integer to initialize the value of the <see cref="MetadataOrder" />.
        /// </param>
        public static explicit operator MetadataOrder(Int64 order)
        {
            // Step 1 and capacity 1 give consecutive siblings, and NextLevel keeps step 1 (1 / 1),
            // so no real sublevel range exists.
            return new MetadataOrder(order, 1L, 1);
        }

        /// <summary>
        /// Creates a new <see cref="MetadataOrderSource" /> starting with the current <see cref="MetadataOrder" /> value.
        /// </summary>
        public MetadataOrderSource CreateSource()
        {
            // A default struct has step 0, which would make the source return the same value on
            // every call, so a step of 1 is used instead.
            if (_step == 0)
            {
                return new MetadataOrderSource(1, _order, 1);
            }
            else
            {
                return new MetadataOrderSource(_step, _order, _levelCapacity);
            }
        }

        /// <summary>
        /// Associates the current <see cref="MetadataOrder" /> value with the specified metadata.
        /// </summary>
        public OrderedMetadata<TMetadata> ToOrderedMetadata<TMetadata>(TMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");
            return new OrderedMetadata<TMetadata>(metadata, this);
        }

        /// <summary>
        /// Converts the current value into the 64-bit signed integer value.
        /// </summary>
        public Int64 ToLong()
        {
            return _order;
        }

        /// <summary>
        /// Returns the value that is associated with the next metadata.
        /// </summary>
        public MetadataOrder Next()
        {
            // No overflow check: adding the step past Int64.MaxValue wraps to a negative order,
            // which then sorts first.
            return new MetadataOrder(_order + _step, _step, _levelCapacity);
        }

        /// <summary>
        /// Returns the value that is associated with the metadata of the sublevel.
        /// The sublevel must exist.
        /// </summary>
        public MetadataOrder NextLevel()
        {
            // Capacity 0 occurs only on a default struct, and returning this avoids a division by
            // zero.
            if (_levelCapacity == 0)
            {
                return this;
            }
            else
            {
                // Example: step 1000 with capacity 10 gives a child step of 100, so 10 children
                // fit before the next sibling.
                Int64 step = _step / _levelCapacity;
                return new MetadataOrder(_order, step, _levelCapacity);
            }
        }

        /// <summary>Compares this instance to a specified <see cref="MetadataOrder" /> and returns an indication of their relative values.</summary>
        /// <returns>A signed number indicating the relative values of this instance and <paramref name="other" />.Return Value Description This instance is greater than <paramref name="other" />.Zero This instance is equal to <paramref name="other" />.A negative integer This instance is less than <paramref name="other" />.</returns>
        /// <param name="other">A <see cref="MetadataOrder" /> to compare to the current instance.</param>
        public Int32 CompareTo(MetadataOrder other)
        {
            return _order.CompareTo(other._order);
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
                && this.Equals((MetadataOrder)obj);
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="other">
        /// An object to compare with this instance.
        /// </param>
        public Boolean Equals(MetadataOrder other)
        {
            return _order == other._order;
        }

        /// <summary>
        /// Returns the hash code for the current instance.
        /// </summary>
        public override Int32 GetHashCode()
        {
            // Truncating to 32 bits keeps equal orders hashing alike but lets distant orders
            // collide.
            return (Int32)_order;
        }
        #endregion

        #region Private Fields
        private readonly Int64 _order;
        private readonly Int64 _step;
        private readonly Int16 _levelCapacity;
        #endregion
    }
}
