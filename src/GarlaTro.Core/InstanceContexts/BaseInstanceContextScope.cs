/*
 * Keeps a per-thread stack of entered scopes so the innermost scope can be found from anywhere on
 * the same thread. BeginScope pushes a scope and returns it as the disposable, and Dispose pops it
 * only when it is on top. Scopes must therefore be left in reverse order of entry. Subclasses
 * supply Clone and TryGetContext.
 */
using System;
using System.Collections.Generic;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core.InstanceContexts
{
    internal abstract class BaseInstanceContextScope : IInstanceContextScope, IDisposable
    {
        /// <summary>
        /// ThreadStatic gives each thread its own stack, which starts as null. A scope begun on one
        /// thread and disposed on another finds a different stack there, so Dispose throws.
        /// </summary>
        [ThreadStatic]
        private static Stack<BaseInstanceContextScope> _scopes;

        public abstract IInstanceContextScope Clone();
        public abstract bool TryGetContext<T>(InstanceContextKey contextKey, out T context)
            where T : IInstanceContext;

        public static BaseInstanceContextScope GetCurrentScope()
        {
            if (_scopes == null || _scopes.Count == 0)
            {
                return null;
            }

            return _scopes.Peek();
        }

        public IDisposable BeginScope()
        {
            if (_scopes == null)
            {
                _scopes = new Stack<BaseInstanceContextScope>();
            }

            _scopes.Push(this);

            return this;
        }

        public IDisposable BeginDefaultScope()
        {
            if (_scopes == null)
            {
                _scopes = new Stack<BaseInstanceContextScope>();
            }

            if (_scopes.Count == 0)
            {
                return BeginScope();
            }

            var parent = _scopes.Peek();

            if (parent == NullInstanceContextScope.Default)
            {
                return BeginScope();
            }

            // When another real scope is already current, this one is wrapped with it so lookups
            // try this scope first and then the parent. The wrapper is what gets pushed, so the
            // returned wrapper must be the one disposed.
            return new CombineInstanceContextScope(this, parent).BeginScope();
        }

        public void Dispose()
        {
            if (_scopes == null || _scopes.Count == 0 || _scopes.Peek() != this)
            {
                throw new InvalidOperationException("Instance context scopes should be exited in order they were entered.");
            }

            _scopes.Pop();
        }
    }
}
