/*
 * Wraps a prerequisite provider so its values pass through a scheduler-aware decorator when the
 * provider context names a scheduler. Create returns the provider unchanged when there is no
 * scheduler. Otherwise a per-call visitor reaches the typed Prerequisite<T> and asks the
 * factory-decorator provider for a value decorator for T, built on a SchedulerFactoryStrategy. It
 * then returns either the decorated provider or the original, and Create throws if the visit
 * yields nothing.
 */
using System.Threading.Tasks;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Prerequisites;
using BrariVan.Common;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
    internal sealed class SchedulerProviderDecoratorFactory : IProviderDecoratorFactory
    {
        private readonly IFactoryDecoratorProvider _factoryDecoratorProvider;
        private readonly TaskScheduler _backgroundTaskScheduler;

        /// <summary>
        /// Uses FactoryDecoratorProvider.Default as the source of value decorators.
        /// </summary>
        public SchedulerProviderDecoratorFactory(TaskScheduler backgroundTaskScheduler)
            : this(FactoryDecoratorProvider.Default, backgroundTaskScheduler)
        {
        }

        public SchedulerProviderDecoratorFactory(IFactoryDecoratorProvider factoryDecoratorProvider, TaskScheduler backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(factoryDecoratorProvider, "factoryDecoratorProvider");

            _factoryDecoratorProvider = factoryDecoratorProvider;
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        public IPrerequisiteProviderDecorator Create(IPrerequisiteProviderContext context, IPrerequisiteProviderDecorator provider)
        {
            Guard.ArgumentIsNotNull(context, "context");

            if (context.Scheduler == null)
            {
                return provider;
            }

            var visitor = new SchedulerProviderDecoratorFactoryVisitor(provider, _factoryDecoratorProvider, context, _backgroundTaskScheduler);
            context.Prerequisite.Accept(visitor);

            // Result stays null only when the visit never reached VisitLeave<T>. Guard then fails
            // with a message naming the provider and the prerequisite.
            Guard.IsNotNull(visitor.Result, () => string.Format("{0} can not handle prerequisite {1}.", context.Metadata.PrerequisiteProviderName, context.Prerequisite));

            return visitor.Result;
        }

        private sealed class SchedulerProviderDecoratorFactoryVisitor : BasePrerequisiteVisitor
        {
            private readonly IPrerequisiteProviderDecorator _provider;
            private readonly IFactoryDecoratorProvider _factoryDecoratorProvider;
            private readonly IPrerequisiteProviderContext _context;
            private readonly TaskScheduler _backgroundTaskScheduler;
            private IPrerequisiteProviderDecorator _result;

            public SchedulerProviderDecoratorFactoryVisitor(IPrerequisiteProviderDecorator provider, IFactoryDecoratorProvider factoryDecoratorProvider, IPrerequisiteProviderContext context, TaskScheduler backgroundTaskScheduler)
            {
                _context = context;
                _backgroundTaskScheduler = backgroundTaskScheduler;
                _provider = provider;
                _factoryDecoratorProvider = factoryDecoratorProvider;
            }

            public IPrerequisiteProviderDecorator Result
            {
                get { return _result; }
            }

            public override void VisitLeave<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite)
            {
                var factory = new SchedulerFactoryStrategy(_context.InstanceContextFactory, _context.Scheduler);

                IValueDecorator<TPrerequisite> decorator;
                // A false answer for TPrerequisite is not an error: the original provider is
                // passed through unchanged below.
                if (_factoryDecoratorProvider.TryCreateFactoryDecoratorProvider<TPrerequisite>(factory, out decorator))
                {
                    // The background scheduler given at construction is passed on here, together
                    // with the context's instance-context factory.
                    _result = new ValueDecoratorPrerequisiteProviderDecorator<TPrerequisite>(_provider, _context.InstanceContextFactory, decorator, _backgroundTaskScheduler);
                    return;
                }

                _result = _provider;
            }
        }
    }
}
