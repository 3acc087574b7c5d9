#region Using Directives

using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using BrariVan.Common;

#endregion

namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Represents the metadata context to define the order of execution.
    /// </summary>
    [Serializable, DataContract(Name = "OrderMetadataContext"), ImmutableObject(true)]
    public sealed class OrderMetadataContext : BaseMetadataContext
    {
        /// <summary>
        /// Order values can be any long, including negatives; this type places no bounds on them.
        /// </summary>
        [DataMember(Name = "order")]
        private readonly long _order;

        public OrderMetadataContext(long order)
        {
            _order = order;
        }

        /// <summary>
        /// Gets the order.
        /// </summary>
        public long Order
        {
            get { return _order; }
        }

        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor"> The visitor. </param>
        public override void Accept(IMetadataContextVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Equalses the core.
        /// </summary>
        /// <param name="other"> The other. </param>
        /// <returns> </returns>
        protected override bool EqualsCore(BaseMetadataContext other)
        {
            var context = (OrderMetadataContext)other;
            return _order == context._order;
        }

        /// <summary>
        /// Gets the hash code core.
        /// </summary>
        /// <returns> </returns>
        protected override int GetHashCodeCore()
        {
            // Hash of the long order value, consistent with equality on that value.
            return _order.GetHashCode();
        }
    }
}
