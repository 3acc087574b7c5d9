/*
 * Runs a factory's Create on one fixed scheduler and blocks the caller until it returns, inside an
 * instance context scope. An uncaptured strategy takes the caller's scope at each Create. Capture
 * returns a copy that keeps the scope current at capture time for all its later calls, whatever
 * thread makes them.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
    /// <summary>
    /// Creates instances on the provider's scheduler, inside the instance context scope that was
    /// current when the strategy was captured.
    /// </summary>
    internal sealed class SchedulerFactoryStrategy : IFactoryStrategy
    {
        private readonly IInstanceContextFactory _contextFactory;
        private readonly TaskScheduler _scheduler;
        private readonly IInstanceContextScope _scope;

        public SchedulerFactoryStrategy(IInstanceContextFactory contextFactory, TaskScheduler scheduler)
            : this(contextFactory, scheduler, null)
        {
        }

        private SchedulerFactoryStrategy(IInstanceContextFactory contextFactory, TaskScheduler scheduler, IInstanceContextScope scope)
        {
            Guard.ArgumentIsNotNull(contextFactory, "contextFactory");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");

            _contextFactory = contextFactory;
            _scheduler = scheduler;
            _scope = scope;
        }

        /// <summary>
        /// The new strategy holds on to this scope, so its Create calls run in it even from threads
        /// with a different ambient scope.
        /// </summary>
        public IFactoryStrategy Capture()
        {
            return new SchedulerFactoryStrategy(_contextFactory, _scheduler, _contextFactory.CaptureScope());
        }

        public T Create<TFactory, T>(TFactory factory) where TFactory : IFactory<T>
        {
            Guard.ArgumentIsNotNull(factory, "factory");

            // Null only on an uncaptured strategy, which then uses the scope of the calling
            // thread.
            var scope = _scope ?? _contextFactory.CaptureScope();

            // Already on the provider's scheduler: create in place, a wait here could deadlock.
            if (TaskScheduler.Current == _scheduler)
            {
                using (scope.Clone().BeginScope())
                {
                    return factory.Create();
                }
            }

            // Blocks until the factory has run; GetAwaiter().GetResult() rethrows the factory's
            // exception itself rather than inside an AggregateException.
            return Task.Factory.StartNew(
                () =>
                {
                    using (scope.Clone().BeginScope())
                    {
                        return factory.Create();
                    }
                },
                CancellationToken.None,
                TaskCreationOptions.None,
                _scheduler).GetAwaiter().GetResult();
        }
    }
}
