/*
 * Builds the decorator chain that serves one provider instance for one prerequisite. Create first
 * finds an adapter by visiting the prerequisite, then wraps it in each decorator factory in array
 * order. Last, when the metadata asks for a per-resolve instance, it adds a resolution-context
 * decorator that ends up outermost. CreateProxy makes the front object for a prerequisite: either
 * a single proxy that is handed this factory, or, for Multiple prerequisites, a generic multiple
 * proxy. Both share the task factory that is bound to the background scheduler and the
 * cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.InstanceContexts;
using GarlaTro.Core.Prerequisites;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
    /// <summary>
    /// Makes the repository's provider decorators: it adapts a provider instance to the
    /// prerequisite it serves (an async, sync, keyed provider, or the instance as the value
    /// itself), turns a permission's value into its permission answer, and lets the metadata's
    /// contexts (scheduler, disposal, captured or per-resolve instances) wrap the result.
    /// </summary>
    internal sealed class PrerequisiteProviderDecoratorFactory : IPrerequisiteProviderDecoratorFactory
    {
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly TaskFactory _taskFactory;
        private readonly IInstanceContextFactory _instanceContextFactory;
        private readonly IProviderDecoratorFactory[] _decoratorFactories;

        /// <summary>
        /// Default chain: the scheduler, then the disposal, then the capture decorator, so the
        /// capture decorator wraps the other two.
        /// </summary>
        public PrerequisiteProviderDecoratorFactory(TaskScheduler backgroundTaskScheduler, CancellationToken cancellationToken)
            : this(
                backgroundTaskScheduler,
                cancellationToken,
                InstanceContextFactory.Default,
                new IProviderDecoratorFactory[]
                {
                    new SchedulerProviderDecoratorFactory(backgroundTaskScheduler),
                    new DisposalContextProviderDecoratorFactory(backgroundTaskScheduler),
                    new CaptureContextProviderDecoratorFactory(backgroundTaskScheduler)
                })
        {
        }

        public PrerequisiteProviderDecoratorFactory(
            TaskScheduler backgroundTaskScheduler,
            CancellationToken cancellationToken,
            IInstanceContextFactory instanceContextFactory,
            IProviderDecoratorFactory[] decoratorFactories)
        {
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, "backgroundTaskScheduler");
            Guard.ArgumentIsNotNull(instanceContextFactory, "instanceContextFactory");
            Guard.ArgumentIsNotNull(decoratorFactories, "decoratorFactories");

            _backgroundTaskScheduler = backgroundTaskScheduler;
            // Tasks made through this factory run on the background scheduler and observe the
            // given token; the proxies and the aggregator are given it.
            _taskFactory = new TaskFactory(cancellationToken, TaskCreationOptions.None, TaskContinuationOptions.None, backgroundTaskScheduler);
            _instanceContextFactory = instanceContextFactory;
            _decoratorFactories = decoratorFactories;
        }

        public IPrerequisiteProviderDecorator Create(IPrerequisiteProviderContext context, object instance)
        {
            Guard.ArgumentIsNotNull(context, "context");

            var adapter = new AdapterVisitor(instance, _backgroundTaskScheduler);
            context.Prerequisite.Accept(adapter);

            // No visit matched the instance to the prerequisite, so Result stayed null; the
            // message names the provider and the prerequisite.
            Guard.IsNotNull(adapter.Result, () => string.Format("{0} can not handle prerequisite {1}.", context.Metadata.PrerequisiteProviderName, context.Prerequisite));

            IPrerequisiteProviderDecorator result = adapter.Result;
            // Each factory wraps the previous result, so the later a factory stands in
            // _decoratorFactories, the further out its decorator sits.
            foreach (IProviderDecoratorFactory decoratorFactory in _decoratorFactories)
            {
                result = decoratorFactory.Create(context, result);
            }

            // A per-resolve instance is made once in each resolution and shared inside it.
            var reader = new PerResolveContextReader();
            context.Metadata.Context.Accept(reader);
            if (reader.ContextKey.HasValue)
            {
                result = new ResolutionContextPrerequisiteProviderDecorator(reader.ContextKey.Value, context.InstanceContextFactory, result);
            }

            return result;
        }

        public IPrerequisiteProviderDecorator CreateFaulted(Exception error)
        {
            return new FaultedPrerequisiteProviderDecorator(error);
        }

        public IPrerequisiteProviderDecoratorProxy CreateProxy(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            var aggregator = new PrerequisiteProviderAggregator(_instanceContextFactory, _taskFactory);

            // Multiple must be among the flags; other options may be set alongside it.
            if ((prerequisite.Options & PrerequisiteOptions.Multiple) == PrerequisiteOptions.Multiple)
            {
                // The element type is known only at run time, so the generic proxy is closed by
                // reflection; its constructor must take a TaskFactory and then the aggregator, in
                // that order.
                Type proxyType = typeof(MultiplePrerequisiteProviderProxy<>).MakeGenericType(prerequisite.PrerequisiteType);
                return (IPrerequisiteProviderDecoratorProxy)Activator.CreateInstance(proxyType, _taskFactory, aggregator);
            }

            // Unlike the multiple proxy, the single one also gets the prerequisite and this
            // factory.
            return new PrerequisiteProviderProxy(prerequisite, this, _taskFactory, aggregator);
        }

        /// <summary>
        /// Takes the context key of an instance-resolution context that has PerResolveInstance set.
        /// Other contexts leave ContextKey null, and if several contexts match, the last one
        /// visited wins.
        /// </summary>
        private sealed class PerResolveContextReader : BaseMetadataContextVisitor
        {
            public InstanceContextKey? ContextKey { get; private set; }

            public override void Visit(InstanceResolutionMetadataContext context)
            {
                if ((context.Options & InstanceResolutionOptions.PerResolveInstance) == InstanceResolutionOptions.PerResolveInstance)
                {
                    ContextKey = context.ContextKey;
                }
            }
        }

        /// <summary>
        /// Leaves the typed prerequisite first, then its keyed form, then its permission form, so
        /// the most specific answer wins.
        /// </summary>
        private sealed class AdapterVisitor : BasePrerequisiteVisitor
        {
            private readonly object _instance;
            private readonly TaskScheduler _backgroundTaskScheduler;

            public AdapterVisitor(object instance, TaskScheduler backgroundTaskScheduler)
            {
                _instance = instance;
                _backgroundTaskScheduler = backgroundTaskScheduler;
            }

            public IPrerequisiteProviderDecorator Result { get; private set; }

            /// <summary>
            /// An asynchronous provider is tried before a synchronous one, and only when neither
            /// fits is the instance taken as the value itself. If none fits, Result is left as it
            /// was.
            /// </summary>
            public override void VisitLeave<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite)
            {
                var provider = _instance as IPrerequisiteProvider<TPrerequisite>;
                if (provider != null)
                {
                    Result = new PrerequisiteProviderAdapter<TPrerequisite>(provider, _backgroundTaskScheduler);
                    return;
                }

                var syncProvider = _instance as ISyncPrerequisiteProvider<TPrerequisite>;
                if (syncProvider != null)
                {
                    Result = new SyncPrerequisiteProviderAdapter<TPrerequisite>(syncProvider);
                    return;
                }

                // The instance is the value itself; a null instance is a null value.
                if (_instance == null || _instance is TPrerequisite)
                {
                    // The value is fixed now, so every call returns this same object.
                    Result = new SyncPrerequisiteProviderAdapter<TPrerequisite>(new InstanceProvider<TPrerequisite>((TPrerequisite)_instance));
                }
            }

            /// <summary>
            /// Keyed prerequisites have no instance-as-value fallback. A match replaces any Result
            /// set earlier; otherwise Result is left unchanged.
            /// </summary>
            public override void VisitLeave<TKey, TPrerequisite>(KeyedPrerequisite<TKey, TPrerequisite> prerequisite)
            {
                var provider = _instance as IKeyedPrerequisiteProvider<TKey, TPrerequisite>;
                if (provider != null)
                {
                    Result = new KeyedPrerequisiteProviderAdapter<TKey, TPrerequisite>(provider, _backgroundTaskScheduler);
                    return;
                }

                var syncProvider = _instance as ISyncKeyedPrerequisiteProvider<TKey, TPrerequisite>;
                if (syncProvider != null)
                {
                    Result = new SyncKeyedPrerequisiteProviderAdapter<TKey, TPrerequisite>(syncProvider);
                }
            }

            /// <summary>
            /// Wraps an adapter already found, so that its value is turned into a permission
            /// answer. With no adapter there is nothing to wrap, and the null Result later fails
            /// the guard in Create.
            /// </summary>
            public override void VisitLeave<TKey>(Permission<TKey> prerequisite)
            {
                if (Result != null)
                {
                    Result = new PermissionProviderDecorator(Result, _backgroundTaskScheduler);
                }
            }

            /// <summary>
            /// Same as the plain permission, but uses the observable permission decorator, which
            /// takes no scheduler.
            /// </summary>
            public override void VisitLeave<TKey>(ObservablePermission<TKey> prerequisite)
            {
                if (Result != null)
                {
                    Result = new ObservablePermissionProviderDecorator(Result);
                }
            }
        }

        /// <summary>
        /// Ignores the prerequisite it is asked for and returns the value it was built with.
        /// </summary>
        private sealed class InstanceProvider<T> : ISyncPrerequisiteProvider<T>
        {
            private readonly T _value;

            public InstanceProvider(T value)
            {
                _value = value;
            }

            public T GetValue(IPrerequisite prerequisite)
            {
                return _value;
            }
        }
    }
}
