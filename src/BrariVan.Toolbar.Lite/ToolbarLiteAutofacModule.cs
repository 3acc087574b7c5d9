/*
 * Builds the Autofac container configuration for the Lite toolbar.
 * ToolbarLiteContainerBuilder.Create registers a fixed sequence of foundation, data-access, UI,
 * Lite, web-app and login modules on a new builder and hands it back unbuilt.
 * ToolbarLiteAutofacModule is one of those modules: its Load runs the shared base module, then
 * three groups of Lite registrations. Since Autofac resolves a service to its last registration,
 * both the module order in Create and the group order in Load decide which implementation each
 * consumer gets. Load creates two objects itself, a settings wrapper and a command-line arguments
 * object, which every resolve then shares; the container creates all other components.
 */
using Autofac;
using BrariVan.Magneto.Automation.Contracts;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.MeasureLatencyService;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.Http.UserActionsService;
using BrariVan.Toolbar.DataAccess.SendLogService;
using BrariVan.Toolbar.DataAccess.UserActionsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.Foundation.Model.Synapse;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.Shutdown;
using BrariVan.Toolbar.Lite.DataAccess.Services.AutoUpdateServiceClient;
using BrariVan.Toolbar.Lite.DataAccess.Services.MeasureLatencyService;
using BrariVan.Toolbar.Lite.DataAccess.Services.MISService;
using BrariVan.Toolbar.Lite.DataAccess.Services.SendLogsService;
using BrariVan.Toolbar.Lite.DataAccess.Services.UserActionsService;
using BrariVan.Toolbar.Lite.Model;
using BrariVan.Toolbar.Lite.Model.AppLaunch;
using BrariVan.Toolbar.Lite.Model.Configuration;
using BrariVan.Toolbar.Lite.Model.Proxy;
using BrariVan.Toolbar.Lite.Model.ToolbarUpdater;
using BrariVan.Toolbar.Lite.Services;
using BrariVan.Toolbar.Lite.Services.Authentication;
using BrariVan.Toolbar.Lite.Services.ToolbarDirectoriesProvider;
using BrariVan.Toolbar.Lite.Services.AppLauncher;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;
using BrariVan.Toolbar.Lite.UI;
using BrariVan.Toolbar.Lite.Workflow.LaunchApp;
using BrariVan.Toolbar.Model;
using BrariVan.Toolbar.Model.Monitoring;
using BrariVan.Toolbar.Model.RestartService;
using BrariVan.Toolbar.Model.ToolbarUpdater;
using BrariVan.Toolbar.Synapse;
using BrariVan.Toolbar.Synapse.Client.Provide;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Login.Core;
using BrariVan.Toolbar.Login.UI;
using BrariVan.Toolbar.Lite.Synapse;
using BrariVan.Toolbar.Lite.Workflow.Startup;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;
using BrariVan.Toolbar.Foundation.OutProc;
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.WebApps;
using BrariVan.Toolbar.WebApps.UI;
using System.Reflection;
using EntryAssemblyProvider = BrariVan.Toolbar.Foundation.EntryAssemblyProvider;

namespace BrariVan.Toolbar.Lite
{
    /// <summary>
    /// Lite registrations layered on the shared toolbar module. Autofac uses the last registration
    /// of a service as its default, so the order of these registrations decides which
    /// implementation wins.
    /// </summary>
    public class ToolbarLiteAutofacModule : ToolbarAutofacModule
    {
        /// <summary>
        /// Any interface registered in more than one of the three groups resolves to the group
        /// called last. Reordering these calls can change which implementation consumers receive
        /// without any compile error.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // The base module loads first so that the registrations below replace its defaults for
            // the same services.
            base.Load(builder);

            // None of the interfaces registered in this group appear in the other two groups.
            // Their place in this sequence only matters against the base module and the modules
            // registered later in Create.
            RegisterTbLiteServices(builder);
            RegisterNoOpServiceClients(builder);
            // Runs last, so these registrations take precedence over both the base module and the
            // two calls above.
            OverrideRegistrations(builder);
        }

        /// <summary>
        /// Registers NoOp-named types and several Lite-specific services for update, latency,
        /// logging, user-action, layout, restart and authentication contracts. Each registration
        /// here becomes the default over any base-module registration for the same interface,
        /// unless OverrideRegistrations or a later module registers that interface again.
        /// </summary>
        private void RegisterNoOpServiceClients(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<NoOpObjectsRegistrations>().As<IObjectRegistrations>();
            containerBuilder.RegisterType<NoOpAutoUpdateServiceClient>().As<IAutoUpdateServiceClient>();
            containerBuilder.RegisterType<NoOpMeasureLatencyServiceClient>().As<IMeasureLatencyServiceClient>();
            containerBuilder.RegisterType<NoOpMISPublicServiceClient>().As<IMISPublicServiceClient>();
            containerBuilder.RegisterType<NoOpSendLogsServiceClient>().As<ISendLogServiceClient>();
            // One component serves both interfaces. Without SingleInstance, each resolve creates a
            // separate object.
            containerBuilder.RegisterType<NoOpUserActionsNotifier>()
                            .As<IUserActionsNotifier>()
                            .As<IPendingActionsListener>();

            containerBuilder.RegisterType<NoOpBackgroundUpdateNotifications>().As<IBackgroundUpdateNotifications>();

            // Registered without a lifetime modifier, so each consumer that resolves the feedback
            // service gets its own object.
            containerBuilder.RegisterType<LiteToolbarUIFeedbackService>().As<IToolbarUIFeedbackService>();

            // Single-instance components are shared across all consumers for the container's
            // lifetime. Components registered without it are created anew on each resolve.
            containerBuilder.RegisterType<NoOpDesktopLayoutSelector>().As<IDesktopLayoutSelector>().SingleInstance();

            // The four single-instance registrations here give every consumer of each interface
            // the same object for the container's lifetime. Any value such a provider holds is
            // therefore visible to all consumers.
            containerBuilder.RegisterType<NoOpNextApplicationLaunchSettingProvider>()
                            .As<IApplicationLaunchSettingProvider>().SingleInstance();

            containerBuilder.RegisterType<NoOpCogMenuOperationAvailabilityStatusProvider>().As<ICogMenuOperationAvailabilityStatusProvider>().SingleInstance();

            containerBuilder.RegisterType<NoOpRememberedLayoutSettingProvider>().As<IRememberedLayoutSettingProvider>()
                            .SingleInstance();
            // There is one restart service per container, so every caller that requests a restart
            // reaches the same object.
            containerBuilder.RegisterType<LiteRestartService>().As<IRestartToolbarService>().SingleInstance();

            // These three Lite services are created per resolve. If an earlier module registers
            // the same interfaces, these types become the defaults.
            containerBuilder.RegisterType<LiteUpgradeAuthenticationService>().As<IUpgradeAuthenticationService>();
            containerBuilder.RegisterType<LiteSecondaryLoginService>().As<ISecondaryLoginService>();
            containerBuilder.RegisterType<LiteRepairService>().As<IRepairService>();
            // The Toolbar gets it from 037's module, which Lite doesn't load; the Plexus app management service needs it.
            containerBuilder.RegisterType<BrariVan.Toolbar.Model.AppRepair.AppRepairService>().As<BrariVan.Toolbar.Foundation.Model.AppRepair.IAppRepairService>();
            
        }

        /// <summary>
        /// Registrations here must win over the base module and both earlier groups. Modules
        /// registered after this one in ToolbarLiteContainerBuilder.Create can still replace them.
        /// </summary>
        private void OverrideRegistrations(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<LiteMISServiceClient>().As<IMISServiceClient>();
            containerBuilder.RegisterType<LiteCommandLineParametersParser>().As<ILiteCommandLineParametersParser>();
            containerBuilder.RegisterType<CheckLiteWebSsoLessModeStep>()
                            .As<ICheckWebSsoLessModeStep>();
            // The message factory and the launcher service are single instances, so every launch
            // resolved from this container goes through the same two objects.
            containerBuilder.RegisterType<LiteDotNetAppLaunchMessageFactory>()
                            .As<IDotNetAppLaunchMessageFactory>()
                            .SingleInstance();
            containerBuilder.RegisterType<AppLauncherService>()
                                                .As<IAppLauncherService>()
                                                .SingleInstance();

            // Resolving IProxySettingsRepository yields a new LiteProxySettingsRepository each
            // time.
            containerBuilder.RegisterType<LiteProxySettingsRepository>().As<IProxySettingsRepository>();

            // Each resolve of IStartupWorkflow, and of ILaunchAppWorkflow below, builds a new
            // workflow object with freshly resolved dependencies.
            containerBuilder.RegisterType<StartupWorkflow>().As<IStartupWorkflow>();
            // One settings object serves both interfaces, so a change made through either is seen
            // through the other. A new object is created each time this module loads.
            var settingsWrapper = new SynapseSettingsWrapper();
            containerBuilder.RegisterInstance(settingsWrapper).As<ISynapseSettingsWrapper>();
            containerBuilder.RegisterInstance(settingsWrapper).As<ISynapseSettings>();
            containerBuilder.RegisterType<LiteWorkspaceServiceProvider>().As<IWorkspaceServiceProvider>();
            // Registered under every interface the type implements, all sharing one instance.
            containerBuilder.RegisterType<ToolbarLiteDirectoriesProvider>().AsImplementedInterfaces().SingleInstance();
            
            containerBuilder.RegisterType<LaunchAppWorkflow>().As<ILaunchAppWorkflow>();
            // The provider is shared. The CommandLineArguments object below is also shared,
            // because RegisterInstance always returns the object passed in.
            containerBuilder.RegisterType<LiteCommandLineArgumentsProvider>()
                            .As<ILiteCommandLineArgumentsProvider>()
                            .SingleInstance();
            // One CommandLineArguments object, created when the module loads, is shared by every
            // resolve.
            containerBuilder.RegisterInstance(new CommandLineArguments()).As<ICommandLineArguments>().SingleInstance();
            // No lifetime modifier is given, so each resolve creates a separate dialog object.
            containerBuilder.RegisterType<BasicAuthenticationDialog>().As<IBasicAuthenticationDialog>();

            // One parent-process monitor exists per container, so every consumer observes the same
            // monitoring state.
            containerBuilder.RegisterType<ParentProcessMonitoringService>()
                            .As<IParentProcessMonitoringService>()
                            .SingleInstance();

            // The availability checker is shared across all consumers.
            containerBuilder.RegisterType<PandoraAvailabilityChecker>().As<IPandoraAvailabilityChecker>().SingleInstance();

            // Launch processes
            containerBuilder.RegisterType<CheckTermsLaunchStep>().As<ICheckTermsLaunchStep>();
            containerBuilder.RegisterType<CheckSystemRequirementsLaunchStep>().As<ICheckSystemRequirementsLaunchStep>();

            // Resolving the type itself and the confirmation service returns the same instance.
            containerBuilder.RegisterType<SessionRestartState>()
                            .AsSelf()
                            .As<ISessionRestartConfirmationService>()
                            .SingleInstance();

            // Autofac keeps every registration of an interface. Resolving
            // IToolbarApplicationService alone returns the last one registered, while resolving
            // IEnumerable<IToolbarApplicationService> returns all of them, including this one.
            containerBuilder.RegisterType<LiteShutdownNotificationsService>().As<IToolbarApplicationService>().SingleInstance();
            
            // The app-info service is shared, while RamWatcherSettingProvider is created per
            // resolve.
            containerBuilder.RegisterType<MagnetoAppInfoService>().As<IMagnetoAppInfoService>().SingleInstance();
            containerBuilder.RegisterType<RamWatcherSettingProvider>().As<IRamWatcherSettingProvider>();

            // Each resolve of IPublicFeatureFlagManager gets a new LitePublicFeatureFlagManager.
            // MessageBoxBridge, on the next line, is shared.
            containerBuilder.RegisterType<LitePublicFeatureFlagManager>().As<IPublicFeatureFlagManager>();
            containerBuilder.RegisterType<MessageBoxBridge>().As<IMessageBoxBridge>().SingleInstance();
        }

        /// <summary>
        /// Registers the Lite-only services for startup parameters, stdin and SAML reading, app
        /// placeholders and the main toolbar client. These registrations run before the no-op and
        /// override groups.
        /// </summary>
        private void RegisterTbLiteServices(ContainerBuilder containerBuilder)
        {
            // The startup parameters provider is a single instance, so every startup step that
            // resolves it sees the same parameters object.
            containerBuilder.RegisterType<StartupParametersProvider>()
                            .As<IStartupParametersProvider>()
                            .SingleInstance();

            // The readers are created per resolve. The placeholder service and the main toolbar
            // client are shared for the container's lifetime.
            containerBuilder.RegisterType<StdinReader>().As<IStdinReader>();

            containerBuilder.RegisterType<SamlReader>().As<ISamlReader>();
            containerBuilder.RegisterType<AppPlaceHolderService>().As<IAppPlaceHolderService>().SingleInstance();
            containerBuilder.RegisterType<MainToolbarClient>().As<IMainToolbarClient>().SingleInstance();
        }

        /// <summary>
        /// RegisterModule&lt;ToolbarLiteAutofacModule&gt;() in Create requires a public
        /// parameterless constructor, which this empty constructor provides.
        /// </summary>
        public ToolbarLiteAutofacModule()
        {
        }
    }

    /// <summary>
    /// Module order matters: a later module overrides earlier registrations of the same service.
    /// The Lite module follows the foundation and data-access modules, and the modules after it can
    /// override it in turn.
    /// </summary>
    public class ToolbarLiteContainerBuilder
    {
        /// <summary>
        /// Creates a new builder and registers the modules in the order shown. Only the first
        /// foundation module and the UI foundation module receive the arguments, and none of them
        /// is registered on the builder directly.
        /// </summary>
        public ContainerBuilder Create(
            BrariVan.Toolbar.Foundation.ToolbarContext.ToolbarContext toolbarContext,
            IApplication application,
            IApplicationDebug applicationDebug)
        {
            var containerBuilder = new ContainerBuilder();
            // The first foundation module is given the assembly that contains
            // ToolbarLiteContainerBuilder, together with the toolbar context passed to Create.
            containerBuilder.RegisterModule(
                new FoundationAutofacModule_Standard(typeof(ToolbarLiteContainerBuilder).Assembly, toolbarContext));
            containerBuilder.RegisterModule(new FoundationAutofacModule_Framework());
            containerBuilder.RegisterModule<DataAccessAutofacModule>();
            containerBuilder.RegisterModule<BrariVan.Toolbar.DataAccess.Http.DataAccessHttpAutofacModule>();
            containerBuilder.RegisterModule<BrariVan.Toolbar.DataAccess.Wcf.DataAccessWcfAutofacModule>();
            containerBuilder.RegisterModule<BrariVan.Toolbar.DataAccess.Http.DataAccessServiceBoundariesAutofacModule>();
            containerBuilder.RegisterModule<OutProcServicesAutofacModule>();
            containerBuilder.RegisterModule(new FoundationInternetExplorerAutofacModule());
            // The application objects passed in reach the container only through this module.
            containerBuilder.RegisterModule(new ToolbarUIFoundationAutofacModule(application, applicationDebug));
            containerBuilder.RegisterModule(new FoundationModelAutofacModule());

            // For example, if SynapseAutofacModule registered ISynapseSettings, consumers would
            // get that registration instead of the shared wrapper from OverrideRegistrations. The
            // wrapper would then still be reachable through ISynapseSettingsWrapper.
            containerBuilder.RegisterModule<ToolbarLiteAutofacModule>();
            containerBuilder.RegisterModule<SynapseAutofacModule>();
            // Startup-step, web-app, Plexus and login modules are registered after the Lite
            // module. Any of them can therefore replace a Lite registration for the same service.
            containerBuilder.RegisterModule<StartupStepRegistrationModule>();
            containerBuilder.RegisterModule<BrariVan.Toolbar.WebApps.WebAppsAutofacModule>();
            containerBuilder.RegisterModule<BrariVan.Toolbar.WebApps.UI.WebAppsUIAutofacModule>();
            containerBuilder.RegisterModule<PlexusBrokerAutofacModule>();
            containerBuilder.RegisterModule<BrariVan.Toolbar.Login.Core.LoginCoreAutofacModule>();
            containerBuilder.RegisterModule<LoginUiAutofacModule>();
            // The builder is returned unbuilt, so the caller can add registrations before calling
            // Build.
            return containerBuilder;
        }
    }
}
