/*
 * Joins two scopes into one that answers context lookups from the first and falls back to the
 * second, which lets an inner scope shadow an outer one.
 */
using BrariVan.Common;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core.InstanceContexts
{
    internal sealed class CombineInstanceContextScope : BaseInstanceContextScope
    {
        private readonly IInstanceContextScope _first;
        private readonly IInstanceContextScope _second;

        public CombineInstanceContextScope(IInstanceContextScope first, IInstanceContextScope second)
        {
            Guard.ArgumentIsNotNull(first, nameof(first));
            Guard.ArgumentIsNotNull(second, nameof(second));

            _first = first;
            _second = second;
        }

        public override IInstanceContextScope Clone()
        {
            var first = _first.Clone();
            var second = _second.Clone();

            // Reuses this instance when neither part produced a new copy, so cloning an unchanged
            // pair allocates nothing.
            if (first == _first && _second == second)
            {
                return this;
            }

            return new CombineInstanceContextScope(first, second);
        }

        public override bool TryGetContext<T>(InstanceContextKey contextKey, out T context)
        {
            // The second lookup runs only when the first fails. Its out value then replaces the
            // default left by the first.
            return _first.TryGetContext<T>(contextKey, out context)
                || _second.TryGetContext<T>(contextKey, out context);
        }
    }
}
