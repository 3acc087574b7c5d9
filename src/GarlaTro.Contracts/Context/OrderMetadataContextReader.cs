/*
 * Finds the first order value in a context tree and stops entering composites once a value is
 * found. ClearValue must be called before the reader is reused, or the old value blocks new ones.
 */
namespace GarlaTro.Contracts.Context
{
    public sealed class OrderMetadataContextReader : BaseMetadataContextVisitor
    {
        private long? _order;

        public long? Order
        {
            get { return _order; }
        }

        public void ClearValue()
        {
            _order = null;
        }

        public override void Visit(OrderMetadataContext context)
        {
            if (!_order.HasValue)
            {
                _order = context.Order;
            }
        }

        public override bool VisitEnter(CompositeMetadataContext context)
        {
            return !_order.HasValue;
        }
    }
}
