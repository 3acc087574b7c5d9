/*
 * Registers the UI layer's services, singletons and prerequisite providers with the module's
 * dependency repository when Initialize runs. Most registrations read their dependencies from the
 * repository through prerequisite keys, build an object from them, and bind it to a type or a
 * well-known key. Several results are held back behind other prerequisites: theme loading gates
 * building, factory building gates factories, and full UI building gates components and the
 * thread-pool reset. The window strategy is built here as a tree of owner, position and activation
 * strategies that share one screen service and the UI task factory. Internal keyed prerequisites
 * connect the layout merger to the builder director and connect the raw installed theme to the
 * public Theme prerequisite.
 */
namespace GarlaTro.UI;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Controls;
using BrariVan.Controls.ThemeSupport;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Prerequisites;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.PrerequisiteProviders;
using GarlaTro.Application.Contracts;
using GarlaTro.Application.Contracts.Settings;
using GarlaTro.Application.Settings;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Infrastructure.Contracts.Settings;
using GarlaTro.UI.Application;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Application;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentFactories;
using GarlaTro.UI.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Layout;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.Prerequisites;
using GarlaTro.UI.Modularity.PrerequisiteProviders;
using GarlaTro.UI.Modularity.RegionAdapters;
using GarlaTro.UI.Modularity.ViewParts;
using GarlaTro.UI.Themes;
using GarlaTro.UI.WinAPI;
using GarlaTro.UI.Windows;
using GarlaTro.UI.Windows.Strategies;
using GarlaTro.UI.Windows.Strategies.WindowActivationStrategies;
using GarlaTro.UI.Windows.Strategies.WindowOwnerStrategies;
using GarlaTro.UI.Windows.Strategies.WindowPositionStrategies;

/// <summary>
/// Represents the UI Core metadata provider.
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class UiCoreMetadataProvider : BaseRegistrationMetadataProvider
{
    /// <summary>
    /// Key values for the two internal keyed prerequisites below. The enum is private, so no other
    /// class can build a keyed prerequisite that matches these keys.
    /// </summary>
    private enum InternalUiPrerequisites
    {
        /// <summary>
        /// Key for the merged layout stream that UiLayoutCollectionMerger provides and
        /// UiBuilderDirector reads.
        /// </summary>
        DeserializedUiComponentLayout,
        /// <summary>
        /// Key for the installed theme that ThemeProvider produces before any theme handler has
        /// run.
        /// </summary>
        InstalledTheme,
    }

    /// <summary>
    /// These keyed prerequisites are internal: outside code reaches layouts and themes only through
    /// the public prerequisites built on top of them.
    /// </summary>
    internal static readonly Prerequisite<IObservable<UiComponentLayout[]>> AggregatedUiComponentLayout = new KeyedPrerequisite<InternalUiPrerequisites, IObservable<UiComponentLayout[]>>(InternalUiPrerequisites.DeserializedUiComponentLayout);

    /// <summary>
    /// ThemeProvider in RegisterThemeServices fills this prerequisite, and only
    /// ThemeLoadHandlerProvider reads it. That provider passes the value through the theme handlers
    /// before it publishes WellKnownUiPrerequisites.Theme.
    /// </summary>
    internal static readonly Prerequisite<InstalledTheme> InternalThemePrerequisite = new KeyedPrerequisite<InternalUiPrerequisites, InstalledTheme>(InternalUiPrerequisites.InstalledTheme);

    /// <summary>
    /// This is the cascade step in device-independent pixels, shared by every position strategy
    /// that offsets the next window.
    /// </summary>
    private const int NextWindowOffset = 27;

    /// <summary>
    /// Initializes a collection of dependency registrations.
    /// </summary>
    protected override void Initialize()
    {
        // Registration order follows dependencies loosely; the repository resolves prerequisites
        // by key, so the order here only matters where a registration reads a value from another
        // one in this method.
        RegisterApplication();
        // Registers the resources holder, the icon providers and the application icon provider.
        RegisterResourceSupport();
        // The UI scheduler and the UI task factory are registered early because many later
        // registrations read them by key.
        RegisterUiScheduler();
        // Registers the providers that hand out factories, components, commands and close results.
        // Each one is gated on building-completion prerequisites that RegisterUiBuilder registers.
        RegisterUiFactoryProviders();
        // Registers the two state serializer providers, which are keyed by the default serializer
        // key and the embedded serializer key.
        RegisterComponentSerializers();
        // Wires the layout merger, the builder director, the builder with its proxy, and the two
        // completion prerequisites.
        RegisterUiBuilder();
        // Registers the single UiRepository instance under both its interface and its concrete
        // type. This is the instance that IUiConstructor returns once factories, components and
        // the handler are attached.
        RegisterUiRepository();
        // Registers the stateless services, such as the Win API, the screen service, the window
        // adapters, the mouse wrappers and the lock file service.
        RegisterServices();
        // Applies the thread-pool configuration and schedules its reset for after UI building.
        RegisterThreadPoolConfiguration();
        // Builds the composite window strategy from the screen service, the splash screen strategy
        // and the UI task factory.
        RegisterWindowStrategy();
        // Registers exactly one layout storage provider, chosen by whether any storage plugins
        // exist.
        RegisterLayoutServices();
        // Registers the theme storage, the raw theme provider and the public theme provider that
        // runs the handlers.
        RegisterThemeServices();
        // Registers the view part repository provider. The same instance also serves as the UI
        // component handler.
        RegisterViewPartRepositoryProvider();
    }

    /// <summary>
    /// Builds the complete window strategy that RegisterWindowStrategy registers as a singleton.
    /// The taskFactory passed in is the UI task factory, so the subscription and splash-following
    /// strategies run their continuations on the UI scheduler.
    /// </summary>
    private static IWindowStrategy CreateWindowStrategy(IScreenService screenService, ISplashScreenStrategy splashScreenStrategy, IExternallyManagedWindowsRepository externallyManagedWindowsRepository, TaskFactory taskFactory)
    {
        // The owner part receives only the task factory, because finding an owner needs no screen
        // information.
        var ownerStrategy = CreateWindowOwnerStrategy(taskFactory);

        // The position part needs the screen service for placement and the splash screen strategy
        // and externally managed windows repository so it can follow a splash screen.
        var windowPositionStrategy = CreateWindowPositionStrategy(screenService, splashScreenStrategy, externallyManagedWindowsRepository, taskFactory);

        // The activation part has no dependencies, so each call builds a new chain.
        var activationStrategy = CreateWindowActivationStrategy();

        // The order is owner, then position, then activation, because placement may depend on the
        // owner and activation should come after the window is placed.
        return new WindowStrategyAggregator(ownerStrategy, windowPositionStrategy, activationStrategy);
    }

    /// <summary>
    /// Builds the activation chain, which is made of two alternative activation strategies, an
    /// aggregate over them, the adapter to IWindowStrategy, and a loaded decorator.
    /// </summary>
    private static IWindowStrategy CreateWindowActivationStrategy()
    {
        IWindowActivationStrategy lastWindowActivationStrategy = new LastWindowActivationStrategy();     // window activation strategy for last opened window of given type
        IWindowActivationStrategy ownerWindowActivationStrategy = new OwnerWindowActivationStrategy();      // window activation strategy for owner window

        //////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // active window selection from alternative windows
        //////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        var windowActivationStrategies = new[] { ownerWindowActivationStrategy, lastWindowActivationStrategy };

        // The array gives the owner-window strategy first and the last-window strategy second. Any
        // precedence the aggregate applies follows this order.
        IWindowActivationStrategy activationStrategy = new AggregateWindowActivationStrategy(windowActivationStrategies);

        //////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // final window activation strategy
        //////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        IWindowStrategy activationWindowStrategy = new ActivationWindowStrategy(activationStrategy);

        // Activation is wrapped in the loaded decorator so it runs once the window has loaded.
        return new LoadedWindowStrategy(activationWindowStrategy);
    }

    /// <summary>
    /// Builds the owner chain. The selector receives the combined owner-plus-subscription strategy
    /// as its primary and the top-owner strategy as its default.
    /// </summary>
    private static IWindowStrategy CreateWindowOwnerStrategy(TaskFactory taskFactory)
    {
        // Assigns the owner to a window that is being opened.
        IWindowStrategy ownerWindowStrategy = new OwnerWindowStrategy();
        // This strategy takes the UI task factory, so its reactions to owner changes are scheduled
        // on the UI scheduler.
        IWindowStrategy ownerSubscriptionWindowStrategy = new OwnerSubscriptionWindowStrategy(taskFactory);

        // With no owner resolved, the top-level window found for the empty key is used as the
        // fallback owner.
        IWindowStrategy defaultOwnerStrategy = new TopOwnerWindowStrategy(UiKey.Empty);

        ////////////////////////////////////////////////////////////////////////////////////////////
        // to be better testable
        ////////////////////////////////////////////////////////////////////////////////////////////
        return
            new OwnerWindowStrategySelector(
                new WindowStrategyAggregator(
                    ownerWindowStrategy,
                    ownerSubscriptionWindowStrategy
                ),
                defaultOwnerStrategy
            );
    }

    /// <summary>
    /// Wraps a position strategy in a LoadedWindowStrategy, so the strategy is applied in relation
    /// to the window's Loaded state rather than when the window is created.
    /// CreateWindowPositionStrategy applies it to four of the five selector entries.
    /// </summary>
    private static IWindowStrategy DecorateWindowStrategy(IWindowStrategy strategy)
    {
        //////////////////////////////////////////////////////////////////////////////////////////////
        // behaviour independent logic decorators
        //////////////////////////////////////////////////////////////////////////////////////////////

        return new LoadedWindowStrategy(strategy);
    }

    /// <summary>
    /// Initialize Window position strategy.
    /// </summary>
    private static IWindowStrategy CreateWindowPositionStrategy(IScreenService screenService, ISplashScreenStrategy splashScreenStrategy, IExternallyManagedWindowsRepository externallyManagedWindowsRepository, TaskFactory taskFactory)
    {
        // Centers a window on its owner and corrects the result for the visible screen and for
        // owner moves. See CreateCenterOwnerStrategy.
        var centerOwnerStrategy = CreateCenterOwnerStrategy(screenService);
        // Centers a window on the primary screen and cascades later windows by a positive offset
        // on both axes.
        var centerPrimaryScreenStrategy = CreatePrimaryScreenCenterStrategy(screenService);
        // Places a window at the top right of the primary screen and cascades later windows
        // leftward and down.
        var centerPrimaryScreenRightTopStrategy = CreatePrimaryScreenTopRightStrategy(screenService);

        // This candidate keeps a window's existing position as long as that position is on a
        // visible screen. It is the first entry the selector receives.
        IWindowPositionStrategy keepStrategy = new VisibleScreenWindowPositionStrategy(screenService);
        // This primary-screen centering is the fifth selector entry, and it is not wrapped in the
        // loaded decorator.
        IWindowPositionStrategy finalCenterPrimaryScreenStrategy = new CenterPrimaryScreenWindowPositionStrategy(screenService);

        // The selector receives its candidates in order: keep the window on a visible screen,
        // center on the owner, center on the primary screen, top right of the primary screen. The
        // last entry is left undecorated and serves as the final primary-screen centering.
        IWindowStrategy centerWindowStrategy =
            new WindowPositionStrategySelector(
                DecorateWindowStrategy(keepStrategy),
                DecorateWindowStrategy(centerOwnerStrategy),
                DecorateWindowStrategy(centerPrimaryScreenStrategy),
                DecorateWindowStrategy(centerPrimaryScreenRightTopStrategy),
                finalCenterPrimaryScreenStrategy
            );

        // The splash-screen decorator wraps the whole position selection, so a window shown while
        // a splash screen is up follows the splash screen rather than the normal placement.
        return new FollowSplashScreenWindowPositionStrategy(splashScreenStrategy, externallyManagedWindowsRepository, centerWindowStrategy, taskFactory);
    }

    /// <summary>
    /// Combines a window-level center-screen strategy with a position-level primary-screen
    /// centering, a visible-screen correction and a cascade offset. LastMovedWindowPositionStrategy
    /// puts these together.
    /// </summary>
    private static IWindowStrategy CreatePrimaryScreenCenterStrategy(IScreenService screenService)
    {
        // This strategy centers on a screen and is passed as the window-level strategy argument.
        IWindowStrategy centerScreenStrategy = new CenterScreenWindowPositionStrategy(screenService);
        // This strategy computes the primary-screen center and is passed as the first,
        // position-level argument.
        IWindowPositionStrategy centerPrimaryScreenStrategy = new CenterPrimaryScreenWindowPositionStrategy(screenService);

        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        // for multi-screen support correction
        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        var visibleScreenCorrectionStrategy = new VisibleScreenCorrectionWindowPositionStrategy(screenService);

        // Each following window is shifted by the offset from the last moved one, so successive
        // windows cascade instead of stacking. With an offset of 27 the third window sits 54
        // pixels right and down of the first.
        var offset = new Vector(NextWindowOffset, NextWindowOffset);

        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        // window center on next open
        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        return new LastMovedWindowPositionStrategy(centerPrimaryScreenStrategy, centerScreenStrategy, visibleScreenCorrectionStrategy, offset);
    }

    /// <summary>
    /// This method mirrors CreatePrimaryScreenCenterStrategy, but anchors windows to the top-right
    /// corner and uses a mirrored offset.
    /// </summary>
    private static IWindowStrategy CreatePrimaryScreenTopRightStrategy(IScreenService screenService)
    {
        // This window-level top-right strategy is passed as the second argument of
        // LastMovedWindowPositionStrategy.
        IWindowStrategy topRightScreenStrategy = new TopRightScreenWindowPositionStrategy(screenService);
        // This position-level top-right strategy for the primary screen is passed as the first
        // argument.
        IWindowPositionStrategy topRightPrimaryScreenStrategy = new TopRightPrimaryScreenWindowPositionStrategy(screenService);

        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        // for multi-screen support correction
        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        var visibleScreenCorrectionStrategy = new VisibleScreenCorrectionWindowPositionStrategy(screenService);

        // The negative X makes the top-right cascade step leftward and down, for example -27, 27
        // then -54, 54, which keeps new windows on the screen's right edge.
        var offset = new Vector(-NextWindowOffset, NextWindowOffset);

        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        // window center on next open
        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        return new LastMovedWindowPositionStrategy(topRightPrimaryScreenStrategy, topRightScreenStrategy, visibleScreenCorrectionStrategy, offset);
    }

    /// <summary>
    /// Builds the strategy that centers a window on its owner. Its correction is an aggregate of a
    /// screen-visibility correction and an owner-moved correction, and it uses the shared positive
    /// cascade offset.
    /// </summary>
    private static IWindowStrategy CreateCenterOwnerStrategy(IScreenService screenService)
    {
        // Computes the centered position relative to the owner window, using the screen service
        // for screen geometry.
        IWindowStrategy centerOwnerStrategy = new CenterOwnerWindowPositionStrategy(screenService);

        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        // for dual screen support
        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        ICorrectionWindowPositionStrategy visibleScreenCorrectionStrategy = new VisibleScreenCorrectionWindowPositionStrategy(screenService);

        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        // for windows moved by user
        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        ICorrectionWindowPositionStrategy ownerMovedCorrectionStrategy = new OwnerMovedCorrectionWindowPositionStrategy();

        // The screen correction runs together with the owner-moved correction, so a window follows
        // an owner the user dragged and still stays on a visible screen.
        ICorrectionWindowPositionStrategy correctionStrategy = new AggregateCorrectionWindowPositionStrategy(visibleScreenCorrectionStrategy, ownerMovedCorrectionStrategy);

        // This is the same positive step as the primary-screen cascade. Two windows opened one
        // after the other are offset by 27, 27.
        var offset = new Vector(NextWindowOffset, NextWindowOffset);

        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        // window center on next open
        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        return new WindowPositionStrategy(centerOwnerStrategy, correctionStrategy, offset);
    }

    /// <summary>
    /// Wires the building pipeline. Layouts are merged, the builder director applies them, the
    /// builder waits on the theme, the proxy exposes building tasks, and two completion
    /// prerequisites read those tasks from the proxy.
    /// </summary>
    private void RegisterUiBuilder()
    {
        // The merger waits on every UI building prerequisite, with each result mapped to Nothing,
        // before it merges all the layout sources into one layout set.
        RegisterProvider(
            repository =>
                new
                {
                    LayoutProviders = repository.Get(WellKnownUiPrerequisites.ComponentLayoutSource.ToMultiple()),
                    TaskFactory = repository.Get(WellKnownCorePrerequisites.TaskFactory),
                    UiBuidlingProvider = repository.GetProvider(WellKnownUiPrerequisites.UiBuidling.ToMultiple().Select(_ => Nothing.Default))
                },
            depedency =>
                new UiLayoutCollectionMerger(depedency.LayoutProviders, depedency.UiBuidlingProvider, depedency.TaskFactory)).
            Handles(AggregatedUiComponentLayout);

        // Layout failures are suppressed, so a single bad layout does not stop the shell from
        // starting.
        RegisterSingleton
            (
                repository =>
                    new
                    {
                        Builder = repository.Get(new Prerequisite<IUiBuilder>()),
                        Metadata = repository.Get(WellKnownCorePrerequisites.MetadataBatch),
                        UiComponentLayoutProvider = repository.GetProvider(AggregatedUiComponentLayout),
                        ExceptionHandlingStrategy = repository.Get(WellKnownExceptionStrategies.Suppressed),
                        Repository = repository.Get(WellKnownUiPrerequisites.UiRepository)
                    },
                context =>
                    new UiBuilderDirector(context.Builder, context.Repository, context.UiComponentLayoutProvider, context.Metadata, context.ExceptionHandlingStrategy, TaskScheduler.Default)
            ).
            Handles(WellKnownUiPrerequisites.LayoutController);

        // The proxy is registered by its concrete type and has no builder when it is created. The
        // IUiBuilder factory below attaches the builder, and the two completion providers resolve
        // the proxy by the same type.
        RegisterSingleton
            (
                () =>
                    new UiBuilderProxy(TaskScheduler.Default)
            );

        // One registry instance handles both the root building completion key and the registry
        // interface, so both share the same state.
        RegisterProvider(
            c => c.Get(WellKnownCorePrerequisites.TaskFactory), taskFactory => new UiBuildComponentRegistry(taskFactory)).
            Handles<Nothing>(UiComponentRootBuildingCompletionPrerequisite.ProviderKey).
            HandlesInstance(new Prerequisite<IUiBuildComponentRegistry>());

        // Creates the IUiBuilder singleton, which is a UiBuilder wrapped in a permission
        // decorator. It resolves the proxy and the component registry here so that the proxy can
        // be linked before the builder is returned.
        RegisterSingleton
            (
                repository =>
                    new
                    {
                        ExceptionStrategy = repository.Get(WellKnownExceptionStrategies.Suppressed),
                        Constructor = repository.Get(new Prerequisite<IUiConstructor>()),
                        Repository = repository.Get(WellKnownUiPrerequisites.UiRepository),
                        TaskFactory = repository.Get(WellKnownCorePrerequisites.TaskFactory),
                        PermissionTask = repository.GetProvider(WellKnownUiPrerequisites.Theme),
                        UiBuilderProxy = repository.Get<UiBuilderProxy>(),
                        UiBuildComponentRegistry = repository.Get<IUiBuildComponentRegistry>()
                    },
                context =>
                    {
                        // The permission decorator holds back building until the theme task
                        // completes, so nothing is constructed before a theme is loaded.
                        var builder = new PermissionUiBuilderDecorator(
                            new UiBuilder(

                                context.Constructor,
                                context.Repository,
                                context.UiBuildComponentRegistry,
                                context.TaskFactory,
                                context.ExceptionStrategy
                            ),
                            context.PermissionTask.GetAsync(),
                            TaskScheduler.Default
                        );

                        // The proxy must receive the builder before any caller awaits
                        // UiBuildingCompleted or UiFactoriesBuildingCompleted, because both
                        // prerequisites read their tasks from this proxy.
                        context.UiBuilderProxy.SetUiBuildingStatusProvider(builder);

                        // The decorator is returned rather than the inner UiBuilder, so anyone who
                        // resolves IUiBuilder also goes through the theme gate.
                        return builder;
                    }
            ).
            Handles<IUiBuilder>();

        // The UiBuildingCompleted prerequisite delegates to the proxy's components-building task.
        // Its value is the bool that this task yields.
        RegisterProvider(
            repository =>
                    repository.Get(new Prerequisite<UiBuilderProxy>()),
            builder =>
                    new PrerequisiteProvider<bool>(builder.GetBuildingComponentsTask)).
            Handles<bool>(WellKnownUiPrerequisites.UiBuildingCompleted);

        // The UiFactoriesBuildingCompleted prerequisite delegates to the proxy's
        // factories-building task. Factory providers and the view part repository factory wait on
        // it.
        RegisterProvider(
            repository =>
                repository.Get(new Prerequisite<UiBuilderProxy>()),
            builder =>
                new PrerequisiteProvider<bool>(builder.GetBuildingFactoriesTask)).
            Handles<bool>(WellKnownUiPrerequisites.UiFactoriesBuildingCompleted);
    }

    /// <summary>
    /// Registers the component handler aggregator, the externally managed windows repository, the
    /// UiRepository singleton, and the IUiConstructor registration that fills that repository.
    /// </summary>
    private void RegisterUiRepository()
    {
        // The aggregator gets its handlers through the ByOr form of the multiple prerequisite.
        // RegisterViewPartRepositoryProvider registers one such handler with HandlesInstance.
        RegisterSingleton<UiComponentHandlerAggregator>().
            WithDependencyOverride(new MultiplePrerequisiteByOr<IUiComponentHandler>());

        // The position strategies read this single repository instance through the
        // splash-following strategy.
        RegisterSingleton<IExternallyManagedWindowsRepository, ExternallyManagedWindowsRepository>();

        // The repository receives the full prerequisite repository, so it can resolve further
        // prerequisites later. It also receives both the UI scheduler and the general task
        // factory, which lets it choose a thread for each kind of work.
        RegisterSingleton
            (
                repository =>
                    new
                    {
                        ExceptionStrategy = repository.Get(WellKnownExceptionStrategies.Suppressed),
                        PrerequisiteRepository = repository.Get(new Prerequisite<IPrerequisiteRepository>()),
                        RegionAdapters = repository.Get(new MultiplePrerequisite<IComponentRegionAdapter>()),
                        TaskFactory = repository.Get(WellKnownCorePrerequisites.TaskFactory),
                        UiScheduler = repository.Get(WellKnownUiPrerequisites.UiScheduler),
                        StateHandler = repository.Get<IStateHandler>(),
                        InstanceContextFactory = repository.Get<IInstanceContextFactory>()
                    },
                context =>
                    new UiRepository(
                        context.ExceptionStrategy,
                        context.RegionAdapters,
                        context.PrerequisiteRepository,
                        context.StateHandler,
                        context.InstanceContextFactory,
                        context.UiScheduler,
                        context.TaskFactory
                    )
            ).
            Handles<IUiRepository>().Handles<UiRepository>();

        // IUiConstructor resolves to the same UiRepository singleton, with its factories,
        // components and handler already registered. The permission-gated UiBuilder uses it as its
        // constructor.
        RegisterSingleton(
                repository =>
                    new
                    {
                        UiRepository = repository.Get(new Prerequisite<UiRepository>()),
                        ComponentFactories = repository.Get(new MultiplePrerequisite<IUiComponentFactory>()),
                        Handler = repository.Get(new Prerequisite<UiComponentHandlerAggregator>()),
                        Components = repository.Get(new MultiplePrerequisite<IUiComponent>())
                    },
                context =>
                    {
                        // Factories and components are registered before the handler, so the
                        // handler is attached only once the repository already knows every factory
                        // and component it may be asked about.
                        context.UiRepository.RegisterComponentFactories(context.ComponentFactories);
                        // Components are registered after factories and before the handler, which
                        // is the order the earlier comment requires.
                        context.UiRepository.RegisterComponents(context.Components);
                        // The handler aggregator is attached last, once both registration calls
                        // have returned.
                        context.UiRepository.RegisterComponentHandler(context.Handler);

                        // The same instance is returned, so IUiRepository, UiRepository and
                        // IUiConstructor all refer to one object.
                        return context.UiRepository;
                    }
            ).
            Handles<IUiConstructor>();
    }

    /// <summary>
    /// Registers the UI TaskScheduler under the UiScheduler key and a TaskFactory bound to that
    /// scheduler under the UiTaskFactory key.
    /// </summary>
    private void RegisterUiScheduler()
    {
        // UiTaskSchedulerProvider supplies the scheduler as a provider rather than as a fixed
        // singleton value.
        RegisterProvider<UiTaskSchedulerProvider>().
            Handles<TaskScheduler>(WellKnownUiPrerequisites.UiScheduler);

        // This factory starts its tasks on the UI scheduler, so code that must touch WPF objects
        // can use it from any thread.
        RegisterSingleton(
            repository =>
                    repository.Get(WellKnownUiPrerequisites.UiScheduler),
                scheduler =>
                    new TaskFactory(scheduler)).
            Handles(WellKnownUiPrerequisites.UiTaskFactory);
    }

    /// <summary>
    /// Registers the default content state serializer provider and the content-embedded one. Each
    /// is keyed separately and typed as object.
    /// </summary>
    private void RegisterComponentSerializers()
    {
        // The default serializer provider runs its work on TaskScheduler.Default, not on the UI
        // scheduler.
        RegisterProvider(
            repository =>
                    new
                    {
                        Repository = repository.Get(WellKnownCorePrerequisites.Repository),
                        StateHandler = repository.Get<IStateHandler>()
                    },
                context =>
                    new DefaultContentStateSerializerPrerequisiteProvider(
                        context.Repository,
                        context.StateHandler,
                        TaskScheduler.Default)).
            Handles<object>(WellKnownUiPrerequisites.DefaultComponentSerializer);

        // The embedded serializer provider takes the core TaskFactory instead of a bare scheduler.
        RegisterProvider(
            repository =>
                    new
                    {
                        Repository = repository.Get(WellKnownCorePrerequisites.Repository),
                        StateHandler = repository.Get<IStateHandler>(),
                        TaskFactory = repository.Get(WellKnownCorePrerequisites.TaskFactory)
                    },
                c =>
                    new ContentEmbeddedStateSerializerPrerequisiteProvider(
                        c.Repository,
                        c.StateHandler,
                        c.TaskFactory)).
            Handles<object>(ContentEmbeddedStateSerializerPrerequisites.ProviderKey);
    }

    /// <summary>
    /// Registers the providers for factories, components, commands and close results. Only the
    /// first two are gated on building completion.
    /// </summary>
    private void RegisterUiFactoryProviders()
    {
        // Factories are handed out only after factory building completes; components wait for full
        // UI building.
        RegisterProvider(
            repository =>
                    new
                    {
                        Repository = repository.Get(WellKnownUiPrerequisites.UiRepository),
                        PermissionProvider = repository.GetProvider(WellKnownUiPrerequisites.UiFactoriesBuildingCompleted)
                    },
                context =>
                    new UiFactoryPrerequisiteProvider(context.Repository, context.PermissionProvider, TaskScheduler.Default)).
            Handles<IUiFactory>(UiFactoryPrerequisite.ProviderKey);

        // Components are gated on UiBuildingCompleted, so a component request waits until the
        // whole UI has been built, not just its factories.
        RegisterProvider(
            repository =>
                    new
                    {
                        Repository = repository.Get(WellKnownUiPrerequisites.UiRepository),
                        PermissionProvider = repository.GetProvider(WellKnownUiPrerequisites.UiBuildingCompleted)
                    },
                context =>
                    new UiComponentPrerequisiteProvider(context.Repository, context.PermissionProvider, TaskScheduler.Default)).
            Handles<object>(UiComponentPrerequisite.ProviderKey);

        // This provider receives both the core scheduler and the UI scheduler. It is keyed by a
        // closed generic prerequisite whose ProviderKey stands for the unique-by-parameter family.
        RegisterProvider(
            repository =>
                    new
                    {
                        PrerequisiteRepository = repository.Get(WellKnownCorePrerequisites.Repository),
                        Scheduler = repository.Get(WellKnownCorePrerequisites.Scheduler),
                        UiScheduler = repository.Get(WellKnownUiPrerequisites.UiScheduler)
                    },
                context =>
                    new UniqueByParameterUiFactoryPrerequisiteProvider(
                        context.PrerequisiteRepository,
                        context.Scheduler,
                        context.UiScheduler)).
            Handles<IUiFactory>(UniqueByParameterUiFactoryPrerequisite<IController, object>.ProviderKey);

        // Parameterized factories are resolved through the core prerequisite repository and the
        // core scheduler, with no building gate here.
        RegisterProvider(
            repository =>
                    new
                    {
                        Repository = repository.Get(WellKnownCorePrerequisites.Repository),
                        Scheduler = repository.Get(WellKnownCorePrerequisites.Scheduler)
                    },
                context =>
                    new UiParameterizedFactoryPrerequisiteProvider(
                        context.Repository,
                        context.Scheduler)).
            Handles<IUiFactory>(ParameterizedUiFactoryPrerequisite<object>.ProviderKey);

        // Commands use the Unhandled exception strategy, unlike the Suppressed strategy used
        // almost everywhere else in this class, so command failures are not swallowed by this
        // strategy.
        RegisterProvider(
            repository =>
                    new
                    {
                        ExceptionStrategy = repository.Get(WellKnownExceptionStrategies.Unhandled),
                        Repository = repository.Get(WellKnownCorePrerequisites.Repository),
                        Scheduler = repository.Get(WellKnownCorePrerequisites.Scheduler)
                    },
                context =>
                    new UiFactoryCommandPrerequisiteProvider(
                        context.ExceptionStrategy,
                        context.Repository,
                        context.Scheduler)).
            Handles<ICommand>(UiFactoryCommandPrerequisite.ProviderKey);

        // The close-result provider reads both the core repository and the UI repository, and its
        // results are typed as IUiFactory.
        RegisterProvider(
            repository =>
                    new
                    {
                        Repository = repository.Get(WellKnownCorePrerequisites.Repository),
                        UiRepository = repository.Get(WellKnownUiPrerequisites.UiRepository),
                        Scheduler = repository.Get(WellKnownCorePrerequisites.Scheduler)
                    },
                context =>
                    new UiFactoryCloseResultPrerequisiteProvider(
                        context.Repository,
                        context.UiRepository,
                        context.Scheduler)).
            Handles<IUiFactory>(UiFactoryCloseResultPrerequisite<IUiFactory>.ProviderKey);
    }

    /// <summary>
    /// Registers the process-wide services. Most of them are singletons, and several are also bound
    /// to well-known keys that other registrations read.
    /// </summary>
    private void RegisterServices()
    {
        // The DPI-dependent WinApi instance is bound both to IWindowsApi and to the DefaultWinApi
        // key, which the window adapter factory reads.
        RegisterSingleton<IWindowsApi>(
                () =>
                    WinApi.DpiDepend).
            Handles(WellKnownUiPrerequisites.DefaultWinApi);

        // The screen service comes from a static default instance, which every position strategy
        // built in this class shares.
        RegisterSingleton<IScreenService>(
            () =>
                ScreenService.Default);

        RegisterSingleton<IVisualUtilities>(
            () =>
                new VisualUtilities());

        // The UI thread factory is reachable only through its well-known key.
        RegisterSingleton(
                () =>
                    new UiThreadFactory()).
            Handles(WellKnownUiPrerequisites.UiThreadFactory);

        // One adapter factory serves handles, visuals and windows, so every form of window is
        // wrapped the same way.
        RegisterSingleton(
                repository =>
                    repository.Get(WellKnownUiPrerequisites.DefaultWinApi),
                windowsApi =>
                    new WindowAdapterFactory(windowsApi)).
            Handles<IFactory<IntPtr, IWindow>>().
            Handles<IFactory<Visual, IWindow>>().
            Handles<IFactory<Window, IWindow>>();

        // Region adapters come from the plain multiple prerequisite, which is the same form
        // UiRepository reads, so both see the same adapter set.
        RegisterSingleton<IUiRegionAdapter, UiRegionAdapter>().
            WithDependencyOverride(new MultiplePrerequisite<IComponentRegionAdapter>());

        // The part builder is registered without the singleton form, so each request creates its
        // own builder.
        Register<IUiComponentPartBuilder, UiComponentPartBuilder>().
            WithDependencyOverride(WellKnownExceptionStrategies.Suppressed).
            Handles(WellKnownUiPrerequisites.UiComponentPartBuilderFactory);

        // The region builder director is registered as a singleton and is also bound to the
        // UiComponentPartFactory key.
        RegisterSingleton<IUiComponentRegionBuilderDirector, UiComponentRegionBuilderDirector>().
            Handles(WellKnownUiPrerequisites.UiComponentPartFactory);

        // The splash screen aggregator collects every registered splash strategy through the ByOr
        // multiple form. The window position strategy reads ISplashScreenStrategy, so it sees this
        // aggregator.
        RegisterSingleton<ISplashScreenStrategy, SplashScreenStrategyAggregator>().
            WithDependencyOverride(new MultiplePrerequisiteByOr<ISplashScreenStrategy>());

        // The WPF wrapper is the one bound to IMouseWrapper, so it is the default mouse wrapper.
        // The Win32 wrappers below are reachable only by their keys.
        RegisterSingleton<WpfMouseWrapper>().
            Handles<IMouseWrapper>().
            Handles(WellKnownUiPrerequisites.WpfMouse);
        // The synchronous Win32 mouse wrapper is available only through the Win32SyncMouse key.
        RegisterSingleton<Win32SyncMouseWrapper>().
            Handles(WellKnownUiPrerequisites.Win32SyncMouse);
        // The asynchronous Win32 mouse wrapper is available only through the Win32AsyncMouse key.
        RegisterSingleton<Win32AsyncMouseWrapper>().
            Handles(WellKnownUiPrerequisites.Win32AsyncMouse);

        // Registered as a singleton under its interface, so the whole UI shares one degradation
        // handler.
        RegisterSingleton<IDragFullWindowDegradationHandler, DragFullWindowDegradationHandler>();

        // The lock file service is built from the app data directory setting and the application
        // log path. Both values are resolved before the service is created.
        RegisterSingleton(
            c =>
                new
                {
                    AppDataDirectory = c.Get(new SettingsValuePrerequisite<string>(new StringSettingsKey(WellKnownArguments.AppDataDirectoryParameter, string.Empty))),
                    LogDir = c.Get(WellKnownApplicationPrerequisites.LogPath)
                },
            c =>
                (ILockFileService)new LockFileService(c.AppDataDirectory, c.LogDir));
    }

    /// <summary>
    /// Pairs a configure step at registration with a reset step that is held back until UI building
    /// completes.
    /// </summary>
    private void RegisterThreadPoolConfiguration()
    {
        // The singleton that gets registered is whatever Configure returns, and the reset
        // registration below resolves it as ThreadPoolConfiguration.
        RegisterSingleton(
            () =>
                new ThreadPoolConfiguration().Configure());

        // Resetting the thread pool configuration is deferred until UI building has completed, so
        // the settings applied at startup hold for the whole build phase.
        RegisterSingleton(
                repository =>
                    repository.Get<ThreadPoolConfiguration>(),
                configuration =>
                    configuration.Reset()).
            Requires(WellKnownUiPrerequisites.UiBuildingCompleted).
            Handles(EmptyPrerequisite.Value);
    }

    /// <summary>
    /// Registers the strategy factory and the composite window strategy singleton that
    /// CreateWindowStrategy builds.
    /// </summary>
    private void RegisterWindowStrategy()
    {
        // The factory is registered by its interface. The composite strategy below is registered
        // by the type that CreateWindowStrategy returns.
        RegisterSingleton<IWindowStrategyFactory, WindowStrategyFactory>();

        // The UI task factory is passed here, not the core one, so the strategy's scheduled work
        // runs on the UI scheduler.
        RegisterSingleton(
            repository =>
                new
                {
                    ScreenService = repository.Get(new Prerequisite<IScreenService>()),
                    SplashScreenStrategy = repository.Get(new Prerequisite<ISplashScreenStrategy>()),
                    TaskFactory = repository.Get(WellKnownUiPrerequisites.UiTaskFactory),
                    ExternallyManagedWindowsRepository = repository.Get<IExternallyManagedWindowsRepository>()
                },
            context =>
                CreateWindowStrategy(context.ScreenService, context.SplashScreenStrategy, context.ExternallyManagedWindowsRepository, context.TaskFactory));
    }

    /// <summary>
    /// Registers the application proxy as a singleton under its interface.
    /// </summary>
    private void RegisterApplication()
    {
        // Every consumer of IApplicationProxy shares this one ApplicationProxy.
        RegisterSingleton<IApplicationProxy, ApplicationProxy>();
    }

    /// <summary>
    /// Registers the resources holder and three providers: icons, resource framework elements and
    /// the application icon.
    /// </summary>
    private void RegisterResourceSupport()
    {
        // One resources holder is shared by every consumer of IResourcesHolder.
        RegisterSingleton<IResourcesHolder, ResourcesHolder>();

        // Icons are resolved only after both the theme and the icon theme are loaded, so icons
        // come from the active theme's resources.
        RegisterProvider<IconPrerequisiteProvider>().
            Requires(WellKnownUiPrerequisites.Theme & WellKnownDeprecatedUiPrerequisites.IconThemeLoaded).
            WithDependencyOverride(WellKnownUiPrerequisites.UiScheduler).
            Handles<ImageSource>(IconPrerequisite.ProviderKey);

        // Framework elements from resources are created through the UI task factory, because WPF
        // elements must be created on the UI thread.
        RegisterProvider<ResourceFrameworkElementPrerequisiteProvider>().
            WithDependencyOverride(WellKnownUiPrerequisites.UiTaskFactory).
            Handles<FrameworkElement>(ResourceFrameworkElementPrerequisite.ProviderKey);

        // The application icon provider receives a built-in pack URI and the configured
        // application icon URI, and it works through the UI task factory.
        RegisterProvider(
                repository =>
                    new
                    {
                        TaskFactory = repository.Get(WellKnownUiPrerequisites.UiTaskFactory),
                        IconUri = repository.Get(WellKnownApplicationPrerequisites.ApplicationIconUri)
                    },
                context =>
                    new ApplicationIconProvider(
                        context.TaskFactory,
                        new Uri("pack://application:,,,/BrariVan;component/Themes/LanriTia.ico"),
                        context.IconUri)).
            Handles<ImageSource>(WellKnownUiPrerequisites.ApplicationIcon);
    }

    /// <summary>
    /// Registers one provider that serves the view part repository prerequisite and is also
    /// registered as an instance of the UI component handler. The handler aggregator therefore
    /// includes this provider.
    /// </summary>
    private void RegisterViewPartRepositoryProvider()
    {
        // The view part repository factory waits on UiFactoriesBuildingCompleted. The root keys
        // come from a multiple prerequisite of UiKey defined by the root-key definition
        // prerequisite.
        RegisterProvider(
                repository =>
                    new
                    {
                        TaskFactory = repository.Get(WellKnownCorePrerequisites.TaskFactory),
                        ApplicabilityProvider = repository.Get<IApplicabilityDescriptorProvider>(),
                        UiRepository = repository.Get(WellKnownUiPrerequisites.UiRepository),
                        FactoriesCompletedTaskProvider = repository.GetProvider(WellKnownUiPrerequisites.UiFactoriesBuildingCompleted),
                        WellKnownRootKeys = repository.Get(new MultiplePrerequisite<UiKey>(new ViewPartRepositoryRootKeyDefinitionPrerequisite()))
                    },
                context =>
                    new ViewPartRepositoryProvider(
                        context.UiRepository,
                        new ViewPartRepositoryFactory(context.ApplicabilityProvider, context.FactoriesCompletedTaskProvider, context.TaskFactory),
                        context.WellKnownRootKeys)).
            Handles<IViewPartRepository>(ViewPartRepositoryPrerequisite.ProviderKey).
            HandlesInstance(WellKnownUiPrerequisites.UiComponentHandler);
    }

    /// <summary>
    /// Both registrations build a LayoutStorageProvider from the ByOr plugin set. They differ only
    /// in the flag and in the condition, which is the plugin prerequisite or its negation.
    /// </summary>
    private void RegisterLayoutServices()
    {
        // Two providers handle the same LayoutStorage key under opposite conditions, so exactly
        // one of them applies: the first when layout storage plugins are registered, the second
        // when none are.
        RegisterProvider(
                repository =>
                    repository.Get(WellKnownUiPrerequisites.LayoutStoragePlugins.ToMultipleByOr()),
                plugins =>
                    new LayoutStorageProvider(plugins, true)).
            Requires(WellKnownUiPrerequisites.LayoutStoragePlugins.ToMultiple()).
            Handles<ILayoutStorage>(WellKnownUiPrerequisites.LayoutStorage);

        // This provider is used when no plugin registration satisfies the multiple prerequisite.
        // The ByOr plugin set is still passed in, together with a false flag.
        RegisterProvider(
                repository =>
                    repository.Get(WellKnownUiPrerequisites.LayoutStoragePlugins.ToMultipleByOr()),
                plugins =>
                    new LayoutStorageProvider(plugins, false)).
            Requires(!WellKnownUiPrerequisites.LayoutStoragePlugins.ToMultiple()).
            Handles<ILayoutStorage>(WellKnownUiPrerequisites.LayoutStorage);
    }

    /// <summary>
    /// Selects the theme storage, produces the raw installed theme, and then publishes the public
    /// theme after the handlers have run.
    /// </summary>
    private void RegisterThemeServices()
    {
        // Exactly one plugin is used directly as the theme storage. Zero plugins, or two or more,
        // fall back to a DummyThemeStorage built from the default theme. For example, if two
        // plugins are registered, neither is used.
        RegisterSingleton(
            repository =>
                new
                {
                    Theme = repository.Get(WellKnownApplicationPrerequisites.DefaultTheme),
                    Plugins = repository.Get(WellKnownUiPrerequisites.ThemeStoragePlugins.ToMultipleByOr())
                },
            context =>
                context.Plugins.Length == 1
                    ? context.Plugins[0]
                    : new DummyThemeStorage(context.Theme)).
            Handles(WellKnownUiPrerequisites.ThemeStorage);

        // The theme is loaded on the UI scheduler because theme resources are WPF objects bound to
        // the UI thread.
        RegisterProvider(
            repository =>
                new
                {
                    Storage = repository.Get(WellKnownUiPrerequisites.ThemeStorage),
                    ExceptionStrategy = repository.Get(WellKnownExceptionStrategies.Suppressed),
                    DefaultTheme = repository.Get(WellKnownApplicationPrerequisites.DefaultTheme),
                    UiScheduler = repository.Get(WellKnownUiPrerequisites.UiScheduler)
                },
            context =>
                new ThemeProvider(
                    context.Storage,
                    context.ExceptionStrategy,
                    context.UiScheduler,
                    context.DefaultTheme)).
            Handles<InstalledTheme>(InternalThemePrerequisite);

        // The public Theme prerequisite completes only after the internal installed theme has been
        // passed through every registered theme handler, so consumers of Theme see handlers
        // already applied.
        RegisterProvider(
            repository =>
                new
                {
                    Handlers = repository.Get(WellKnownUiPrerequisites.ThemeHandler.ToMultipleByOr()),
                    ExceptionStrategy = repository.Get(WellKnownExceptionStrategies.Suppressed),
                    Theme = repository.Get(InternalThemePrerequisite),
                    TaskFactory = repository.Get(WellKnownCorePrerequisites.TaskFactory)
                },
            context =>
                new ThemeLoadHandlerProvider(
                    context.Theme,
                    new AggregateThemeLoadHandler(context.Handlers, context.ExceptionStrategy, context.TaskFactory),
                    context.TaskFactory)).
            Handles<InstalledTheme>(WellKnownUiPrerequisites.Theme);
    }
}
