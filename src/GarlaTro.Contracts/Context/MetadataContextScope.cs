#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

using BrariVan.Common;

#endregion

namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// This scope object can be used for pushing a thread specific stack of metadata context
    /// for pseudo dynamic affecting behavior and other functionality depending on context.
    /// </summary>
    [ImmutableObject(true)]
    public sealed class MetadataContextScope : IDisposable
    {
        /// <summary>
        /// Each thread keeps its own depth and its own current context; a scope created on one
        /// thread has no effect on another.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible",
            Justification = "Using ThreadStatic for performance")]
        [ThreadStatic]
        private static int _scopeLevel;

        /// <summary>
        /// Shared empty composite returned when no scope is active on the thread, so Current is
        /// never null.
        /// </summary>
        private static readonly CompositeMetadataContext Default = new CompositeMetadataContext(Enumerable.Empty<BaseMetadataContext>());

        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible",
            Justification = "Using ThreadStatic for performance")]
        [ThreadStatic]        
        private static CompositeMetadataContext _current;

        /// <summary>
        /// The "original" metadata.
        /// </summary>
        private CompositeMetadataContext _originalContext;

        /// <summary>
        /// Scope level when an instance of <see cref="MetadataContextScope"/> was created.
        /// </summary>
        private int _originalScopeLevel;

        /// <summary>
        /// Holds the thread Id on which an instance of the scope was created.
        /// </summary>
        private int _threadId;

        /// <summary>
        /// Initializes a new instance of the <see cref="MetadataContextScope"/> class.
        /// </summary>
        /// <param name="context">
        /// The metadata context.
        /// </param>
        public MetadataContextScope(BaseMetadataContext context)
            : this(new[] { context })
        {
            // This check runs after the chained constructor has already pushed the scope, so a
            // null context is still wrapped in the array and the scope stays pushed.
            Guard.ArgumentIsNotNull(context, "context");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MetadataContextScope"/> class.
        /// </summary>
        /// <param name="contexts">
        /// The metadata contexts.
        /// </param>
        public MetadataContextScope(IEnumerable<BaseMetadataContext> contexts) : this(contexts, MetadataContextScopeMode.Inherit)
        {
        }

        public MetadataContextScope(BaseMetadataContext context, MetadataContextScopeMode mode)
            : this(new[] { context }, mode)
        {
            Guard.ArgumentIsNotNull(context, "context");
        }

        public MetadataContextScope(IEnumerable<BaseMetadataContext> contexts, MetadataContextScopeMode mode)
            : this(new CompositeMetadataContext(contexts), mode)
        {
        }

        public MetadataContextScope(CompositeMetadataContext context)
            : this(context, MetadataContextScopeMode.Inherit)
        {            
        }

        public MetadataContextScope(CompositeMetadataContext context, MetadataContextScopeMode mode)
        {
            Guard.ArgumentIsNotNull(context, "context");

            // Inherit puts the new contexts in front of the thread's current ones, so visitors
            // meet the newer entries first; any other mode replaces the current context.
            if (mode == MetadataContextScopeMode.Inherit)
            {
                Initialize(context.Append(Current));
            }
            else
            {
                Initialize(context);
            }
        }

        /// <summary>
        /// Gets the thread single instance of <see cref="P:GarlaTro.Contracts.Context.MetadataContextScope.Current"/>.
        /// </summary>
        public static CompositeMetadataContext Current
        {
            get { return _current ?? Default; }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Compare-and-swap to -1 lets only the first Dispose on the creating thread restore
            // state; a repeat call, or a call from another thread, does nothing.
            int newThreadId = Thread.CurrentThread.ManagedThreadId;
            int prevThreadId = Interlocked.CompareExchange(ref _threadId, -1, newThreadId);

            if (prevThreadId == newThreadId)
            {
                // Restores only when this scope is still deeper than its starting level, so
                // disposing an outer scope first also undoes inner ones, and a later inner Dispose
                // then finds a level that is too low and does nothing.
                if (_originalScopeLevel < _scopeLevel)
                {
                    _scopeLevel = _originalScopeLevel;
                    _current = _originalContext;
                }
            }
        }

        /// <summary>
        /// Initializes the specified definition.
        /// </summary>
        /// <param name="context">
        /// The metadata context.
        /// </param>
        private void Initialize(CompositeMetadataContext context)
        {
            // The previous context and depth are saved before the new ones are installed, so
            // Dispose can restore them.
            _threadId = Thread.CurrentThread.ManagedThreadId;
            _originalContext = _current;
            _originalScopeLevel = _scopeLevel;
            _scopeLevel = _originalScopeLevel + 1;
            _current = context;
        }
    }
}
