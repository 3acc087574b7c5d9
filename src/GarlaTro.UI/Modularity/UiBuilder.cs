/*
 * Queues component metadata and layouts from any thread, then on each BuildAsync call drains both
 * queues and turns them into task chains that create factories and components through
 * IUiConstructor. A BuilderMetadataVisitor walks each metadata tree and registers factories and
 * components with a UiBuilderEngine that lives as long as the builder. The engine matches parked
 * layouts to factories or components by key, tracks creations still in progress, and lets a
 * component wait until its region component is built. BuildRun gives each build a work item whose
 * completion tasks chain onto the previous build's, so the exposed tasks report on every build so
 * far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using BrariVan.Scaffolding;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Core.Metadata;

namespace GarlaTro.UI.Modularity
{
    /// <summary>
    /// Queued items stay until the next BuildAsync drains them. The engine and the order source
    /// live as long as the builder, so registered factories, parked layouts and order values carry
    /// over from one build to the next.
    /// </summary>
    internal sealed class UiBuilder : IUiBuilder
    {
        
        /// <summary>
        /// Components queued by AddComponent. The list is locked on itself because adds can race
        /// with BuildAsync, which copies and clears it.
        /// </summary>
        private readonly List<ComponentMetadata> _components = new List<ComponentMetadata>();
        /// <summary>
        /// Layouts queued by AddComponentLayout, guarded the same way as _components.
        /// </summary>
        private readonly List<UiComponentLayout> _layouts = new List<UiComponentLayout>();
        private readonly IUiRepository _uiRepository;
        private readonly TaskFactory _backroundTaskFactory;
        private readonly UiBuilderEngine _uiBuilderEngine;
        /// <summary>
        /// A single order source for the builder's lifetime, so top-level components of later
        /// builds continue its sequence instead of restarting it.
        /// </summary>
        private readonly MetadataOrderSource _metadataOrderSource;
        private readonly BuildRun _buildRun;
        private readonly IExceptionHandlingStrategy _loggingExceptionHandlingStrategy;
        private readonly IUiBuildComponentRegistry _uiBuildComponentRegistry;

        public UiBuilder(
            IUiConstructor uiConstructor,
            IUiRepository uiRepository,
            IUiBuildComponentRegistry uiBuildComponentRegistry,
            TaskFactory backroundTaskFactory,
            IExceptionHandlingStrategy loggingExceptionHandlingStrategy)
        {
            Guard.ArgumentIsNotNull(uiConstructor, "uiConstructor");
            Guard.ArgumentIsNotNull(uiRepository, "uiRepository");
            Guard.ArgumentIsNotNull(backroundTaskFactory, "backroundTaskFactory");
            Guard.ArgumentIsNotNull(loggingExceptionHandlingStrategy, "loggingExceptionHandlingStrategy");

            _uiRepository = uiRepository;
            _backroundTaskFactory = backroundTaskFactory;
            // The engine shares the repository and the background scheduler, so registrations from
            // different builds see each other's factories and in-progress components.
            _uiBuilderEngine = new UiBuilderEngine(uiConstructor, uiRepository, loggingExceptionHandlingStrategy, backroundTaskFactory);
            _metadataOrderSource = new MetadataOrderSource(1000);
            _buildRun = new BuildRun(backroundTaskFactory, loggingExceptionHandlingStrategy);
            _loggingExceptionHandlingStrategy = loggingExceptionHandlingStrategy;
            _uiBuildComponentRegistry = uiBuildComponentRegistry;
        }

        public void AddComponent(ComponentMetadata component)
        {
            lock (_components)
            {
                _components.Add(component);
            }
        }

        public void AddComponentLayout(UiComponentLayout componentLayout)
        {
            lock (_layouts)
            {
                _layouts.Add(componentLayout);
            }
        }
        
        public Task BuildAsync()
        {
            // The work item is registered before the queues are drained. It therefore exists,
            // already chained onto the previous build's item, even if the build throws below.
            var buildRunWorkItem = _buildRun.RegisterWork();

            _logger.InfoFormat("BuildAsync started for {0}", buildRunWorkItem);
                        
            UiComponentLayout[] layouts;
            // Snapshot-and-clear under the lock: anything added after this point waits for the
            // next BuildAsync call.
            lock (_layouts)
            {
                layouts = _layouts.ToArray();
                _layouts.Clear();
            }

            ComponentMetadata[] components;
            lock (_components)
            {
                components = _components.ToArray();
                _components.Clear();
            }

            _logger.InfoFormat("BuildAsync is processing {1} component items and {2} layout items for {0}", 
                buildRunWorkItem, 
                components.Length.ToString(), 
                layouts.Length.ToString());

            // The reading scope stays open while registrations are made. When the last
            // concurrently open scope closes, every region wait still unmatched is faulted, so a
            // region that no open build registers fails the components that depend on it.
            using (_uiBuilderEngine.StartReading())
            {
                try
                {
                    // Layouts whose factory is already registered get component tasks at once. The
                    // others are parked in the engine until a factory or component with a matching
                    // key is registered, which may happen in the visit below.
                    var layoutTasks = _uiBuilderEngine.RegisterLayout(layouts);

                    var builderMetadataVisitor = new BuilderMetadataVisitor(
                        _uiBuilderEngine,
                        _metadataOrderSource,
                        _uiRepository,
                        _backroundTaskFactory.Scheduler);

                    // The same visitor serves every tree, so tasks and descriptors from all
                    // components of this build collect in its lists.
                    foreach (var component in components)
                    {
                        component.Accept(builderMetadataVisitor);
                    }
                    
                    // Tasks for layouts attached to earlier factories count as component tasks of
                    // this build.
                    builderMetadataVisitor.ComponentTasks.AddRange(layoutTasks);

                    // The work item combines these tasks with the previous build's results and
                    // completes its own components and factories tasks from them.
                    buildRunWorkItem.SetBuildTasks(
                        builderMetadataVisitor.ComponentTasks.ToArray(),
                        builderMetadataVisitor.FactoryTasks.ToArray());

                    _uiBuildComponentRegistry.RegisterBuildingComponents(builderMetadataVisitor.BuildingComponentDescriptors.ToArray());                    
                }
                catch (Exception ex)
                {
                    // The work item is faulted only after the strategy returns. The original
                    // exception then still reaches the caller through the rethrow.
                    _loggingExceptionHandlingStrategy.HandleOrRethrow(ex);
                    buildRunWorkItem.MarkFaulted(ex);
                    throw;
                }
            }

            _logger.InfoFormat("BuildAsync exited for {0}", buildRunWorkItem);
            
            // This reads whichever work item is current now. If another BuildAsync registered in
            // the meantime, the task is that later item's, which chains onto this one and so
            // cannot finish before it.
            return _buildRun.BuildComponentsTask;
        }

        /// <summary>
        /// Returns the latest work item's components task. It stays pending until that build has
        /// handed over its tasks or been marked faulted.
        /// </summary>
        public Task<bool> GetBuildingComponentsTask()
        {
            return _buildRun.BuildComponentsTask;
        }

        public Task<bool> GetBuildingFactoriesTask()
        {
            return _buildRun.BuildFactoriesTask;
        }

        /// <summary>
        /// Hands out work items so that each build's completion tasks depend on all earlier builds'
        /// tasks.
        /// </summary>
        private class BuildRun
        {
            /// <summary>
            /// Completion state for one BuildAsync call: a components task and a factories task,
            /// each fed by this build's tasks and by the matching task of the previous item.
            /// </summary>
            public class BuildRunWorkItem
            {
                /// <summary>
                /// Static, so ids increase across all builders. They are used only in log text.
                /// </summary>
                private static int _instanceCounter = 0;
                private readonly TaskFactory _backgroundTaskFactory;
                private readonly IExceptionHandlingStrategy _loggingExceptionHandlingStrategy;
                private readonly TaskCompletionSource<bool> _buildComponentsTaskSource = new TaskCompletionSource<bool>();
                private readonly TaskCompletionSource<bool> _buildFactoriesTaskSource = new TaskCompletionSource<bool>();
                /// <summary>
                /// The previous item's factories task; this item's factories result is taken from
                /// it.
                /// </summary>
                private readonly Task<bool> _parentBuildFactoriesTask;
                /// <summary>
                /// The previous item's components task, used the same way for components.
                /// </summary>
                private readonly Task<bool> _parentBuildComponentsTask;
                private readonly int _instanceId;

                public Task<bool> BuildComponentsTask { get { return _buildComponentsTaskSource.Task; } }
                public Task<bool> BuildFactoriesTask { get { return _buildFactoriesTaskSource.Task; } }
                
                public BuildRunWorkItem(
                    TaskFactory backgroundTaskFactory,
                    IExceptionHandlingStrategy loggingExceptionHandlingStrategy,
                    Task<bool> parentBuildComponentsTask = null,
                    Task<bool> parentBuildFactoriesTask = null)
                {
                    _backgroundTaskFactory = backgroundTaskFactory;
                    _loggingExceptionHandlingStrategy = loggingExceptionHandlingStrategy;
                    // The first work item has no parent, so it chains onto
                    // ThreadingExtensions.TrueTask.
                    _parentBuildFactoriesTask = parentBuildFactoriesTask ?? ThreadingExtensions.TrueTask;
                    _parentBuildComponentsTask = parentBuildComponentsTask ?? ThreadingExtensions.TrueTask;

                    _instanceId = Interlocked.Increment(ref _instanceCounter);

                    _logger.InfoFormat("BuildRunWorkItem {0} was created", _instanceId);
                }
                

                /// <summary>
                /// Components and factories are chained independently. Each combined task is copied
                /// into its TaskCompletionSource by a continuation on the background scheduler.
                /// </summary>
                public void SetBuildTasks(Task[] buildComponentTasks, Task[] buildFactoriesTasks)
                {
                    _logger.InfoFormat("BuildRunWorkItem {0} received {1} component tasks and {2} factories tasks", _instanceId, buildComponentTasks.Length, buildFactoriesTasks.Length);

                    ContinueAncestorTask(buildComponentTasks, _parentBuildComponentsTask, "components")
                        .ContinueSynchronouslyWith(t => t.CopyToTaskCompletionSource(_buildComponentsTaskSource),
                            _backgroundTaskFactory.Scheduler);

                    ContinueAncestorTask(buildFactoriesTasks, _parentBuildFactoriesTask, "factories")
                        .ContinueSynchronouslyWith(t => t.CopyToTaskCompletionSource(_buildFactoriesTaskSource),
                            _backgroundTaskFactory.Scheduler);
                }

                /// <summary>
                /// Uses TrySetException, so a task that is already completed is left as it is.
                /// Faulting both tasks makes later items that chain onto this one see the failure.
                /// </summary>
                public void MarkFaulted(Exception reason)
                {
                    _logger.InfoFormat("{0} was marked as faulted with error {1}", this, reason.CreateLogMessage());
                    _buildFactoriesTaskSource.TrySetException(reason);
                    _buildComponentsTaskSource.TrySetException(reason);
                }

                public override string ToString()
                {
                    return string.Format("BuildRunWorkItem {0}", _instanceId);
                }

                /// <summary>
                /// Waits for the parent and all build tasks. The result is the parent's bool unless
                /// any of them faulted, in which case it is false. Example: parent true and three
                /// successful tasks give true; if one task faults, the result is false. The next
                /// item then reads false from its parent and reports false even if its own tasks
                /// succeed.
                /// </summary>
                private Task<bool> ContinueAncestorTask(Task[] buildTasks, Task<bool> parent, string type)
                {
                    // With no build tasks, the parent is passed through unchanged, including when
                    // it is faulted.
                    if (buildTasks.Length == 0)
                    {
                        return parent;
                    }
                    
                    // The parent is placed first so that its own fault is collected together with
                    // those of the build tasks.
                    var whenAllTasks = new List<Task>(buildTasks.Length + 1) { parent };
                    whenAllTasks.AddRange(buildTasks);
                    buildTasks = whenAllTasks.ToArray();

                    var continueWhenAll = _backgroundTaskFactory.ContinueWhenAll(buildTasks.ToArray(),
                        tasks =>
                        {
                            // Only faulted tasks contribute exceptions. A canceled task has a null
                            // Exception and so does not count as a failure here.
                            var exceptions =
                                tasks
                                    .Where(t => t.Exception != null)
                                    .SelectMany((t) => t.Exception.InnerExceptions)
                                    .ToArray();

                            if (exceptions.Length > 0)
                            {
                                _logger.InfoFormat("{0} for {1} is completed with error", this, type);
                                // If the strategy returns, the result is false. If it rethrows,
                                // this continuation faults, and SetBuildTasks copies that fault
                                // into the item's task.
                                _loggingExceptionHandlingStrategy.HandleOrRethrow(new AggregateException(exceptions));
                                return false;
                            }

                            _logger.InfoFormat("{0} for {2} is completed with result {1}", this, parent.Result, type);
                            // The build tasks' own results are ignored; only the parent's bool is
                            // carried forward.
                            return parent.Result;
                        });

                    return continueWhenAll;
                }
            }
            

            private readonly TaskFactory _backgroundTaskFactory;
            private readonly IExceptionHandlingStrategy _loggingExceptionHandlingStrategy;
            /// <summary>
            /// The latch also serves as the lock object that guards _currentWorkItem.
            /// </summary>
            private readonly Latch _sync = new Latch();
            /// <summary>
            /// Replaced by RegisterWork and read under the lock by both task properties.
            /// </summary>
            private BuildRunWorkItem _currentWorkItem;

            public BuildRun(TaskFactory backgroundTaskFactory, IExceptionHandlingStrategy loggingExceptionHandlingStrategy)
            {
                _backgroundTaskFactory = backgroundTaskFactory;
                _loggingExceptionHandlingStrategy = loggingExceptionHandlingStrategy;
                // The work item created here goes to the first registration. Task properties read
                // before any build therefore wait on that first build.
                _currentWorkItem = new BuildRunWorkItem(_backgroundTaskFactory, _loggingExceptionHandlingStrategy);
            }

            public Task<bool> BuildComponentsTask
            {
                get
                {
                    lock (_sync)
                    {
                        return _currentWorkItem.BuildComponentsTask;
                    }
                }
            }

            public Task<bool> BuildFactoriesTask
            {
                get
                {
                    lock (_sync)
                    {
                        return _currentWorkItem.BuildFactoriesTask;
                    }
                }
            }

            /// <summary>
            /// Returns the work item for a new build. When the latch's TryEnter succeeds, the item
            /// from the constructor is reused. Otherwise a new item is created that chains onto the
            /// current one, and it replaces the current one.
            /// </summary>
            public BuildRunWorkItem RegisterWork()
            {
                var firstRegistration = _sync.TryEnter();
                lock (_sync)
                {
                    if (!firstRegistration)
                    {
                        // The new item takes the previous item's tasks as parents, which forms a
                        // chain with one link per build.
                        _currentWorkItem = new BuildRunWorkItem(
                            _backgroundTaskFactory,
                            _loggingExceptionHandlingStrategy,
                            _currentWorkItem.BuildComponentsTask,
                            _currentWorkItem.BuildFactoriesTask);
                    }

                    return _currentWorkItem;
                }
            }
        }

        /// <summary>
        /// Registration state is guarded by two locks. _factorySync covers the layout and factory
        /// maps, and _componentRegistrationSync covers the creation and waiting maps.
        /// RegisterLayout and TryExtractLayoutForComponent reach the second lock while holding the
        /// first.
        /// </summary>
        private class UiBuilderEngine
        {
            /// <summary>
            /// Number of reading scopes currently open, changed only with Interlocked.
            /// </summary>
            private int _buildCounter;
            private readonly IUiConstructor _uiConstructor;
            private readonly IUiRepository _uiRepository;
            private readonly IExceptionHandlingStrategy _loggingExceptionHandlingStrategy;
            private readonly TaskFactory _backgroundTaskFactory;
            private readonly object _factorySync = new object();
            private readonly object _componentRegistrationSync = new object();
            /// <summary>
            /// Component key to parked layout. A later layout for the same component key overwrites
            /// an earlier one.
            /// </summary>
            private readonly Dictionary<UiKey, UiComponentLayout> _componentToLayout = new Dictionary<UiKey, UiComponentLayout>();
            /// <summary>
            /// Factory key to the parked layouts that wait for that factory.
            /// </summary>
            private readonly Dictionary<UiKey, List<UiComponentLayout>> _factoryToLayout = new Dictionary<UiKey, List<UiComponentLayout>>();
            /// <summary>
            /// Factory key to its metadata task, already wrapped so that the factory is created
            /// first. Entries are never removed, so layouts that arrive in later builds attach to
            /// the factory at once.
            /// </summary>
            private readonly Dictionary<UiKey, Task<OrderedMetadata<ComponentMetadata>>> _factoryToMetadata = new Dictionary<UiKey, Task<OrderedMetadata<ComponentMetadata>>>();
            /// <summary>
            /// Component key to its creation task while that creation runs. The entry is removed
            /// when creation succeeds.
            /// </summary>
            private readonly Dictionary<UiKey, Task<UiKey>> _creatingComponents = new Dictionary<UiKey, Task<UiKey>>();
            /// <summary>
            /// Waiters for component keys that GetComponentBuildTask was asked about before any
            /// creation was registered.
            /// </summary>
            private readonly Dictionary<UiKey, TaskCompletionSource<UiKey>> _componentWaiting = new Dictionary<UiKey, TaskCompletionSource<UiKey>>();


            public UiBuilderEngine(IUiConstructor uiConstructor, IUiRepository uiRepository, IExceptionHandlingStrategy loggingExceptionHandlingStrategy, TaskFactory backgroundTaskFactory)
            {
                _uiConstructor = uiConstructor;
                _uiRepository = uiRepository;
                _loggingExceptionHandlingStrategy = loggingExceptionHandlingStrategy;
                _backgroundTaskFactory = backgroundTaskFactory;
            }

            /// <summary>
            /// Each call must have its returned disposable disposed exactly once. Disposal runs
            /// CompleteReading, which settles the waiters when the count reaches zero.
            /// </summary>
            public IDisposable StartReading()
            {
                Interlocked.Increment(ref _buildCounter);
                return Disposable.Create(CompleteReading);
            }

            /// <summary>
            /// Returns creation tasks only for layouts whose factory is already registered. Every
            /// other layout is parked, and the returned array is then empty for it.
            /// </summary>
            public Task[] RegisterLayout(IEnumerable<UiComponentLayout> uiComponentLayouts)
            {
                var result = new List<Task>();

                foreach (var uiComponentLayout in uiComponentLayouts)
                {
                    lock (_factorySync)
                    {
                        Task<OrderedMetadata<ComponentMetadata>> factoryPromise;
                        if (_factoryToMetadata.TryGetValue(uiComponentLayout.FactoryKey, out factoryPromise))
                        {
                            var layout = uiComponentLayout;
                            // The component is created from the factory's task, so its creation
                            // starts only after the factory has been created.
                            result.Add(RegisterComponent(uiComponentLayout.ComponentKey, factoryPromise, layout));
                            continue;
                        }

                        AddItemFactoryToLayoutDictionary(uiComponentLayout);
                    }
                }

                return result.ToArray();
            }

            public Task RegisterFactory(UiKey factoryKey, Task<OrderedMetadata<ComponentMetadata>> factoryMetadataTask,  out Task<UiKey>[] componentCreationTasks)
            {
                // The task is reassigned so that the stored entry and the component tasks both
                // wait for CreateFactory. If CreateFactory throws, the factory task and every
                // component built from its layouts fault.
                factoryMetadataTask = factoryMetadataTask.ContinueSynchronouslyWith(f =>
                {
                    _logger.DebugFormat("Factory {0} is being created", factoryKey);                    
                    _uiConstructor.CreateFactory(f.Result.Metadata, f.Result.Order);
                    _logger.DebugFormat("Factory {0} was created", factoryKey);
                    return f.Result;

                }, _backgroundTaskFactory.Scheduler);

                List<UiComponentLayout> uiComponentLayouts;
                
                lock (_factorySync)
                {
                    uiComponentLayouts = ExtractLayoutForFactory(factoryKey);
                    // Dictionary.Add throws ArgumentException if this factory key was registered
                    // before, in this build or in any earlier one.
                    _factoryToMetadata.Add(factoryKey, factoryMetadataTask);
                }
                
                // Layouts parked for this factory become component creations. With none parked,
                // the out array is empty.
                componentCreationTasks = uiComponentLayouts != null
                    ? uiComponentLayouts
                        .Select(l => RegisterComponent(l.ComponentKey, factoryMetadataTask, l))
                        .ToArray()
                    : new Task<UiKey>[0];

                return factoryMetadataTask;
            }

            /// <summary>
            /// Starts creating a component and returns the key it is created under. When a layout
            /// is supplied or parked for the key, creation goes through CreateComponentWithLayout.
            /// Non-empty keys are tracked so that GetComponentBuildTask callers can wait for them.
            /// </summary>
            public Task<UiKey> RegisterComponent(UiKey componentKey, Task<OrderedMetadata<ComponentMetadata>> componentMetadataTask, UiComponentLayout componentLayout = null)
            {
                _logger.DebugFormat("Component {0} creation is starting", componentKey);
                
                // An empty key is never looked up in the repository, so a component with an empty
                // key is always created.
                if (!componentKey.IsEmpty && _uiRepository.IsComponentRegistered(componentKey))
                {
                    return componentKey.FromValue();
                }

                // A supplied layout takes precedence. Otherwise a layout parked under the
                // component key is claimed and removed from the maps.
                var createComponentTask = componentLayout != null || TryExtractLayoutForComponent(componentKey, out componentLayout)
                    ? CreateComponentWithLayout(componentMetadataTask, componentLayout)
                    : CreateComponent(componentMetadataTask);

                // An empty key cannot be waited on, so the task is returned without tracking.
                if (componentKey.IsEmpty)
                {
                    return createComponentTask;
                }

                lock (_componentRegistrationSync)
                {
                    // Do not replace
                    if (_creatingComponents.ContainsKey(componentKey))
                    {
                        return createComponentTask;
                    }

                    _creatingComponents.Add(componentKey, createComponentTask);
                    // The entry is removed only after successful creation.
                    UnRegisterComponentWhenCreated(componentKey, createComponentTask);
                    
                    TaskCompletionSource<UiKey> componentTaskCompletionSource;
                    // A waiter registered earlier through GetComponentBuildTask is removed and
                    // completed from this creation's outcome.
                    if (_componentWaiting.TryGetValue(componentKey, out componentTaskCompletionSource))
                    {
                        _componentWaiting.Remove(componentKey);
                        createComponentTask.ContinueSynchronouslyWith(t => t.CopyToTaskCompletionSource(componentTaskCompletionSource), _backgroundTaskFactory.Scheduler);
                    }
                }
                
                return createComponentTask;
            }

            /// <summary>
            /// Returns a task for a component's created key. It is a completed task when the key is
            /// empty or already in the repository, the creation task when one is in progress, and
            /// otherwise a waiter that a later RegisterComponent completes or CompleteReading
            /// faults.
            /// </summary>
            public Task<UiKey> GetComponentBuildTask(UiKey componentKey)
            {
                if (componentKey.IsEmpty || _uiRepository.IsComponentRegistered(componentKey))
                {
                    return componentKey.FromValue();
                }

                lock (_componentRegistrationSync)
                {
                    Task<UiKey> createComponentTask;
                    if (_creatingComponents.TryGetValue(componentKey, out createComponentTask))
                    {
                        return createComponentTask;
                    }

                    TaskCompletionSource<UiKey> componentTaskCompletionSource;
                    // There is one TaskCompletionSource per key, so repeated calls for a key
                    // return the same task.
                    if (!_componentWaiting.TryGetValue(componentKey, out componentTaskCompletionSource))
                    {
                        componentTaskCompletionSource = new TaskCompletionSource<UiKey>();
                        _componentWaiting.Add(componentKey, componentTaskCompletionSource);
                    }

                    return componentTaskCompletionSource.Task;
                }
            }

            /// <summary>
            /// A faulted creation goes to the strategy and its entry is left in place, so later
            /// lookups of that key return the faulted task.
            /// </summary>
            private void UnRegisterComponentWhenCreated(UiKey componentKey, Task<UiKey> createComponentTask)
            {
                createComponentTask.ContinueSynchronouslyWith(
                    (t) =>
                    {
                        if (t.Exception != null)
                        {
                            _loggingExceptionHandlingStrategy.HandleOrRethrow(t.Exception);
                            return;
                        }

                        _logger.DebugFormat("Component {0} was created, real key {1}", componentKey, t.Result);
                        
                        lock (_componentRegistrationSync)
                        {
                            _creatingComponents.Remove(componentKey);
                        }
                    }, _backgroundTaskFactory.Scheduler);
            }

            private Task<UiKey> CreateComponentWithLayout(Task<OrderedMetadata<ComponentMetadata>> componentMetadataTask, UiComponentLayout componentLayout)
            {
                if (!componentLayout.RegionKey.IsEmpty)
                {
                    // The component waits for its region component, then its metadata is cloned
                    // with the region's created key. If the region task faults, reading
                    // regionTask.Result throws and the metadata task faults.
                    componentMetadataTask = _backgroundTaskFactory.ContinueWhenAll(
                        componentMetadataTask,
                        GetComponentBuildTask(componentLayout.RegionKey),
                        (metadataTask, regionTask) =>
                        {
                                
                            return new OrderedMetadata<ComponentMetadata>(
                                metadataTask.Result.Metadata.CloneWithRegion(regionTask.Result),
                                metadataTask.Result.Order);
                        });
                }

                return componentMetadataTask
                    .ContinueSynchronouslyWith(f =>
                    {
                        _logger.DebugFormat("Component {0} in region {1} with factory {2} is scheduled for creation", componentMetadataTask.Result.Metadata.ComponentKey, componentMetadataTask.Result.Metadata.RegionKey, componentMetadataTask.Result.Metadata.FactoryKey);
                        // The layout is passed to the constructor together with the metadata and
                        // order.
                        return _uiConstructor.CreateComponentAsync(f.Result.Metadata, f.Result.Order, componentLayout);

                    }, _backgroundTaskFactory.Scheduler)
                    .Unwrap(_backgroundTaskFactory.Scheduler)
                    .ContinueSynchronouslyWith(t =>
                    {
                        // A component that is already destroyed when creation completes faults the
                        // task rather than reporting its key.
                        if (t.Result.IsDestroyed)
                        {
                            throw new InvalidOperationException( string.Format("Created component {0} is already destroyed", t.Result.ComponentKey));
                        }

                        // The constructor's reported ComponentKey is returned, which waiters and
                        // child regions then use.
                        return t.Result.ComponentKey;
                    }, _backgroundTaskFactory.Scheduler);
            }

            /// <summary>
            /// Uses the two-argument CreateComponentAsync and returns its unwrapped result with no
            /// destroyed check.
            /// </summary>
            private Task<UiKey> CreateComponent(Task<OrderedMetadata<ComponentMetadata>> componentMetadataTask)
            {
                return componentMetadataTask
                    .ContinueSynchronouslyWith(f =>
                    {
                        _logger.DebugFormat("Component {0} in region {1} with factory {2} is scheduled for creation", f.Result.Metadata.ComponentKey, f.Result.Metadata.RegionKey, f.Result.Metadata.FactoryKey);
                        return _uiConstructor.CreateComponentAsync(f.Result.Metadata, f.Result.Order);
                    }, _backgroundTaskFactory.Scheduler)
                    .Unwrap(_backgroundTaskFactory.Scheduler);
            }

            /// <summary>
            /// Callers hold _factorySync. Both maps are updated together so that either a factory
            /// or a component registration can claim the layout later.
            /// </summary>
            private void AddItemFactoryToLayoutDictionary(UiComponentLayout uiComponentLayout)
            {
                List<UiComponentLayout> layouts;
                if (_factoryToLayout.TryGetValue(uiComponentLayout.FactoryKey, out layouts))
                {
                    layouts.Add(uiComponentLayout);
                }
                else
                {
                    layouts = new List<UiComponentLayout> { uiComponentLayout };
                    _factoryToLayout.Add(uiComponentLayout.FactoryKey, layouts);
                }

                _componentToLayout[uiComponentLayout.ComponentKey] = uiComponentLayout;
            }

            /// <summary>
            /// Callers hold _factorySync. Returns null when nothing is parked for the factory.
            /// Otherwise it removes the factory's list and each of its component entries.
            /// </summary>
            private List<UiComponentLayout> ExtractLayoutForFactory(UiKey factoryKey)
            {
                List<UiComponentLayout> uiComponentLayouts;
                if (!_factoryToLayout.TryGetValue(factoryKey, out uiComponentLayouts))
                {
                    return null;
                }

                _factoryToLayout.Remove(factoryKey);

                foreach (var uiComponentLayout in uiComponentLayouts)
                {
                    _componentToLayout.Remove(uiComponentLayout.ComponentKey);
                }

                return uiComponentLayouts;
            }

            /// <summary>
            /// Takes _factorySync itself and removes the layout from both maps, so the factory
            /// cannot claim it again.
            /// </summary>
            private bool TryExtractLayoutForComponent(UiKey componentKey, out UiComponentLayout componentLayout)
            {
                lock (_factorySync)
                {
                    if (!_componentToLayout.TryGetValue(componentKey, out componentLayout))
                    {
                        return false;
                    }

                    _componentToLayout.Remove(componentKey);
                    // The indexer relies on both maps having been updated together in
                    // AddItemFactoryToLayoutDictionary.
                    var layouts = _factoryToLayout[componentLayout.FactoryKey];
                    // RemoveAll drops every layout in the list with this component key, not just
                    // the first one.
                    if (layouts.Count > 1)
                    {
                        layouts.RemoveAll(c => c.ComponentKey == componentKey);
                    }
                    else
                    {
                        _factoryToLayout.Remove(componentLayout.FactoryKey);
                    }

                    return true;
                }
            }

            /// <summary>
            /// Runs when a reading scope is disposed. Example: two concurrent builds raise the
            /// count to 2. The first to finish brings it to 1 and returns. The second brings it to
            /// 0 and faults every waiter that is still unmatched.
            /// </summary>
            private void CompleteReading()
            {
                lock (_componentRegistrationSync)
                {
                    // The decrement happens under the same lock as RegisterComponent, so a waiter
                    // cannot be matched while it is being faulted.
                    var newValue = Interlocked.Decrement(ref _buildCounter);
                    if (newValue != 0)
                    {
                        return;
                    }

                    foreach (var unresolvedComponent in _componentWaiting)
                    {
                        var exception = new InvalidOperationException(
                            string.Format(
                                "Component creation task for component '{0}' was requested, but component is not registered",
                                unresolvedComponent.Key));

                        unresolvedComponent.Value.SetException(exception);
                    }

                    _componentWaiting.Clear();
                }
            }
        }

        /// <summary>
        /// One visitor per BuildAsync call. It turns each component tree into metadata tasks,
        /// registers them with the engine, and records the tasks and descriptors for the work item.
        /// </summary>
        private class BuilderMetadataVisitor : BaseUiMetadataVisitor
        {
            /// <summary>
            /// Stack of read contexts. The root context sits at the bottom and is never popped.
            /// </summary>
            private class ReadingStack
            {
                private readonly Stack<BaseMetadataReadContext> _parentHierarchy = new Stack<BaseMetadataReadContext>();
                /// <summary>
                /// The context pushed when the stack held only the root, that is, the context of
                /// the outermost component now being visited. It is null at top level.
                /// </summary>
                private BaseMetadataReadContext _root;

                public BaseMetadataReadContext Peek()
                {
                    return _parentHierarchy.Peek();
                }

                public BaseMetadataReadContext PeekRoot()
                {
                    return _root;
                }

                public void Pop()
                {
                    _parentHierarchy.Pop();
                    // Returning to top level clears _root.
                    if (_parentHierarchy.Count == 1)
                    {
                        _root = null;
                    }
                }

                public void Push(BaseMetadataReadContext context)
                {
                    // A push onto the bare root starts a new outermost component, so its context
                    // becomes _root.
                    if (_parentHierarchy.Count == 1)
                    {
                        _root = context;
                    }
                    _parentHierarchy.Push(context);
                }
            }

            /// <summary>
            /// A shared, already completed task holding UiKey.Empty. Top-level components without a
            /// region resolve to it.
            /// </summary>
            private static readonly Task<UiKey> EmptyRegionTask = UiKey.Empty.FromValue();
            private readonly UiBuilderEngine _uiBuilderEngine;
            private readonly IUiRepository _uiRepository;
            private readonly TaskScheduler _backgroundTaskScheduler;
            private readonly RootMetadataReadContext _rootMetadataReadContext;
            private readonly ReadingStack _parentHierarchy = new ReadingStack();
            private readonly List<Task> _factoryTasks = new List<Task>();
            private readonly List<Task> _componentTasks = new List<Task>();
            private readonly List<BuildingComponentDescriptor> _buildingComponentDescriptors = new List<BuildingComponentDescriptor>();

            public BuilderMetadataVisitor(
                UiBuilderEngine uiBuilderEngine,
                MetadataOrderSource metadataOrderSource,
                IUiRepository uiRepository,
                TaskScheduler backgroundTaskScheduler)
            {
                _uiBuilderEngine = uiBuilderEngine;
                _uiRepository = uiRepository;
                _backgroundTaskScheduler = backgroundTaskScheduler;
                // The root context draws orders from the builder's shared source. Nested contexts
                // count within their level.
                _rootMetadataReadContext = new RootMetadataReadContext(EmptyRegionTask, metadataOrderSource);                
                _parentHierarchy.Push(_rootMetadataReadContext);
            }

            public List<Task> FactoryTasks
            {
                get
                {
                    return _factoryTasks;
                }
            }

            public List<Task> ComponentTasks
            {
                get
                {
                    return _componentTasks;
                }
            }

            public List<BuildingComponentDescriptor> BuildingComponentDescriptors
            {
                get
                {
                    return _buildingComponentDescriptors;
                }
            }

            /// <summary>
            /// Registers one component. A component with a factory key becomes a factory, and its
            /// children are not entered. Otherwise the component is created, and its context is
            /// pushed so that children are placed in it as their region.
            /// </summary>
            public override bool VisitEnter(ComponentMetadata metadata)
            {
                var context = _parentHierarchy.Peek();
                // Order is taken before any registration, so siblings keep visit order. A
                // top-level component takes the next value from the shared source, and a child
                // takes the next value of its parent's level.
                var componentOrder = context.NextOrder();


                var parentRegionBuildTask = GetParentRegionTask(context, metadata.RegionKey);
                // The metadata waits for its parent region. If that region's key is empty, the
                // component's own RegionKey is kept.
                var componentTask = parentRegionBuildTask.ContinueSynchronouslyWith(keyTask => new OrderedMetadata<ComponentMetadata>(metadata.CloneWithRegion(keyTask.Result.IsEmpty ? metadata.RegionKey : keyTask.Result), componentOrder), _backgroundTaskScheduler);

                if (!metadata.FactoryKey.IsEmpty)
                {
                    _logger.DebugFormat("Factory {0} is scheduled for creation in region {1}. ", metadata.FactoryKey, metadata.RegionKey);

                    Task<UiKey>[] componentCreationTasks = null;
                    // Returns the factory's creation task and, through the out parameter, creation
                    // tasks for layouts already parked under this factory.
                    _factoryTasks.Add(_uiBuilderEngine.RegisterFactory(metadata.FactoryKey, componentTask, out componentCreationTasks));
                    _componentTasks.AddRange(componentCreationTasks);
                    // Each descriptor is built from this factory metadata's RegionKey.
                    BuildingComponentDescriptors.AddRange(componentCreationTasks.Select(task => GetBuidlingComponentDescriptor(metadata.RegionKey, task)));

                    // Returning false means this factory's child metadata is not entered.
                    return false;
                }

                var createComponentTask = _uiBuilderEngine.RegisterComponent(metadata.ComponentKey, componentTask);
                _componentTasks.Add(createComponentTask);

                BuildingComponentDescriptors.Add(GetBuidlingComponentDescriptor(metadata.RegionKey, createComponentTask));
                
                // Children wait for this component's creation task as their region and continue
                // from componentOrder.NextLevel().
                _parentHierarchy.Push(new MetadataReadContext(createComponentTask, componentOrder.NextLevel(), metadata.RegionKey));
                return true;
            }

            public override void VisitLeave(ComponentMetadata metadata)
            {
                _parentHierarchy.Pop();
            }

            /// <summary>
            /// A nested component's region is its parent's creation task. A top-level component
            /// resolves its RegionKey through the engine, or through EmptyRegionTask when that key
            /// is empty.
            /// </summary>
            private Task<UiKey> GetParentRegionTask(BaseMetadataReadContext metadataReadContext, UiKey parentRegionKey)
            {
                if (!Equals(_rootMetadataReadContext, metadataReadContext))
                {
                    return metadataReadContext.ParentRegionCreationTask;
                }

                if (parentRegionKey.IsEmpty)
                {
                    return EmptyRegionTask;
                }

                return _uiBuilderEngine.GetComponentBuildTask(parentRegionKey);

            }

            /// <summary>
            /// Pairs a component task with a task for its top-level region. Inside a tree, the
            /// outermost component's region key and creation task are used. Example: top-level A in
            /// region R with child B gives B a region task that resolves R's controller to its
            /// top-level region. When the region key is empty, the component's own task, or the
            /// outermost component's creation task, is used.
            /// </summary>
            private BuildingComponentDescriptor GetBuidlingComponentDescriptor(UiKey regionKey, Task<UiKey> componentTask)
            {
                var rootMetadataReadContext = _parentHierarchy.PeekRoot();

                var resolvedRegionTask = componentTask;

                if (rootMetadataReadContext != null)
                {
                    regionKey = rootMetadataReadContext.RegionKey;

                    resolvedRegionTask = rootMetadataReadContext.ParentRegionCreationTask;
                }

                if (!regionKey.IsEmpty)
                {
                    resolvedRegionTask = _uiBuilderEngine.GetComponentBuildTask(regionKey)
                        .ContinueSynchronouslyWith(
                            t =>
                            {
                                // The region's created key is resolved to its controller, and then
                                // to that controller's top-level region.
                                return _uiRepository.ResolveTopLevelRegion(_uiRepository.ResolveController<BrariVan.Shell.Contracts.Modularity.Controllers.IController>(t.Result));
                            }, _backgroundTaskScheduler);
                }

                return new BuildingComponentDescriptor(resolvedRegionTask, componentTask);
            }

            /// <summary>
            /// State for one nesting level: the task that yields the region for components read at
            /// this level, and how their order is chosen.
            /// </summary>
            private abstract class BaseMetadataReadContext
            {
                /// <summary>
                /// For the root context this is EmptyRegionTask. For a component's context it is
                /// that component's creation task.
                /// </summary>
                private readonly Task<UiKey> _parentRegionCreationTask;

                public abstract UiKey RegionKey { get; }

                protected BaseMetadataReadContext(Task<UiKey> parentRegionCreationTask)
                {
                    _parentRegionCreationTask = parentRegionCreationTask;
                }

                public Task<UiKey> ParentRegionCreationTask
                {
                    get
                    {
                        return _parentRegionCreationTask;
                    }
                }

                public abstract MetadataOrder NextOrder();
            }

            /// <summary>
            /// Context for top-level metadata. It has an empty region key and draws orders from the
            /// builder-wide source.
            /// </summary>
            private class RootMetadataReadContext : BaseMetadataReadContext
            {
                private readonly MetadataOrderSource _metadataOrderSource;

                public RootMetadataReadContext(
                    Task<UiKey> parentRegionCreationTask,
                    MetadataOrderSource metadataOrderSource)
                    : base(parentRegionCreationTask)
                {
                    _metadataOrderSource = metadataOrderSource;
                }

                public override UiKey RegionKey
                {
                    get
                    {
                        return UiKey.Empty;
                    }
                }

                public override MetadataOrder NextOrder()
                {
                    return _metadataOrderSource.Next();
                }
            }

            /// <summary>
            /// Context for the children of one component. It keeps that component's region key and
            /// a running order for its level.
            /// </summary>
            private class MetadataReadContext : BaseMetadataReadContext
            {
                private readonly UiKey _regionKey;
                private MetadataOrder _levelOrder;

                public MetadataReadContext(Task<UiKey> parentRegionCreationTask, MetadataOrder levelOrder, UiKey regionKey)
                    : base(parentRegionCreationTask)
                {
                    _levelOrder = levelOrder;
                    _regionKey = regionKey;
                }

                public override UiKey RegionKey
                {
                    get
                    {
                        return _regionKey;
                    }
                }

                /// <summary>
                /// Advances before returning, so the first child gets Next() of the level order
                /// that was passed in, not that order itself.
                /// </summary>
                public override MetadataOrder NextOrder()
                {
                    _levelOrder = _levelOrder.Next();
                    return _levelOrder;
                }
            }
        }

        /// <summary>
        /// One static logger shared by the builder and all of its nested classes.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("GarlaTro");
    }
}
