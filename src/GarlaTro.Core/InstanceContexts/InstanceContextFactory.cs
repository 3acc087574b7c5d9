using BrariVan.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core.InstanceContexts
{
    /// <summary>
    /// A factory used for creating new instance contexts.
    /// </summary>
    public sealed class InstanceContextFactory : IInstanceContextFactory
    {
        private static readonly InstanceContextFactory Instance = new InstanceContextFactory();

        private InstanceContextFactory()
        {
        }

        /// <summary>
        /// The default context factory.
        /// </summary>
        public static InstanceContextFactory Default
        {
            get { return Instance; }
        }

        /// <summary>
        /// Creates a disposal scope using the default context key.
        /// </summary>
        /// <param name="scheduler">The task scheduler to use for disposals.</param>
        /// <returns>The disposal scope.</returns>
        public IDisposalContextController CreateDisposalScope(TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));

            return CreateDisposalScope(InstanceContextKey.Empty, scheduler);
        }

        /// <summary>
        /// Creates a disposal scope using the default task scheduler.
        /// </summary>
        /// <param name="contextKey">The context key of this disposal scope.</param>
        /// <returns>A disposal scope.</returns>
        public IDisposalContextController CreateDisposalScope(InstanceContextKey contextKey)
        {
            return CreateDisposalScope(contextKey, TaskScheduler.Default);
        }

        /// <summary>
        /// Creates a disposal scope with the given context key and task scheduler.
        /// </summary>
        /// <param name="contextKey">The context key of this disposal scope.</param>
        /// <param name="scheduler">The task scheduler to use for disposals.</param>
        /// <returns>A disposal scope.</returns>
        public IDisposalContextController CreateDisposalScope(InstanceContextKey contextKey, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));

            return new SchedulerDisposalContextScope(contextKey, scheduler);
        }

        /// <summary>
        /// Reuses the active scope when it already yields a resolution context for the empty key,
        /// so nested resolutions share one cache; otherwise a fresh resolution scope is placed in
        /// front of it.
        /// </summary>
        public IInstanceContextScope GetResolutionScope()
        {
            var currentScope = CaptureScope();

            // Any IResolutionContext for the empty key counts, including one found through a
            // combined parent.
            if (currentScope.TryGetContext(InstanceContextKey.Empty, out IResolutionContext context))
            {
                return currentScope;
            }

            IInstanceContextScope defaultContext = new ResolutionContextScope();

            if (currentScope == NullInstanceContextScope.Default)
            {
                return defaultContext;
            }

            // The new resolution scope is first, so its contexts shadow resolution contexts in the
            // captured scope.
            return this.Combine(defaultContext, currentScope);
        }

        /// <summary>
        /// Unlike GetResolutionScope, this always makes a fresh cache, even when one is already
        /// active.
        /// </summary>
        public IInstanceContextScope CreateResolutionScope()
        {
            var currentScope = CaptureScope();
            IInstanceContextScope defaultContext = new ResolutionContextScope();

            if (currentScope == NullInstanceContextScope.Default)
            {
                return defaultContext;
            }

            return this.Combine(defaultContext, currentScope);
        }

        /// <summary>
        /// The result must be disposed on the same thread, in reverse order of entry.
        /// </summary>
        public IDisposable BeginResolutionScope()
        {
            return GetResolutionScope().BeginScope();
        }

        /// <summary>
        /// Creates a new instance context scope.
        /// </summary>
        /// <typeparam name="T">The type of the instance context</typeparam>
        /// <param name="context">The instance context to store in the scope.</param>
        /// <returns>The instance context scope.</returns>
        public IInstanceContextScope CreateScope<T>(T context)
            where T : IInstanceContext
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            return new InstanceContextScope<T>(context);
        }

        /// <summary>
        /// Combines two instance context scopes into a single instance context scope.
        /// </summary>
        /// <typeparam name="T1">A type derived from <see cref="IInstanceContextScope"/></typeparam>
        /// <typeparam name="T2">A type derived from <see cref="IInstanceContextScope"/></typeparam>
        /// <param name="scope1">The first scope.</param>
        /// <param name="scope2">The second scope.</param>
        /// <returns>A combined instance context scope.</returns>
        public IInstanceContextScope Combine<T1, T2>(T1 scope1, T2 scope2)
            where T1 : IInstanceContextScope
            where T2 : IInstanceContextScope
        {
            Guard.ArgumentIsNotNull(scope1, nameof(scope1));
            Guard.ArgumentIsNotNull(scope2, nameof(scope2));

            return new CombineInstanceContextScope(scope1, scope2);
        }

        /// <summary>
        /// Never returns null; an empty or missing per-thread stack yields the null scope.
        /// </summary>
        public IInstanceContextScope CaptureScope()
        {
            return BaseInstanceContextScope.GetCurrentScope()
                ?? NullInstanceContextScope.Default;
        }
    }
}
