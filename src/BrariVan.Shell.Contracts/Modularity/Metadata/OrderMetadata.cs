/*
 * Leaf metadata carrying a non-negative integer position. The constructor rejects negative values,
 * and equality and hashing depend on the integer alone.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about an order.
    /// </summary>
    [Serializable]
    [DataContract(Name = "order", Namespace = "autobahn")]
    public sealed class OrderMetadata :
        BaseLeafMetadata, IEquatable<OrderMetadata>
    {
        [DataMember(Name = "value", IsRequired = true, Order = 0)]
        private readonly int _order;

        /// <summary>
        /// Returns a new <see cref="OrderMetadata"/> type.
        /// </summary>
        /// <param name="order">The order.</param>
        public OrderMetadata(int order)
        {
            // Zero is allowed: OrderMetadata(0) passes this check, while OrderMetadata(-1) throws
            // here.
            Guard.ArgumentSatisfies(order >= 0, nameof(order), "Order should be greater or equals to zero.");
            _order = order;
        }

        /// <summary>
        /// Gets the order.
        /// </summary>
        public int Order => _order;

        public override bool Equals(object obj) => Equals(obj as OrderMetadata);

        public bool Equals(OrderMetadata other)
        {
            if (other is null)
            {
                return false;
            }
            // Two separate instances built with 2 compare equal, because only the integer is
            // compared.
            return other._order == _order;
        }

        /// <summary>
        /// Int32 hashes to its own value, so an order of 3 hashes to 3.
        /// </summary>
        public override int GetHashCode() => _order.GetHashCode();

        protected override void AcceptCore(IUiMetadataVisitor visitor) => visitor.Visit(this);
    }
}
