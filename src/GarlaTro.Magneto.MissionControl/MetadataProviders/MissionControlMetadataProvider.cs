/*
 * Wires the mission control module into the container by registering, in Initialize, the splash
 * screen, metadata repository, restore and launch strategies, UI component repository and its
 * observers, ambassador integration, layout storage and controllers, toolbar bundle settings and
 * related-application observers. Most observer interfaces are fanned out through RegisterSubject,
 * which registers a subject singleton plus a provider that, when resolved, fetches every
 * HandlesMultiple registration of that observer type and connects them to the subject. The launch
 * strategy is assembled by RegisterLaunchEntryPointStrategy as a chain of decorators linked by
 * prerequisites. The static fields supply the delays, timeouts, settings key and window-factory
 * key that several registrations share.
 */
namespace GarlaTro.Magneto.MissionControl.MetadataProviders
{
    #region Using Directives

    using GarlaTro.Contracts;
    using GarlaTro.Magneto.MissionControl.MissionControlControllerStrategies.LaunchStrategies;
    using GarlaTro.UI.Contracts.Layout;
    using GarlaTro.UI.Contracts.StateSerialization;
    using GarlaTro.UI.Contracts.Windows;

    #endregion

    /// <summary>
    /// Holds no instance state of its own; all work is the chain of registration calls in
    /// Initialize and the two private helpers.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class MissionControlMetadataProvider : GarlaTro.Contracts.BaseRegistrationMetadataProvider
    {
        /// <summary>
        /// Converted to a whole number of milliseconds for the splash screen service, so 125 ms
        /// reaches it as the int 125.
        /// </summary>
        private static readonly System.TimeSpan SplashScreenDelay = System.TimeSpan.FromMilliseconds(125);
        /// <summary>
        /// Used with a default of false both for the restore layout provider and for
        /// MissionControlController, so both read the same boolean setting under one key.
        /// </summary>
        private const string ToolbarIsSecondaryAccount = "toolbar.isSecondaryAccount";

        /// <summary>
        /// A key typed by this provider. The window adapter registration handles it, and the
        /// position strategy overrides its window-factory dependency with it, so the strategy's
        /// factory is resolved through that adapter registration.
        /// </summary>
        private static readonly GarlaTro.Contracts.Prerequisites.Prerequisite<BrariVan.Common.IFactory<GarlaTro.UI.Windows.IWindow>> WindowFactoryPrerequisite = new GarlaTro.Contracts.Prerequisites.KeyedPrerequisite<MissionControlMetadataProvider, BrariVan.Common.IFactory<GarlaTro.UI.Windows.IWindow>>();
        /// <summary>
        /// Passed as the timeout of the task factory given to each ambassador controller proxy,
        /// that is 20 seconds.
        /// </summary>
        private static readonly System.TimeSpan BundleGracefulShutdownTimeout = System.TimeSpan.FromSeconds(20);

        protected override void Initialize()
        {
            #region ISplashScreen registrations

            // This local delay task factory is separate from the infrastructure DelayTaskFactory
            // prerequisite that the ambassador shutdown controller overrides its dependency with
            // further down.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.Threading.IDelayTaskFactory, GarlaTro.Magneto.MissionControl.Threading.DelayTaskFactory>();

            // A factory keyed on the entry point instance DTO, so a splash screen is built for
            // each DTO passed to it rather than shared.
            this.RegisterFactory<GarlaTro.Magneto.MissionControl.Contracts.DesktopShellApplicationEntryPointInstanceDto, GarlaTro.Magneto.MissionControl.UI.ISplashScreen, GarlaTro.Magneto.MissionControl.UI.SplashScreen>();

            this.Register<GarlaTro.UI.Windows.IWindow, GarlaTro.Magneto.MissionControl.UI.WindowStrategies.PositionStrategyWindowAdapter>()
                .Handles(WindowFactoryPrerequisite);

            this.RegisterSingleton
                <GarlaTro.Magneto.MissionControl.UI.WindowStrategies.IPositionStrategy, GarlaTro.Magneto.MissionControl.UI.WindowStrategies.PositionStrategy>()
                .WithDependencyOverride(WindowFactoryPrerequisite);

            // The default brand icon resource is supplied directly as a dependency value instead
            // of being resolved from the container.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.UI.WindowStrategies.IApplicationInfoFactory, GarlaTro.Magneto.MissionControl.UI.WindowStrategies.ApplicationInfoFactory>()
                .WithDependencyValue(GarlaTro.Magneto.MissionControl.Properties.Resources.DefaultBrandIcon);

            this.RegisterSingleton
                <GarlaTro.Magneto.MissionControl.UI.WindowStrategies.ISplashScreenWindowStrategy, GarlaTro.Magneto.MissionControl.UI.WindowStrategies.SplashScreenWindowStrategy>();

            this.RegisterSingleton<GarlaTro.Magneto.Contracts.ISplashScreenService>(
                () => { return new GarlaTro.Magneto.SplashScreenService((int)SplashScreenDelay.TotalMilliseconds); });

            // One controller instance serves as ISplashScreenController and also joins the
            // IEntryPointObserver and progress observer factory collections, so it is reached both
            // by the entry point subject and by the aggregate progress factory registered later.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.UI.SplashScreenController>()
                .Handles<GarlaTro.Magneto.MissionControl.UI.ISplashScreenController>()
                .HandlesMultiple<IEntryPointObserver>()
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.UI.IMissionControlEntryPointInstanceProgressObserverFactory>();

            // Connects every IEntryPointObserver registered with HandlesMultiple, including the
            // splash screen controller, launch singleton decorator and launch sequence handler, to
            // one subject.
            this.RegisterSubject<EntryPointObserverSubject, IEntryPointObserver>();

            #endregion

            #region Metadata Repository registrations

            // Provides registrations for the metadata repository that don't depend on having an instance of
            // the metadata to provide.
            this.RegisterProvider<GarlaTro.Magneto.MissionControl.Layout.RestoreLayoutProvider>()
                .WithDependencyOverride(new GarlaTro.Application.Contracts.Settings.SettingsValuePrerequisite<bool>(new GarlaTro.Application.Settings.BooleanSettingsKey(ToolbarIsSecondaryAccount, false)));

            // Builds a repository from a metadata DTO; the override makes it receive the
            // infrastructure XML serializer.
            this.RegisterFactory<GarlaTro.Magneto.MissionControl.Contracts.DesktopShellMetadataDto, GarlaTro.Magneto.MissionControl.UI.IMetadataRepository, GarlaTro.Magneto.MissionControl.UI.MetadataRepository>()
                .WithDependencyOverride(GarlaTro.Infrastructure.Contracts.WellKnownInfrastructurePrerequisites.XmlSerializer);

            // A second factory with the same result type but keyed on an Exception, producing the
            // repository variant used when metadata could not be obtained.
            this.RegisterFactory<System.Exception, GarlaTro.Magneto.MissionControl.UI.IMetadataRepository, GarlaTro.Magneto.MissionControl.UI.InvalidMetadataRepository>();

            // Registered under both the interface and its concrete type; the provider below asks
            // for the concrete type, and WithDisposingInstance ties its disposal to the container.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.UI.MetadataRepositoryProxy>()
                .Handles<GarlaTro.Magneto.MissionControl.UI.IMetadataRepository>()
                .Handles<GarlaTro.Magneto.MissionControl.UI.MetadataRepositoryProxy>()
                .WithDisposingInstance();

            // The first lambda gathers the proxy singleton and the toolbar controller proxy; the
            // second initializes the proxy with that toolbar controller and then returns it as
            // this provider's value.
            this.RegisterProvider(
                x => new
                    {
                        RepositoryProxy = x.Get<GarlaTro.Magneto.MissionControl.UI.MetadataRepositoryProxy>(),
                        ToolbarController = x.Get<GarlaTro.Magneto.MissionControl.ToolbarIntegration.IToolbarControllerProxy>()
                    },
                context =>
                    {
                        // Initialize runs before the proxy is returned, so code resolving through
                        // this provider receives a proxy already bound to the toolbar controller.
                        context.RepositoryProxy.Initialize(context.ToolbarController);
                        return context.RepositoryProxy;
                    });

            #endregion

            #region Restore strategy registrations

            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.Layout.IRestoreEntryPointStrategy, GarlaTro.Magneto.MissionControl.Layout.RestoreEntryPointStrategy>();

            #endregion

            #region Launch strategy registrations

            // Builds the decorator chain behind ILaunchEntryPointStrategy; see the helper below.
            this.RegisterLaunchEntryPointStrategy();

            #endregion

            #region UI component repository observer registrations

            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.UI.SplashScreenUiComponentRepositoryObserver>()
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.UI.IUiComponentRepositoryObserver>();

            // Also handled under its concrete type because the launch sequence handler below
            // resolves it by that type.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.UI.ToolbarUiComponentRepositoryObserver>()
                .Handles<GarlaTro.Magneto.MissionControl.UI.ToolbarUiComponentRepositoryObserver>()
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.UI.IUiComponentRepositoryObserver>()
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.Contracts.IApplicationObserver>();

            #region Ambassador Self Healing Registrations

            // Needs the concrete-type Handles for the same reason: the launch sequence handler
            // resolves it by class. Its delay factory comes from the infrastructure prerequisite,
            // not from the module's own IDelayTaskFactory.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.AmbassadorIntegration.AmbassadorShutdownController>()
                .WithDependencyOverride(GarlaTro.Infrastructure.Contracts.WellKnownInfrastructurePrerequisites.DelayTaskFactory)
                .Handles<GarlaTro.Magneto.MissionControl.AmbassadorIntegration.AmbassadorShutdownController>()
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.Contracts.IApplicationObserver>()
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.UI.IUiComponentRepositoryObserver>();

            // The first lambda resolves the shutdown controller, toolbar observer and TaskFactory;
            // the second passes them to the handler's constructor in that order, and the handler
            // is added as one more IEntryPointObserver.
            this.RegisterSingleton(
                c =>
                    new
                        {
                            AmbassadorShutdownController = c.Get<GarlaTro.Magneto.MissionControl.AmbassadorIntegration.AmbassadorShutdownController>(),
                            ToolbarUiComponentRepositoryObserver = c.Get<GarlaTro.Magneto.MissionControl.UI.ToolbarUiComponentRepositoryObserver>(),
                            TaskFactory = c.Get<System.Threading.Tasks.TaskFactory>()
                        },
                c =>
                    new GarlaTro.Magneto.MissionControl.AmbassadorIntegration.BeginLaunchEntryPointSequenceHandler(c.AmbassadorShutdownController, c.ToolbarUiComponentRepositoryObserver, c.TaskFactory))
                .HandlesMultiple<IEntryPointObserver>();

            #endregion

            #region UI component repository observer subject registrations

            this.RegisterSubject<GarlaTro.Magneto.MissionControl.UI.UiComponentRepositoryObserverSubject, GarlaTro.Magneto.MissionControl.UI.IUiComponentRepositoryObserver>();

            #endregion

            #endregion

            #region UI component repository registrations

            // One instance answers both as the entry point source and as the source subject, so
            // both interfaces reach the same state.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.UI.UiComponentEntryPointSourceSubject>()
                .Handles<GarlaTro.Magneto.MissionControl.UI.IUiComponentEntryPointSource>()
                .Handles<GarlaTro.Magneto.MissionControl.UI.IEntryPointSourceSubject>();

            // Besides being the UI component repository, it is added to the application observer
            // and ambassador component observer collections that the subjects below connect.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.UI.UiComponentRepository>()
                .Handles<GarlaTro.Magneto.MissionControl.UI.IUiComponentRepository>()
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.Contracts.IApplicationObserver>()
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.AmbassadorIntegration.IMissionControlAmbassadorComponentObserver>();

            #endregion

            #region Ambassador service registrations

            // Keyed on a string and an application instance DTO, giving a proxy per pair; the
            // timeout prerequisite applies the 20-second shutdown timeout.
            this.RegisterFactory<string, GarlaTro.Magneto.MissionControl.Contracts.DesktopShellApplicationInstanceDto, GarlaTro.Magneto.MissionControl.AmbassadorIntegration.IAmbassadorControllerProxy, GarlaTro.Magneto.MissionControl.AmbassadorIntegration.AmbassadorControllerProxy>()
                .WithDependencyOverride(new GarlaTro.Infrastructure.Contracts.Threading.TimeoutTaskFactoryPrerequisite(BundleGracefulShutdownTimeout));

            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.AmbassadorIntegration.AmbassadorRepository>()
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.Contracts.IApplicationObserver>()
                .Handles<GarlaTro.Magneto.MissionControl.AmbassadorIntegration.IAmbassadorRepository>();

            // Connects the UI component repository and component layout storage, both added with
            // HandlesMultiple, to this subject.
            this.RegisterSubject<MissionControlAmbassadorComponentSubject, GarlaTro.Magneto.MissionControl.AmbassadorIntegration.IMissionControlAmbassadorComponentObserver>();

            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.AmbassadorIntegration.IMultiProcHostAmbassadorManager, GarlaTro.Magneto.MissionControl.AmbassadorIntegration.MultiProcHostAmbassadorManager>();

            // Application observers gathered here include the toolbar observer, shutdown
            // controller, UI component repository, ambassador repository and toolbar controller
            // proxy.
            this.RegisterSubject<ApplicationObserverSubject, GarlaTro.Magneto.MissionControl.Contracts.IApplicationObserver>();

            // The checkpoint load decorator from the launch chain is one of the observers this
            // subject connects.
            this.RegisterSubject<MissionControlAmbassadorObserverSubject, GarlaTro.Magneto.MissionControl.AmbassadorIntegration.IMissionControlAmbassadorObserver>();

            this.RegisterSubject
                <RelatedApplicationsAmbassadorObserverSubject, GarlaTro.Magneto.MissionControl.AmbassadorIntegration.IRelatedApplicationsAmbassadorObserver>();

            #endregion

            #region MissionControl controller facade registrations

            // Layout storage serializes through the data contract XML serializer instead of the
            // plain XML serializer used by the metadata repository.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.Layout.IMissionControlLayoutStorage, GarlaTro.Magneto.MissionControl.Layout.MissionControlLayoutStorage>()
                .WithDependencyOverride(GarlaTro.Infrastructure.Contracts.WellKnownInfrastructurePrerequisites.DataContractXmlSerializer);

            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.Layout.ICheckPointStorage, GarlaTro.Magneto.MissionControl.Layout.CheckPointStorage>();

            // Takes both the remote dock manager flag and the data contract serializer as
            // overrides.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.Layout.IMissionControlLayoutController, GarlaTro.Magneto.MissionControl.Layout.MissionControlLayoutController>()
                .WithDependencyOverride(GarlaTro.Magneto.RemoteTabs.Contracts.WellKnownRemoteTabsPrerequisites.RemoteDockManagerEnabled)
                .WithDependencyOverride(GarlaTro.Infrastructure.Contracts.WellKnownInfrastructurePrerequisites.DataContractXmlSerializer);

            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.Layout.ComponentLayoutStorage>()
                .Handles<GarlaTro.Magneto.MissionControl.Layout.IComponentLayoutStorage>()
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.AmbassadorIntegration.IMissionControlAmbassadorComponentObserver>();

            // Each StateHandlerPrerequisite pairs a layout state type with a well-known state key;
            // both the V1 and V2 composite content layout containers get a handler, alongside
            // window, content state and component layouts.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.Layout.ILayoutNormalizer, GarlaTro.Magneto.MissionControl.Layout.LayoutNormalizer>()
                .WithDependencyOverride(GarlaTro.Infrastructure.Contracts.WellKnownInfrastructurePrerequisites.DefaultSerializer)
                .WithDependencyOverride(new GarlaTro.UI.Contracts.Prerequisites.StateHandlerPrerequisite<WindowLayout>(GarlaTro.UI.Contracts.WellKnownStateKeys.WindowLayoutKeyV1))
                .WithDependencyOverride(new GarlaTro.UI.Contracts.Prerequisites.StateHandlerPrerequisite<CompositeContentLayoutContainer>(GarlaTro.UI.Contracts.WellKnownStateKeys.CompositeContentLayoutContainerV1))
                .WithDependencyOverride(new GarlaTro.UI.Contracts.Prerequisites.StateHandlerPrerequisite<CompositeContentLayoutContainerV2>(GarlaTro.UI.Contracts.WellKnownStateKeys.CompositeContentLayoutContainerV2))
                .WithDependencyOverride(new GarlaTro.UI.Contracts.Prerequisites.StateHandlerPrerequisite<ContentStateContainer>(GarlaTro.UI.Contracts.WellKnownStateKeys.ContentStateContainerKeyV1))
                .WithDependencyOverride(new GarlaTro.UI.Contracts.Prerequisites.StateHandlerPrerequisite<GarlaTro.Magneto.MissionControl.Contracts.Layout.MissionControlComponentLayout>(GarlaTro.Magneto.Ambassador.Contracts.WellKnownAmbassadorStateKeys.MissionControlComponentLayoutStateKeyV1));

            // The host id comes from the magneto.hostId setting, which defaults to an empty string
            // when unset.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.Contracts.IMultiProcessHostCallback, GarlaTro.Magneto.MissionControl.AmbassadorIntegration.MultiProcessHostConnector>()
                .WithDependencyOverride(new GarlaTro.Application.Contracts.Settings.SettingsValuePrerequisite<string>(new GarlaTro.Application.Settings.StringSettingsKey("magneto.hostId", string.Empty)));

            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.Contracts.IMissionControlForToolbarServiceFacade, MissionControlForToolbarServiceFacade>();

            // Gets the UI scheduler, the same secondary-account setting as the restore provider,
            // and the data contract serializer, and is exposed as IMissionControlController.
            this.RegisterSingleton<MissionControlController>()
                .WithDependencyOverride(GarlaTro.UI.Contracts.WellKnownUiPrerequisites.UiScheduler)
                .WithDependencyOverride(new GarlaTro.Application.Contracts.Settings.SettingsValuePrerequisite<bool>(new GarlaTro.Application.Settings.BooleanSettingsKey(ToolbarIsSecondaryAccount, false)))
                .WithDependencyOverride(GarlaTro.Infrastructure.Contracts.WellKnownInfrastructurePrerequisites.DataContractXmlSerializer)
                .Handles<GarlaTro.Magneto.MissionControl.Contracts.IMissionControlController>();

            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.ToolbarIntegration.ToolbarControllerProxy>()
                .Handles<GarlaTro.Magneto.MissionControl.ToolbarIntegration.IToolbarControllerProxy>()
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.Contracts.IApplicationObserver>();

            #endregion

            #region Mission control entry point instance progress factory registrations

            // The MultiplePrerequisiteByOr override hands the aggregate the factories added with
            // HandlesMultiple, such as the splash screen controller, instead of resolving the
            // aggregate itself through its own Handles registration.
            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.UI.IMissionControlEntryPointInstanceProgressObserverFactory, GarlaTro.Magneto.MissionControl.UI.AggregateMissionControlEntryPointInstanceProgressObserverFactory>()
                .WithDependencyOverride(new GarlaTro.Contracts.Prerequisites.MultiplePrerequisiteByOr<GarlaTro.Magneto.MissionControl.UI.IMissionControlEntryPointInstanceProgressObserverFactory>());

            #endregion

            #region Toolbar application bundle settings prerequisites

            this.RegisterSingleton(
                () =>
                    {
                        // Bundle settings are fixed at a one-minute span and exposed through the
                        // well-known default settings prerequisite.
                        return new GarlaTro.Magneto.MissionControl.Contracts.ToolbarApplicationBundleSettings(System.TimeSpan.FromMinutes(1));
                    })
                .Handles(GarlaTro.Magneto.MissionControl.Contracts.WellKnownMissionControlPrerequisites.DefaultToolbarApplicationBundleSettings);

            #endregion

            #region Related applications observer registrations

            this.RegisterSingleton<GarlaTro.Magneto.MissionControl.AmbassadorIntegration.RelatedApplicationsObserver>()
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.AmbassadorIntegration.IRelatedApplicationsAmbassadorObserver>();

            #endregion
        }

        /// <summary>
        /// Resolving ILaunchEntryPointStrategy gives the singleton decorator, which wraps the
        /// checkpoint load decorator, which wraps the base LaunchEntryPointStrategy; each link is
        /// set by a dependency override rather than by the type's own registration.
        /// </summary>
        private void RegisterLaunchEntryPointStrategy()
        {
            // Select casts the concrete registration to the interface, so it can stand as the
            // override for an ILaunchEntryPointStrategy dependency.
            var baseStrategy = new GarlaTro.Contracts.Prerequisites.Prerequisite<LaunchEntryPointStrategy>().Select(impl => (ILaunchEntryPointStrategy)impl);
            var checkpointDecorator = new GarlaTro.Contracts.Prerequisites.Prerequisite<LaunchEntryPointStrategyCheckPointLoadDecorator>().Select(impl => (ILaunchEntryPointStrategy)impl);

            // Has no Handles call, so the base strategy is reached only by its concrete type,
            // through the prerequisite above.
            this.RegisterSingleton<LaunchEntryPointStrategy>();

            // The outermost link: it is the one registration exposed as ILaunchEntryPointStrategy
            // and also observes entry points.
            this.RegisterSingleton<LaunchEntryPointStrategySingletonDecorator>()
                .WithDependencyOverride(checkpointDecorator)
                .HandlesMultiple<IEntryPointObserver>()
                .Handles<ILaunchEntryPointStrategy>();

            // Handles its own concrete type so the checkpoint prerequisite can resolve it, and
            // joins the ambassador observer collection connected by its subject.
            this.RegisterSingleton<LaunchEntryPointStrategyCheckPointLoadDecorator>()
                .WithDependencyOverride(baseStrategy)
                .HandlesMultiple<GarlaTro.Magneto.MissionControl.AmbassadorIntegration.IMissionControlAmbassadorObserver>()
                .Handles<LaunchEntryPointStrategyCheckPointLoadDecorator>();
        }

        /// <summary>
        /// Returns the subject's builder so a caller could chain further; every call in Initialize
        /// discards it.
        /// </summary>
        private GarlaTro.Contracts.Builders.Decorators.RegistrationBuilderDecorator<TSubject> RegisterSubject<TSubject, TObserver>() where TSubject : IConnectableObservableSubject<TObserver>
        {
            // The connection of subjects needs to be managed by the provider/initializer that is using them, therefore the connection is managed via a pre-initialization callback
            this.RegisterProvider(
                repository => new
                    {
                        Observers = repository.Get<TObserver[]>(new GarlaTro.Contracts.Prerequisites.MultiplePrerequisite<TObserver>()),
                        Observable = repository.Get<TSubject>()
                    },
                context =>
                    {
                        // Connect receives the whole array at once, and the provider's value is
                        // just true, used as a marker that the connection ran.
                        context.Observable.Connect(context.Observers);
                        return true;
                    });

            // The subject is exposed under its own type, which the provider above resolves, and as
            // the single TObserver.
            return this.RegisterSingleton<TSubject>()
                .Handles<TSubject>()
                .Handles<TObserver>();
        }
    }
}
