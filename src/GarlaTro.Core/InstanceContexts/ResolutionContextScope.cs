/*
 * Holds one resolution context for the empty key and creates further contexts on demand, one per
 * distinct key. It answers only lookups for IResolutionContext. Clone clones every context,
 * including the default one, into a new scope.
 */
using System.Collections.Generic;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core.InstanceContexts
{
    internal sealed class ResolutionContextScope : BaseInstanceContextScope
    {
        private readonly IResolutionContext _defaultContext;
        /// <summary>
        /// Holds the contexts for non-empty keys. They are searched linearly, and locking the list
        /// itself guards them.
        /// </summary>
        private readonly List<IResolutionContext> _contexts;

        public ResolutionContextScope()
        {
            _contexts = new List<IResolutionContext>();
            _defaultContext = new ResolutionContext(InstanceContextKey.Empty);
        }

        private ResolutionContextScope(IResolutionContext defaultContext, List<IResolutionContext> contexts)
        {
            _contexts = contexts;
            _defaultContext = defaultContext;
        }

        private static readonly System.Converter<IResolutionContext, IResolutionContext> CloneConverter
            = delegate (IResolutionContext context) { return context.Clone(); };

        public override IInstanceContextScope Clone()
        {
            List<IResolutionContext> contexts;

            // The list is locked while converting, so a context added concurrently by GetContext
            // is either fully included or not included at all.
            lock (_contexts)
            {
                contexts = _contexts.ConvertAll(CloneConverter);
            }

            return new ResolutionContextScope(_defaultContext.Clone(), contexts);
        }

        public override bool TryGetContext<T>(InstanceContextKey contextKey, out T context)
        {
            // T must be exactly IResolutionContext. For that type the lookup never fails, because
            // a missing key creates a new context.
            if (typeof(T) != typeof(IResolutionContext))
            {
                context = default(T);
                return false;
            }

            context = (T)GetContext(contextKey);
            return true;
        }

        private IResolutionContext GetContext(InstanceContextKey contextKey)
        {
            // The empty key maps straight to the default context, with no locking or search.
            if (contextKey == InstanceContextKey.Empty)
            {
                return _defaultContext;
            }

            lock (_contexts)
            {
                for (int i = 0; i < _contexts.Count; i++)
                {
                    var context = _contexts[i];
                    if (contextKey == context.ContextKey)
                    {
                        return context;
                    }
                }

                // For an unknown key a new context is created and kept, so the next request with
                // that key, from any thread, gets the same context.
                var newContext = new ResolutionContext(contextKey);
                _contexts.Add(newContext);
                return newContext;
            }
        }
    }
}
