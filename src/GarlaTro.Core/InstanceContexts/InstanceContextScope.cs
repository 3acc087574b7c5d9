/*
 * Wraps a single context and answers a lookup only for that exact context type under an applicable
 * key. Clone returns this same scope when the context's Clone hands back the same instance.
 */
using BrariVan.Common;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core.InstanceContexts
{
    internal sealed class InstanceContextScope<TContext> : BaseInstanceContextScope
        where TContext : IInstanceContext
    {
        private readonly IInstanceContext _context;

        public InstanceContextScope(IInstanceContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            _context = context;
        }

        public override IInstanceContextScope Clone()
        {
            var context = _context.Clone();

            if (context == _context)
            {
                return this;
            }

            return new InstanceContextScope<TContext>(context);
        }

        public override bool TryGetContext<T>(InstanceContextKey contextKey, out T context)
        {
            // T must equal TContext exactly, so asking for a base interface returns false even
            // when the stored context implements it. The key test is left to IsApplicableTo on the
            // requested key.
            if (contextKey.IsApplicableTo(_context.ContextKey) && typeof(T) == typeof(TContext))
            {
                context = (T)_context;
                return true;
            }

            context = default(T);
            return false;
        }
    }
}
