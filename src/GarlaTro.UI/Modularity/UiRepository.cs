/*
 * Keeps live components keyed by component key, and factory descriptors keyed by factory key and
 * grouped by region, and turns metadata into components. All creation runs through CreateAsync,
 * which requires the region to be registered already, builds a ComponentContext and lets the first
 * applicable entry of the registered factory array build the component. Register then records the
 * component, subscribes to its Destroyed event and runs the component handler, and only then marks
 * the component initialized. Until RegisterComponentFactories is called, every creation fails for
 * lack of a factory, and until RegisterComponentHandler is called the null handler is used.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Core.Metadata;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.Components;
using GarlaTro.UI.Modularity.RegionAdapters;

namespace GarlaTro.UI.Modularity
{
    /// <summary>
    /// Holds the live UI components and the factories built from metadata, and constructs
    /// components: the region is looked up, the first applicable component factory builds the
    /// component, the repository records it and hands it to the component handler. A destroyed
    /// component leaves the repository. The shell root (empty key) is registered from the start.
    /// </summary>
    internal sealed class UiRepository : IUiRepository, IUiConstructor
    {
        /// <summary>
        /// Recorded as the factory of every component registered through RegisterComponents,
        /// because those components are not built by any factory in _componentFactories.
        /// </summary>
        private static readonly IUiComponentFactory WellKnownFactory = new WellKnownComponentsFactory();

        private readonly IExceptionHandlingStrategy _exceptionStrategy;
        private readonly IPrerequisiteRepository _prerequisiteRepository;
        private readonly IStateHandler _stateHandler;
        private readonly IInstanceContextFactory _instanceContextFactory;
        private readonly TaskFactory _taskFactory;
        private readonly TaskFactory _uiTaskFactory;
        private readonly IUiRegionAdapter _regionAdapter;
        private readonly ConcurrentDictionary<UiKey, UiComponentItem> _components = new ConcurrentDictionary<UiKey, UiComponentItem>();
        /// <summary>
        /// Used as a set, and the byte value is never read. A key appears here once its handler has
        /// finished in Register, or at once for components added through RegisterComponents.
        /// </summary>
        private readonly ConcurrentDictionary<UiKey, byte> _initialized = new ConcurrentDictionary<UiKey, byte>();
        /// <summary>
        /// One descriptor per factory key. CreateFactory rejects duplicates, and nothing in this
        /// class removes an entry.
        /// </summary>
        private readonly ConcurrentDictionary<UiKey, UiFactoryDescriptor> _factories = new ConcurrentDictionary<UiKey, UiFactoryDescriptor>();
        /// <summary>
        /// The same factories grouped by region key. Only CreateFactory fills it, and it is read by
        /// GetFactoriesByRegion.
        /// </summary>
        private readonly ConcurrentDictionary<UiKey, UiFactoryCollection> _factoriesByRegion = new ConcurrentDictionary<UiKey, UiFactoryCollection>();
        /// <summary>
        /// Empty until RegisterComponentFactories runs, so CreateAsync cannot find an applicable
        /// factory before then. The array order decides which factory wins when several apply.
        /// </summary>
        private IUiComponentFactory[] _componentFactories = new IUiComponentFactory[0];
        /// <summary>
        /// Replaced by RegisterComponentHandler, and used by Register for every newly added
        /// component.
        /// </summary>
        private IUiComponentHandler _handler = NullUiComponentHandler.Default;

        public UiRepository(
            IExceptionHandlingStrategy exceptionStrategy,
            IComponentRegionAdapter[] regionAdapters,
            IPrerequisiteRepository prerequisiteRepository,
            IStateHandler stateHandler,
            IInstanceContextFactory instanceContextFactory,
            TaskScheduler uiScheduler,
            TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(exceptionStrategy, nameof(exceptionStrategy));
            Guard.ArgumentIsNotNull(regionAdapters, nameof(regionAdapters));
            Guard.ArgumentIsNotNull(prerequisiteRepository, nameof(prerequisiteRepository));
            Guard.ArgumentIsNotNull(instanceContextFactory, nameof(instanceContextFactory));
            Guard.ArgumentIsNotNull(uiScheduler, nameof(uiScheduler));
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));

            _exceptionStrategy = exceptionStrategy;
            _prerequisiteRepository = prerequisiteRepository;
            // Passed on unchecked into every ComponentContext.
            _stateHandler = stateHandler;
            _instanceContextFactory = instanceContextFactory;
            _taskFactory = taskFactory;
            // Bound to the UI scheduler and handed to each ComponentContext next to the general
            // task factory. All continuations in this class run on _taskFactory.Scheduler instead.
            _uiTaskFactory = new TaskFactory(uiScheduler);
            // The adapter receives this instance twice, once in each of the two roles the
            // repository implements.
            _regionAdapter = new UiRegionAdapter(this, this, taskFactory, regionAdapters);

            // Seeds the registry so that top-level components, whose region is the shell root,
            // find their region in CreateAsync.
            RegisterComponents(new IUiComponent[] { NullUiComponent.Value });
        }

        public void RegisterComponentFactories(IUiComponentFactory[] componentFactories)
        {
            Guard.ArgumentIsNotNull(componentFactories, nameof(componentFactories));

            // Stores the reference as given and replaces any previous set. Creations already past
            // the factory lookup keep the factory they chose.
            _componentFactories = componentFactories;
        }

        /// <summary>
        /// Components made outside the repository (the shell root, well-known regions).
        /// </summary>
        public void RegisterComponents(IUiComponent[] components)
        {
            Guard.ArgumentIsNotNull(components, nameof(components));

            foreach (IUiComponent component in components)
            {
                // These components carry metadata with no items and an empty factory key, since no
                // factory describes them.
                var metadata = new ComponentMetadata(Enumerable.Empty<BaseComponentItemMetadata>(), component.RegionKey, component.ComponentKey, UiKey.Empty);
                // A later registration under the same key wins, so a shell root replaces the empty one.
                _components[component.ComponentKey] = new UiComponentItem(component, UiKey.Empty, WellKnownFactory, metadata, this, Disposable.Empty, _taskFactory.Scheduler, false);
                // Marked initialized at once, because no component handler runs for these
                // components.
                _initialized[component.ComponentKey] = 0;
            }
        }

        public void RegisterComponentHandler(IUiComponentHandler handler)
        {
            Guard.ArgumentIsNotNull(handler, nameof(handler));

            _handler = handler;
        }

        #region IUiConstructor

        public Task<UiKey> CreateComponentAsync(ComponentMetadata metadata, MetadataOrder position)
        {
            // Discards the component and keeps only its key. If creation failed, reading t.Result
            // throws inside the continuation.
            return CreateAsync(metadata, position, null, null, null).ContinueSynchronouslyWith(t => t.Result.ComponentKey, _taskFactory.Scheduler);
        }

        public Task<IUiComponent> CreateComponentAsync(ComponentMetadata metadata, MetadataOrder position, UiComponentLayout componentLayout)
        {
            return CreateAsync(metadata, position, null, componentLayout, null);
        }

        public Task<UiKey> CreateComponentAsync(IUiConstructorComponentContext descriptor)
        {
            return CreateAsync(descriptor).ContinueSynchronouslyWith(t => t.Result.ComponentKey, _taskFactory.Scheduler);
        }

        public Task<TController> CreateComponentAsync<TController>(ComponentMetadata metadata, MetadataOrder position) where TController : class
        {
            return ToController<TController>(CreateAsync(metadata, position, null, null, null));
        }

        public Task<TController> CreateComponentAsync<TController>(ComponentMetadata metadata, MetadataOrder position, UiComponentLayout componentLayout) where TController : class
        {
            return ToController<TController>(CreateAsync(metadata, position, null, componentLayout, null));
        }

        public Task<TController> CreateComponentAsync<TController>(IUiConstructorComponentContext descriptor) where TController : class
        {
            return ToController<TController>(CreateAsync(descriptor));
        }

        public IUiFactory<IController> CreateFactory(ComponentMetadata metadata, MetadataOrder position)
        {
            Guard.ArgumentIsNotNull(metadata, nameof(metadata));

            // The descriptor is built before the duplicate check, so a rejected call leaves
            // nothing behind.
            var descriptor = new UiFactoryDescriptor(metadata, position.CreateSource());
            // Factory keys must be unique. On a clash the call throws before the region index is
            // touched.
            if (!_factories.TryAdd(metadata.FactoryKey, descriptor))
            {
                throw new InvalidOperationException($"Factory {metadata.FactoryKey} is already registered.");
            }

            // This adapter is the only one kept in the region index. TryResolveFactory builds a
            // fresh adapter on every call from the same descriptor.
            var factory = new UiFactoryAdapter<IController>(this, metadata, descriptor.Position, _taskFactory.Scheduler);
            // The region collection is created on first use, and factories may be registered for a
            // region that has no component yet.
            _factoriesByRegion.GetOrAdd(metadata.RegionKey, _ => new UiFactoryCollection()).Add(factory);
            return factory;
        }

        #endregion

        #region IUiRepository

        public TController ResolveController<TController>(UiKey key) where TController : class
        {
            TController controller;
            // Throws both when the key is unknown and when the component does not offer
            // TController.
            if (!TryResolveController(key, out controller))
            {
                throw new InvalidOperationException($"No component with key {key} and controller {typeof(TController)} is registered.");
            }

            return controller;
        }

        public bool TryResolveController<TController>(UiKey componentKey, out TController controller) where TController : class
        {
            UiComponentItem item;
            if (_components.TryGetValue(componentKey, out item))
            {
                // The item decides whether it offers TController. A registered component can still
                // yield false.
                return item.TryGetController(out controller);
            }

            controller = null;
            return false;
        }

        /// <summary>
        /// The component itself first, then its children level by level.
        /// </summary>
        public bool TryResolveControllerInTree<TController>(UiKey componentKey, out TController controller) where TController : class
        {
            // Breadth-first search. For example, if A holds B and C and B holds D, the order of
            // checks is A, B, C, D, and the first component offering TController wins.
            var pending = new Queue<UiKey>();
            pending.Enqueue(componentKey);
            var visited = new HashSet<UiKey>();
            while (pending.Count > 0)
            {
                UiKey key = pending.Dequeue();
                // Guards against keys that are reached twice, so a cycle of region keys cannot
                // loop forever.
                if (!visited.Add(key))
                {
                    continue;
                }

                if (TryResolveController(key, out controller))
                {
                    return true;
                }

                // Every level scans all registered components. Root items are skipped, so the
                // shell root is never enqueued as a child.
                foreach (UiComponentItem child in _components.Values.Where(c => !c.IsRoot && c.RegionKey == key))
                {
                    pending.Enqueue(child.ComponentKey);
                }
            }

            controller = null;
            return false;
        }

        public IUiFactory<TController> ResolveFactory<TController>(UiKey key) where TController : class
        {
            IUiFactory<TController> factory;
            if (!TryResolveFactory(key, out factory))
            {
                throw new InvalidOperationException($"No factory with key {key} is registered.");
            }

            return factory;
        }

        public IUiFactory<TController, TParam> ResolveFactory<TController, TParam>(UiKey key) where TController : class
        {
            IUiFactory<TController, TParam> factory;
            if (!TryResolveFactory(key, out factory))
            {
                throw new InvalidOperationException($"No factory with key {key} and parameter {typeof(TParam)} is registered.");
            }

            return factory;
        }

        public bool TryResolveFactory<TController>(UiKey key, out IUiFactory<TController> factory) where TController : class
        {
            UiFactoryDescriptor descriptor;
            // A missing key yields false and a null factory. The descriptor's parameter type is
            // not checked in this overload.
            factory = _factories.TryGetValue(key, out descriptor)
                ? new UiFactoryAdapter<TController>(this, descriptor.Metadata, descriptor.Position, _taskFactory.Scheduler)
                : null;
            return factory != null;
        }

        /// <summary>
        /// A factory whose metadata carries a parameter type takes only that type or one derived
        /// from it.
        /// </summary>
        public bool TryResolveFactory<TController, TParam>(UiKey key, out IUiFactory<TController, TParam> factory) where TController : class
        {
            UiFactoryDescriptor descriptor;
            // A null ParameterType accepts any TParam. For example, a factory declared with Stream
            // accepts FileStream but rejects object, because Stream is not assignable from object.
            factory = _factories.TryGetValue(key, out descriptor) && (descriptor.ParameterType == null || descriptor.ParameterType.IsAssignableFrom(typeof(TParam)))
                ? new UiFactoryAdapter<TController, TParam>(this, descriptor.Metadata, descriptor.Position, _taskFactory.Scheduler)
                : null;
            return factory != null;
        }

        public bool IsFactoryRegistered(UiKey factoryKey) => _factories.ContainsKey(factoryKey);

        public bool IsComponentRegistered(UiKey componentKey) => _components.ContainsKey(componentKey);

        /// <summary>
        /// True only after the handler of a created component has finished, or for components
        /// registered through RegisterComponents.
        /// </summary>
        public bool IsComponentInitialized(UiKey componentKey) => _initialized.ContainsKey(componentKey);

        public bool IsComponentRestoredFromLayout(UiKey componentKey)
        {
            UiComponentItem item;
            // False both for unknown keys and for components not restored from a layout, so the
            // two cases cannot be told apart here.
            return _components.TryGetValue(componentKey, out item) && item.IsRestoredFromLayout;
        }

        public bool TryGetComponentMetadata(UiKey componentKey, out ComponentMetadata metadata)
        {
            UiComponentItem item;
            metadata = _components.TryGetValue(componentKey, out item) ? item.Metadata : null;
            // A lookup that misses leaves item null, so the result follows the lookup.
            return item != null;
        }

        public bool TryGetRootRegion(UiKey componentKey, out IUiComponent rootComponent)
        {
            UiComponentItem item;
            rootComponent = null;
            if (!_components.TryGetValue(componentKey, out item))
            {
                return false;
            }

            // Walks up until the component whose region is the shell root.
            UiComponentItem parent;
            // The walk stops at the root item, at an empty region key, or at a region that is not
            // registered. For example, with D in B and B in A, and A directly under the shell
            // root, the walk goes D, B, A and returns A. Asking for the root's own key returns the
            // root itself.
            while (!item.IsRoot && !item.RegionKey.IsEmpty && _components.TryGetValue(item.RegionKey, out parent))
            {
                item = parent;
            }

            rootComponent = item.Component;
            return true;
        }

        public bool TryGetCorrelationId(UiKey componentKey, out UiKey correlationId)
        {
            UiComponentItem item;
            // An unknown key yields UiKey.Empty and false.
            correlationId = _components.TryGetValue(componentKey, out item) ? item.CorrelationId : UiKey.Empty;
            return item != null;
        }

        public bool TryGetFactoryMetadata(UiKey factoryKey, out ComponentMetadata metadata)
        {
            UiFactoryDescriptor descriptor;
            metadata = _factories.TryGetValue(factoryKey, out descriptor) ? descriptor.Metadata : null;
            return descriptor != null;
        }

        /// <summary>
        /// The layout of every component that a factory saves one for (the root has none).
        /// </summary>
        public Task<IEnumerable<UiComponentLayout>> GetLayoutAsync()
        {
            // All layout requests start together. Only root items are skipped here, so components
            // from RegisterComponents are asked as well.
            Task<UiComponentLayout>[] layouts = _components.Values.Where(item => !item.IsRoot).Select(item => item.GetLayoutAsync()).ToArray();
            if (layouts.Length == 0)
            {
                // TaskFactory.ContinueWhenAll throws on an empty task array, so an empty result is
                // returned directly.
                return Enumerable.Empty<UiComponentLayout>().FromValue();
            }

            // Failed or cancelled layout requests and null layouts are silently dropped. ToArray
            // fixes the result so it is not evaluated again on each enumeration.
            return _taskFactory.ContinueWhenAll(layouts, tasks => tasks.Where(t => t.Status == TaskStatus.RanToCompletion && t.Result != null).Select(t => t.Result).ToArray().AsEnumerable());
        }

        public Task<UiComponentLayout> GetLayoutByIdAsync(UiKey componentId)
        {
            Task<UiComponentLayout> layoutTask;
            // An unknown key yields a completed task holding null, never a faulted one.
            return TryGetComponentLayoutAsync(componentId, out layoutTask) ? layoutTask : ((UiComponentLayout)null).FromValue();
        }

        public IEnumerable<IUiFactory> GetFactoriesByRegion(UiKey regionKey)
        {
            UiFactoryCollection factories;
            // A region with no factories yields an empty sequence, not null.
            return _factoriesByRegion.TryGetValue(regionKey, out factories) ? factories.GetItems() : Enumerable.Empty<IUiFactory>();
        }

        public bool TryGetComponentLayoutAsync(UiKey componentKey, out Task<UiComponentLayout> layoutTask)
        {
            UiComponentItem item;
            // A null task marks an unknown key, which is how the return value is derived.
            layoutTask = _components.TryGetValue(componentKey, out item) ? item.GetLayoutAsync() : null;
            return layoutTask != null;
        }

        #endregion

        private Task<IUiComponent> CreateAsync(IUiConstructorComponentContext descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            ComponentMetadata metadata = descriptor.Metadata;
            // Overrides from the descriptor are applied only when at least one is present. The
            // metadata's own key fills in whichever one is missing.
            if (descriptor.ComponentKey.HasValue || descriptor.RegionKey.HasValue)
            {
                metadata = metadata.Clone(descriptor.ComponentKey ?? metadata.ComponentKey, descriptor.RegionKey ?? metadata.RegionKey);
            }

            return CreateAsync(metadata, descriptor.Position, descriptor.CorrelationId, descriptor.Layout, descriptor.InnerState);
        }

        private Task<IUiComponent> CreateAsync(ComponentMetadata metadata, MetadataOrder position, UiKey? correlationId, UiComponentLayout layout, StateData innerState)
        {
            // Synchronous failures, such as a missing region, no applicable factory or a factory
            // that throws before returning its task, come back as a faulted task rather than an
            // exception.
            try
            {
                Guard.ArgumentIsNotNull(metadata, nameof(metadata));

                UiComponentItem region;
                // The region must be registered before its children. Top-level components name the
                // shell root as their region, and the root is seeded by the constructor.
                if (!_components.TryGetValue(metadata.RegionKey, out region))
                {
                    throw new InvalidOperationException($"Region {metadata.RegionKey} of component {metadata.ComponentKey} is not registered.");
                }

                UiComponentItem existing = null;
                // An empty component key skips the lookup, so no existing component is offered to
                // the factory.
                if (!metadata.ComponentKey.IsEmpty)
                {
                    _components.TryGetValue(metadata.ComponentKey, out existing);
                }

                // The correlation id is taken in this order: an explicit id, then a non-empty id
                // from the layout, then a fresh key. For example, with no id given and a layout
                // carrying X, X is used; with neither, UiKey.Create() supplies a new one.
                UiKey correlation = correlationId ?? (layout != null && !layout.CorrelationId.IsEmpty ? layout.CorrelationId : UiKey.Create());
                var context = new ComponentContext(_exceptionStrategy, region.Component, metadata, this, this, _regionAdapter, _prerequisiteRepository,
                    _stateHandler, _taskFactory, _uiTaskFactory, position.ToLong(), correlation, existing?.Component, layout, innerState);

                // Only the first applicable factory in array order is used, and later ones are
                // never asked.
                IUiComponentFactory factory = _componentFactories.FirstOrDefault(f => f.IsApplicable(context));
                if (factory == null)
                {
                    throw new InvalidOperationException($"No component factory can build component {metadata.ComponentKey} of factory {metadata.FactoryKey}.");
                }

                Task<IUiComponent> creation;
                // The scope is disposed as soon as CreateAsync returns its task, so only the work
                // the factory does before returning runs inside it.
                using (_instanceContextFactory.BeginResolutionScope())
                {
                    creation = factory.CreateAsync(context);
                }

                // Register runs after the component exists. Unwrap makes the returned task finish
                // only after the component handler has run as well.
                return creation
                    .ContinueSynchronouslyWith(t => Register(t.Result, factory, context), _taskFactory.Scheduler)
                    .Unwrap(_taskFactory.Scheduler);
            }
            catch (Exception exception)
            {
                return exception.FromException<IUiComponent>();
            }
        }

        private Task<IUiComponent> Register(IUiComponent component, IUiComponentFactory factory, ComponentContext context)
        {
            // When the factory hands back the existing component, nothing is registered again and
            // the handler does not run a second time.
            if (context.ExistingComponent == component)
            {
                return component.FromValue();
            }

            UiKey key = component.ComponentKey;
            // Declared before it is assigned so the unsubscribe lambda sees the handler assigned
            // later. The item needs that subscription when it is built, and the handler in turn
            // needs the item.
            EventHandler destroyed = null;
            IDisposable subscription = Disposable.Create(() => component.Destroyed -= destroyed);
            // The metadata is cloned with the component's actual key and region, which may differ
            // from what was requested, for example when an empty key was asked for.
            var item = new UiComponentItem(component, context.CorrelationId, factory, context.Metadata.Clone(key, component.RegionKey), this, subscription,
                _taskFactory.Scheduler, context.IsRestoredFromLayout);
            destroyed = (sender, args) => RemoveComponent(item);
            component.Destroyed += destroyed;
            // Throws if another component already holds this key.
            AddComponent(item);

            return _handler.HandleAsync(new UiComponentHandlerContext(item, context))
                .ContinueSynchronouslyWith(t =>
                {
                    // A handler failure goes to the exception strategy. If the strategy does not
                    // rethrow, the component is still marked initialized and returned.
                    if (t.Exception != null)
                    {
                        _exceptionStrategy.HandleOrRethrow(t.Exception);
                    }

                    // Set only after the handler has finished, so IsComponentInitialized stays
                    // false while the handler is running.
                    _initialized[key] = 0;
                    return component;
                }, _taskFactory.Scheduler);
        }

        private void AddComponent(UiComponentItem item)
        {
            if (!_components.TryAdd(item.ComponentKey, item))
            {
                throw new InvalidOperationException($"Component {item.ComponentKey} is already registered.");
            }
        }

        private void RemoveComponent(UiComponentItem item)
        {
            byte initialized;
            // Removes the entry only while the dictionary still holds this item under the key, so
            // a late Destroyed event from an older component does not evict a newer one registered
            // under the same key.
            if (((ICollection<KeyValuePair<UiKey, UiComponentItem>>)_components).Remove(new KeyValuePair<UiKey, UiComponentItem>(item.ComponentKey, item)))
            {
                _initialized.TryRemove(item.ComponentKey, out initialized);
                // Runs only when this call performed the removal, so each item is disposed at most
                // once.
                item.Dispose();
            }
        }

        private Task<TController> ToController<TController>(Task<IUiComponent> componentTask) where TController : class
        {
            return componentTask.ContinueSynchronouslyWith(t =>
            {
                TController controller;
                // A component lacking the controller makes the task fail with
                // InvalidCastException. The component itself stays registered.
                if (!t.Result.TryGetController(out controller))
                {
                    throw new InvalidCastException($"Component {t.Result.ComponentKey} does not support controller type {typeof(TController)}.");
                }

                return controller;
            }, _taskFactory.Scheduler);
        }
    }
}
