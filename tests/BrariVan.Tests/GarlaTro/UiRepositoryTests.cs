// The UI core's repository (056 UiRepository, registered by UiCoreMetadataProvider): the UI builder
// and the UI factories create every component through it; and its build registry, which tells when
// a root region (a window's menu, its status bar) is built; and the builder director, which hands the
// builder metadata and layouts as they arrive. The components here are plain controllers, so no WPF
// is needed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Core;
using GarlaTro.Core.InstanceContexts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Metadata;
using GarlaTro.UI.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.RegionAdapters;
using Xunit;

namespace BrariVan.Tests.GarlaTro
{
    public class UiRepositoryTests
    {
        private sealed class Component : IUiComponent
        {
            public Component(UiKey componentKey, UiKey regionKey)
            {
                ComponentKey = componentKey;
                RegionKey = regionKey;
            }

            public event EventHandler Destroyed;

            public event EventHandler<PropertyChangedEventArgs<UiKey>> RegionKeyChanged { add { } remove { } }

            public bool IsDestroyed { get; private set; }

            public UiKey ComponentKey { get; }

            public UiKey RegionKey { get; }

            public bool TryGetController<TController>(out TController controller) where TController : class
            {
                controller = this as TController;
                return controller != null;
            }

            public void Destroy()
            {
                IsDestroyed = true;
                Destroyed?.Invoke(this, EventArgs.Empty);
            }
        }

        private sealed class Factory : IUiComponentFactory
        {
            private readonly bool _applicable;
            public readonly List<ComponentContext> Built = new List<ComponentContext>();

            public Factory(bool applicable)
            {
                _applicable = applicable;
            }

            public bool IsApplicable(ComponentContext context) => _applicable;

            public UiKey GetComponentKey(ComponentContext context) => context.ComponentKey;

            public Task<IUiComponent> CreateAsync(ComponentContext context)
            {
                Built.Add(context);
                return Task.FromResult<IUiComponent>(new Component(context.GetOrCreateComponentKey(), context.RegionKey));
            }

            public Task<ComponentState> GetComponentLayoutAsync(IUiComponent component) => Task.FromResult<ComponentState>(null);
        }

        private sealed class Handler : IUiComponentHandler
        {
            public readonly List<UiKey> Handled = new List<UiKey>();

            public Task HandleAsync(IUiComponentHandlerContext context)
            {
                lock (Handled) Handled.Add(context.ComponentKey);
                return Task.FromResult(0);
            }
        }

        /// <summary>
        /// Records what it is given; its first component is held until released, as a long build
        /// step would hold it.
        /// </summary>
        private sealed class HoldingBuilder : IUiBuilder
        {
            public readonly ManualResetEventSlim Holding = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim();
            public readonly List<UiKey> Layouts = new List<UiKey>();

            public void AddComponent(ComponentMetadata component)
            {
                Holding.Set();
                Release.Wait(TimeSpan.FromSeconds(20));
            }

            public void AddComponentLayout(UiComponentLayout componentLayout)
            {
                lock (Layouts) Layouts.Add(componentLayout.ComponentKey);
            }

            public Task BuildAsync() => Task.FromResult(true);
            public Task<bool> GetBuildingComponentsTask() => Task.FromResult(true);
            public Task<bool> GetBuildingFactoriesTask() => Task.FromResult(true);
        }

        private sealed class NoSavedLayout : IPrerequisiteValueProvider<IObservable<UiComponentLayout[]>>
        {
            public IObservable<UiComponentLayout[]> Get() => Observable.Never<UiComponentLayout[]>();
            public Task<IObservable<UiComponentLayout[]>> GetAsync() => Task.FromResult(Get());
        }

        private static UiComponentLayout Layout(string componentKey) =>
            new UiComponentLayout(UiKey.Create(componentKey), UiKey.Empty, UiKey.Empty, new StateData(default(StateKey), null), null);

        private static ComponentMetadata Metadata(UiKey componentKey, UiKey regionKey) =>
            new ComponentMetadata(Enumerable.Empty<BaseComponentItemMetadata>(), regionKey, componentKey, UiKey.Empty);

        [Fact]
        public void Components_are_built_in_their_region_by_the_first_applicable_factory_and_leave_when_destroyed()
        {
            var strategy = new ApplicationStartTests.RecordingStrategy();
            var repository = new UiRepository(strategy, new IComponentRegionAdapter[0], NullPrerequisiteRepository.Default, null,
                InstanceContextFactory.Default, TaskScheduler.Default, new TaskFactory(TaskScheduler.Default));
            var notApplicable = new Factory(false);
            var factory = new Factory(true);
            var handler = new Handler();
            repository.RegisterComponentFactories(new IUiComponentFactory[] { notApplicable, factory });
            repository.RegisterComponentHandler(handler);

            UiKey window = repository.CreateComponentAsync(Metadata(UiKey.Create("window"), UiKey.Empty), (MetadataOrder)1000L).Result;
            var tab = repository.CreateComponentAsync<Component>(Metadata(UiKey.Create("tab"), window), (MetadataOrder)1001L).Result;

            Assert.Empty(notApplicable.Built);
            Assert.Equal(2, factory.Built.Count);
            Assert.Equal(new[] { window, tab.ComponentKey }, handler.Handled);
            Assert.True(repository.IsComponentInitialized(tab.ComponentKey));
            Assert.Same(tab, repository.ResolveController<Component>(tab.ComponentKey));
            Assert.True(repository.TryGetRootRegion(tab.ComponentKey, out IUiComponent root));
            Assert.Equal(window, root.ComponentKey);
            Assert.True(repository.TryResolveControllerInTree(window, out Component found));
            Assert.Equal(window, found.ComponentKey);

            // A component whose region is not registered fails to build.
            var orphan = repository.CreateComponentAsync(Metadata(UiKey.Create("orphan"), UiKey.Create("nowhere")), (MetadataOrder)1002L);
            Assert.IsType<InvalidOperationException>(Assert.Throws<AggregateException>(() => orphan.Wait()).Flatten().InnerExceptions.Single());

            repository.ResolveController<Component>(window).Destroy();
            Assert.False(repository.IsComponentRegistered(window));
            Assert.False(repository.IsComponentInitialized(window));
            Assert.True(repository.IsComponentRegistered(tab.ComponentKey));
            Assert.Empty(strategy.Errors);
        }

        [Fact]
        public void A_layout_pushed_while_the_first_metadata_and_layout_are_being_built_reaches_the_builder_after_them()
        {
            var builder = new HoldingBuilder();
            var metadata = new Subject<IEnumerable<BaseMetadata>>();
            var director = new UiBuilderDirector(builder, new UiRepository(new ApplicationStartTests.RecordingStrategy(), new IComponentRegionAdapter[0],
                    NullPrerequisiteRepository.Default, null, InstanceContextFactory.Default, TaskScheduler.Default, new TaskFactory(TaskScheduler.Default)),
                new NoSavedLayout(), metadata, new ApplicationStartTests.RecordingStrategy(), TaskScheduler.Default);

            director.LoadLayoutAsync(new[] { Layout("first") });
            var first = Task.Run(() => metadata.OnNext(new BaseMetadata[] { Metadata(UiKey.Create("window"), UiKey.Empty) }));
            Assert.True(builder.Holding.Wait(TimeSpan.FromSeconds(20)));

            // Pushed from another thread while the first pairing is still with the builder.
            var pushed = Task.Run(() => director.LoadLayoutAsync(new[] { Layout("pushed") }));
            pushed.Wait(TimeSpan.FromMilliseconds(500));
            builder.Release.Set();

            Assert.True(Task.WaitAll(new[] { first, pushed }, TimeSpan.FromSeconds(20)));
            Assert.Equal(new[] { UiKey.Create("first"), UiKey.Create("pushed") }, builder.Layouts);
        }

        [Fact]
        public void Root_building_completes_when_the_components_under_that_root_are_built_even_if_one_failed()
        {
            UiKey menu = UiKey.Create("menu"), statusBar = UiKey.Create("status bar");
            var menuItem = new TaskCompletionSource<UiKey>();
            var failingMenuItem = new TaskCompletionSource<UiKey>();
            var statusItem = new TaskCompletionSource<UiKey>();
            var registry = new UiBuildComponentRegistry(new TaskFactory(TaskScheduler.Default));
            registry.RegisterBuildingComponents(new[]
            {
                new BuildingComponentDescriptor(Task.FromResult(menu), menuItem.Task),
                new BuildingComponentDescriptor(Task.FromResult(menu), failingMenuItem.Task),
                new BuildingComponentDescriptor(Task.FromResult(statusBar), statusItem.Task),
            });

            var menuBuilt = registry.GetValueAsync(new UiComponentRootBuildingCompletionPrerequisite(menu));
            Assert.True(registry.GetValueAsync(new UiComponentRootBuildingCompletionPrerequisite(UiKey.Create("no components"))).Wait(TimeSpan.FromSeconds(20)));
            menuItem.SetResult(UiKey.Create());
            Assert.False(menuBuilt.Wait(TimeSpan.FromMilliseconds(200)));

            failingMenuItem.SetException(new InvalidOperationException("not built"));
            Assert.True(menuBuilt.Wait(TimeSpan.FromSeconds(20)));
            Assert.False(statusItem.Task.IsCompleted);
        }
    }
}
