/*
 * Supplies UI factories for keyed prerequisites. It returns the registered factory when there is
 * one, or, while the permission check that gates dynamic registration is still running, a proxy
 * that defers resolution until that check finishes. GetValueAsync picks one of three outcomes from
 * the repository state and the permission task, and a per-type provider cache chooses the generic
 * shape, IUiFactory<T> or IUiFactory<T, TParam>, from the prerequisite type. Proxies share the
 * repository, permission provider and scheduler with this provider and cache the real factory once
 * the repository has it. They fail with PermissionDeniedException when the permission task ends
 * and the factory is still missing or not permitted.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Modularity;

namespace BrariVan.Shell.Core.PrerequisiteProviders
{
    /// <summary>
    /// Apart from the provider cache this instance holds only readonly references; all per-factory
    /// state lives in the proxies it hands out.
    /// </summary>
    public sealed class UiFactoryPrerequisiteProvider 
        : IKeyedPrerequisiteProvider<UiKey, IUiFactory>
    {
        private readonly IUiRepository _repository;
        /// <summary>
        /// Its task's Result decides permission: true means the factory may be registered, false
        /// means it is denied. Until the task completes, dynamic registration may still add
        /// factories.
        /// </summary>
        private readonly IPrerequisiteValueProvider<bool> _permissionProvider;
        /// <summary>
        /// Handed to every proxy, which uses it for the continuations that run once the permission
        /// task completes.
        /// </summary>
        private readonly TaskScheduler _taskScheduler;
        /// <summary>
        /// Caches one stateless IUiFactoryProvider per prerequisite runtime type, so the reflection
        /// in CreateFactoryProvider runs once per type. Under contention GetOrAdd may call the
        /// factory more than once but keeps a single value, which is harmless because providers
        /// hold no state.
        /// </summary>
        private readonly ConcurrentDictionary<Type, IUiFactoryProvider> _providers = 
            new ConcurrentDictionary<Type, IUiFactoryProvider>();

        public UiFactoryPrerequisiteProvider(
            IUiRepository repository, 
            IPrerequisiteValueProvider<bool> permissionProvider, 
            TaskScheduler taskScheduler)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(permissionProvider, "permissionProvider");

            _repository = repository;
            _permissionProvider = permissionProvider;
            _taskScheduler = taskScheduler;
        }

        /// <summary>
        /// Three outcomes. If the factory is registered now, the caller gets a task holding the
        /// real factory. If permission is still pending, the task holds a proxy. If permission is
        /// done and the factory is absent, the task is faulted.
        /// </summary>
        public Task<IUiFactory> GetValueAsync(IKeyedPrerequisite<UiKey> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            var factoryKey = prerequisite.Key;

            // Check if the factory was already successfully registered.
            if (_repository.IsFactoryRegistered(factoryKey))
            {
                // The repository is checked before permission, so an already registered factory is
                // returned directly even while permission is pending, without the proxy
                // indirection.
                return ResolveFactory(prerequisite).FromValue();
            }

            // Check if the factory might be registered dynamically later, and will therefore return a proxy instead of the actual factory.
            Task<bool> permissionTask = _permissionProvider.GetAsync();

            // A pending permission task means registration may still happen, so a proxy is handed
            // out at once instead of making the caller wait; the proxy does its waiting when a
            // controller is created.
            if (!permissionTask.IsCompleted)
            {
                return ResolveFactoryProxy(prerequisite).FromValue();
            }
            else 
            {
                // The factory could not be resolved already, and the factory prerequisites are already completed. This means that the factory cannot be created 
                // because either the prerequisite was not permitted, or the factory was just not registered.
                return CreateFaultedFactoryTask<IUiFactory>(permissionTask, factoryKey);
            }
        }

        /// <summary>
        /// A Result of true means permission was granted yet the factory is absent, giving "not
        /// registered"; false gives "not permitted". Both use PermissionDeniedException. Result is
        /// read directly, so callers pass only a completed task: the else branch above and the
        /// proxy continuations.
        /// </summary>
        private static Task<TValue> CreateFaultedFactoryTask<TValue>(Task<bool> permissionTask, UiKey factoryKey)
        {
            return new PermissionDeniedException(permissionTask.Result
                    ? string.Format("UI factory {0} is not registered.", factoryKey)
                    : string.Format("UI factory {0} is not permitted.", factoryKey))
                .FromException<TValue>();
        }

        /// <summary>
        /// Maps the prerequisite's declared type to a provider shape. For example,
        /// IUiFactory&lt;MyController, int&gt; yields UiFactoryProvider&lt;MyController, int&gt;
        /// and IUiFactory&lt;MyController&gt; yields UiFactoryProvider&lt;MyController&gt;. A
        /// non-generic type, or any other generic definition, falls back to
        /// UiFactoryProvider&lt;IController&gt;.
        /// </summary>
        private static IUiFactoryProvider CreateFactoryProvider(Type prerequisiteType)
        {
            if (!prerequisiteType.IsGenericType)
            {
                return new UiFactoryProvider<IController>();
            }
            
            var factoryTypeDefinition = prerequisiteType.GetGenericTypeDefinition();
            var genericTypes = prerequisiteType.GetGenericArguments();

            if (factoryTypeDefinition == typeof(IUiFactory<,>))
            {
                // The generic arguments are reused as they are, so MakeGenericType throws
                // ArgumentException for a value-type controller argument because of the class
                // constraint.
                return (IUiFactoryProvider)Activator.CreateInstance(typeof(UiFactoryProvider<,>).MakeGenericType(genericTypes));
            }
            else if (factoryTypeDefinition == typeof(IUiFactory<>))
            {
                return (IUiFactoryProvider)Activator.CreateInstance(typeof(UiFactoryProvider<>).MakeGenericType(genericTypes));
            }

            return new UiFactoryProvider<IController>();
        }

        /// <summary>
        /// Only reached after IsFactoryRegistered returned true for this key.
        /// </summary>
        private IUiFactory ResolveFactory(IKeyedPrerequisite<UiKey> prerequisite)
        {
            return _providers.GetOrAdd(prerequisite.PrerequisiteType, CreateFactoryProvider).GetFactory(_repository, prerequisite.Key);
        }

        /// <summary>
        /// The proxy keeps the repository and permission provider themselves rather than a
        /// snapshot, so registrations made later are visible to it.
        /// </summary>
        private IUiFactory ResolveFactoryProxy(IKeyedPrerequisite<UiKey> prerequisite)
        {
            return _providers.GetOrAdd(prerequisite.PrerequisiteType, CreateFactoryProvider).GetFactoryProxy(_repository, prerequisite.Key, _permissionProvider, _taskScheduler);
        }

        /// <summary>
        /// Stateless adapter that fixes the controller type for repository calls; through
        /// _providers one instance serves every key of the same prerequisite type.
        /// </summary>
        private sealed class UiFactoryProvider<TController> : IUiFactoryProvider
            where TController : class
        {
            public IUiFactory GetFactory(IUiRepository repository, UiKey factoryKey)
            {
                return repository.ResolveFactory<TController>(factoryKey);
            }

            public IUiFactory GetFactoryProxy(IUiRepository repository, UiKey factoryKey, IPrerequisiteValueProvider<bool> factoriesCompletedTask, TaskScheduler backgroundTaskScheduler)
            {
                return new FactoryProxy<TController>(factoryKey, repository, factoriesCompletedTask, backgroundTaskScheduler);
            }
        }

        /// <summary>
        /// Same as the one-argument provider but for factories that take a TParam argument; its
        /// proxy also implements IUiFactory&lt;TController, TParam&gt;.
        /// </summary>
        private sealed class UiFactoryProvider<TController, TParam> : IUiFactoryProvider
            where TController : class
        {
            public IUiFactory GetFactory(IUiRepository repository, UiKey factoryKey)
            {
                return repository.ResolveFactory<TController, TParam>(factoryKey);
            }

            public IUiFactory GetFactoryProxy(IUiRepository repository, UiKey factoryKey, IPrerequisiteValueProvider<bool> factoriesCompletedTask, TaskScheduler backgroundTaskScheduler)
            {
                return new FactoryProxy<TController, TParam>(factoryKey, repository, factoriesCompletedTask, backgroundTaskScheduler);
            }
        }

        private interface IUiFactoryProvider
        {
            IUiFactory GetFactory(IUiRepository repository, UiKey factoryKey);
            IUiFactory GetFactoryProxy(IUiRepository repository, UiKey factoryKey, IPrerequisiteValueProvider<bool> factoriesCompletedTask, TaskScheduler backgroundTaskScheduler);
        }

        /// <summary>
        /// Stands in for a factory that is not yet registered. Typed CreateAsync calls pass the
        /// proxy itself as resolver. Non-generic IUiFactory calls wrap it in
        /// ControllerFactoryResolverDecorator, so the same resolve-or-wait logic yields
        /// Task&lt;IController&gt;.
        /// </summary>
        private abstract class BaseFactoryProxy<TController, TUiFactory> 
            : IUiFactory<TController>, IUiFactoryResolver<TUiFactory, TController>
            where TController : class
            where TUiFactory : class, IUiFactory<TController>
        {
            private readonly UiKey _factoryKey;
            private readonly IUiRepository _repository;
            private readonly IPrerequisiteValueProvider<bool> _factoriesCompletedTask;
            private readonly TaskScheduler _backgroundTaskScheduler;
            /// <summary>
            /// Volatile so that a factory resolved on one thread is seen by others. Once set it is
            /// never cleared, so the repository is not consulted again.
            /// </summary>
            private volatile TUiFactory _factoryInstance;

            protected BaseFactoryProxy(UiKey factoryKey, IUiRepository repository, IPrerequisiteValueProvider<bool> factoriesCompletedTask, TaskScheduler backgroundTaskScheduler)
            {
                _factoryKey = factoryKey;
                _repository = repository;
                _factoriesCompletedTask = factoriesCompletedTask;
                _backgroundTaskScheduler = backgroundTaskScheduler;
            }

            public UiKey FactoryKey
            {
                get { return _factoryKey; }
            }

            Task<IController> IUiFactory.CreateAsync()
            {
                // The wrapper lets the shared CreateAsync resolve an IUiFactory<IController> view
                // of the real factory, since TUiFactory itself only yields Task<TController>.
                var factoryDecorator = new ControllerFactoryResolverDecorator(this);
                var context = new UiFactoryComponentContext();

                return CreateAsync<IController, IUiFactory<IController>>(context, factoryDecorator);
            }

            Task<IController> IUiFactory.CreateAsync(UiKey regionKey)
            {
                var factoryDecorator = new ControllerFactoryResolverDecorator(this);
                var context = new UiFactoryComponentContext { RegionKey = regionKey };

                return CreateAsync<IController, IUiFactory<IController>>(context, factoryDecorator);
            }

            Task<IController> IUiFactory.CreateAsync(IUiFactoryComponentContext context)
            {
                var factoryDecorator = new ControllerFactoryResolverDecorator(this);

                return CreateAsync<IController, IUiFactory<IController>>(context, factoryDecorator);
            }

            Task<TController> IUiFactory<TController>.CreateAsync()
            {
                var context = new UiFactoryComponentContext();

                // Passing this as resolver makes TryResolveFactory hand back TUiFactory itself, so
                // the created controller keeps its TController type.
                return CreateAsync<TController, TUiFactory>(context, this);
            }

            Task<TController> IUiFactory<TController>.CreateAsync(UiKey regionKey)
            {
                var context = new UiFactoryComponentContext { RegionKey = regionKey };

                return CreateAsync<TController, TUiFactory>(context, this);
            }

            Task<TController> IUiFactory<TController>.CreateAsync(IUiFactoryComponentContext context)
            {
                return CreateAsync<TController, TUiFactory>(context, this);
            }

            /// <summary>
            /// Returns the cached factory if there is one; otherwise it asks the repository and
            /// caches the result only on success. A miss is not cached, so every later call checks
            /// the repository again.
            /// </summary>
            public bool TryResolveFactory(out TUiFactory factory)
            {
                factory = default (TUiFactory);

                if (_factoryInstance == null)
                {
                    if (_repository.IsFactoryRegistered(_factoryKey))
                    {
                        // ResolveFactory is the subclass hook that picks the one- or two-argument
                        // repository overload.
                        _factoryInstance = ResolveFactory(_repository, _factoryKey);
                        factory = _factoryInstance;

                        return true;
                    }

                    return false;
                }

                factory = _factoryInstance;
                return true;
            }

            /// <summary>
            /// Fast path: when the factory resolves, creation is delegated to it at once. Otherwise
            /// the call waits for the permission task, then on the background scheduler re-checks
            /// permission and registration. Success creates through the resolved factory; failure
            /// gives the same faulted task as GetValueAsync. Unwrap turns the nested
            /// Task&lt;Task&lt;T&gt;&gt; into one task for the controller.
            /// </summary>
            private Task<TControllerType> CreateAsync<TControllerType, TUiFactoryType>(IUiFactoryComponentContext context, IUiFactoryResolver<TUiFactoryType, TControllerType> factoryResolver)
                where TControllerType : class
                where TUiFactoryType : IUiFactory<TControllerType>
            {
                TUiFactoryType factory;

                if (factoryResolver.TryResolveFactory(out factory))
                {
                    return factory.CreateAsync(context);
                }

                // The permission task is fetched again on each unresolved call rather than stored
                // on the proxy.
                return _factoriesCompletedTask.GetAsync()
                    .ContinueSynchronouslyWith(permissionTask =>
                        {
                            TUiFactoryType resolvedFactory;

                            // Check the permission status again, as the dynamic registration of the factory may have been triggered.
                            return permissionTask.Result && factoryResolver.TryResolveFactory(out resolvedFactory)
                                ? resolvedFactory.CreateAsync(context)
                                : CreateFaultedFactoryTask<TControllerType>(permissionTask, _factoryKey);
                        }, _backgroundTaskScheduler)
                    .Unwrap(_backgroundTaskScheduler);
            }

            protected abstract TUiFactory ResolveFactory(IUiRepository uiRepository, UiKey factoryKey);

            /// <summary>
            /// This decorator class allows us to resolve a factory of type IUiFactory&lt;TController&gt; where TController is an IController type.
            /// </summary>
            private class ControllerFactoryResolverDecorator : IUiFactoryResolver<IUiFactory<IController>, IController>
            {
                /// <summary>
                /// Usually the owning proxy, whose TryResolveFactory supplies and caches the real
                /// factory.
                /// </summary>
                private readonly IUiFactoryResolver<TUiFactory, TController> _target;

                public ControllerFactoryResolverDecorator(IUiFactoryResolver<TUiFactory, TController> target)
                {
                    _target = target;
                }

                public bool TryResolveFactory(out IUiFactory<IController> factory)
                {
                    factory = null;

                    TUiFactory targetFactory;

                    if (!_target.TryResolveFactory(out targetFactory))
                    {
                        return false;
                    }

                    // A new wrapper is made on each successful resolve; it holds only its target,
                    // and the caching happens in the proxy underneath.
                    factory = new ControllerFactoryDecorator(targetFactory);

                    return true;
                }
            }

            /// <summary>
            /// This decorator class exposes a factory of type IUiFactory&lt;TController&gt; as a factory of type IUiFactory&lt;IController&gt;.
            /// </summary>
            private class ControllerFactoryDecorator : IUiFactory<IController>
            {
                private readonly IUiFactory<TController> _target;

                public ControllerFactoryDecorator(IUiFactory<TController> target)
                {
                    _target = target;
                }

                public UiKey FactoryKey
                {
                    get { return _target.FactoryKey; }
                }

                public Task<IController> CreateAsync()
                {
                    // Calling through the non-generic IUiFactory interface returns
                    // Task<IController> directly, so no result conversion is needed.
                    return ((IUiFactory)_target).CreateAsync();
                }

                public Task<IController> CreateAsync(UiKey regionKey)
                {
                    return ((IUiFactory)_target).CreateAsync(regionKey);
                }

                public Task<IController> CreateAsync(IUiFactoryComponentContext context)
                {
                    return ((IUiFactory)_target).CreateAsync(context);
                }
            }
        }

        /// <summary>
        /// Lets CreateAsync attempt resolution over both the proxy and its IController wrapper with
        /// one code path.
        /// </summary>
        private interface IUiFactoryResolver<TUiFactoryType, TController>
            where TUiFactoryType : IUiFactory<TController>
            where TController : class
        {
            bool TryResolveFactory(out TUiFactoryType factory);
        }
        
        private class FactoryProxy<TController> : BaseFactoryProxy<TController, IUiFactory<TController>>
            where TController : class
        {
            public FactoryProxy(UiKey factoryKey, IUiRepository repository, IPrerequisiteValueProvider<bool> factoriesCompletedTask, TaskScheduler backgroundTaskScheduler) 
                : base(factoryKey, repository, factoriesCompletedTask, backgroundTaskScheduler)
            {
            }

            protected override IUiFactory<TController> ResolveFactory(IUiRepository uiRepository, UiKey factoryKey)
            {
                return uiRepository.ResolveFactory<TController>(factoryKey);
            }
        }
        
        private class FactoryProxy<TController, TParam> : BaseFactoryProxy<TController, IUiFactory<TController, TParam>>,
            IUiFactory<TController, TParam> 
            where TController : class
        {
            /// <summary>
            /// Copies of values the base keeps in private fields; the parameterized CreateAsync
            /// needs them for its own wait-and-retry path.
            /// </summary>
            private readonly UiKey _factoryKey;
            private readonly IPrerequisiteValueProvider<bool> _factoriesCompletedTask;
            private readonly TaskScheduler _backgroundTaskScheduler;

            public FactoryProxy(UiKey factoryKey, IUiRepository repository, IPrerequisiteValueProvider<bool> factoriesCompletedTask, TaskScheduler backgroundTaskScheduler) 
                : base(factoryKey, repository, factoriesCompletedTask, backgroundTaskScheduler)
            {
                _factoryKey = factoryKey;
                _factoriesCompletedTask = factoriesCompletedTask;
                _backgroundTaskScheduler = backgroundTaskScheduler;
            }

            public Task<TController> CreateAsync(TParam param)
            {
                return CreateAsync(param, new UiFactoryComponentContext());
            }

            public Task<TController> CreateAsync(TParam param, UiKey regionKey)
            {
                return CreateAsync(param, new UiFactoryComponentContext
                {
                    RegionKey = regionKey
                });
            }

            /// <summary>
            /// Mirrors the base CreateAsync but forwards param. TryResolveFactory is the base
            /// method, so the resolved factory is cached on this proxy in the same way.
            /// </summary>
            public Task<TController> CreateAsync(TParam param, IUiFactoryComponentContext context)
            {
                IUiFactory<TController, TParam> factory;

                if (TryResolveFactory(out factory))
                {
                    return factory.CreateAsync(param, context);
                }

                return _factoriesCompletedTask.GetAsync()
                    .ContinueSynchronouslyWith(permissionTask =>
                        {
                            IUiFactory<TController, TParam> resolvedFactory;

                            // Check the permission status again, as the dynamic registration of the factory may have been triggered.
                            return (permissionTask.Result && TryResolveFactory(out resolvedFactory))
                                ? resolvedFactory.CreateAsync(param, context)
                                : CreateFaultedFactoryTask<TController>(permissionTask, _factoryKey);
                        }, _backgroundTaskScheduler)
                    .Unwrap(_backgroundTaskScheduler);
            }

            /// <summary>
            /// Chosen because TUiFactory here is the two-argument factory type.
            /// </summary>
            protected override IUiFactory<TController, TParam> ResolveFactory(IUiRepository uiRepository, UiKey factoryKey)
            {
                return uiRepository.ResolveFactory<TController, TParam>(factoryKey);
            }
        }
    }
}
