/*
 * Registers the toolbar's application-wide UI services, dialog view models and infrastructure in
 * an Autofac container, on top of the view model scan done by the base module. The application
 * objects passed to the constructor are held in fields until Autofac calls Load, which registers
 * them as instances alongside the type registrations. Most services are single instances shared
 * across resolves. Those with no lifetime call get a new instance per resolve, and dialog view
 * models are externally owned, so the container never disposes them. Load also switches the shared
 * theme resources to the night theme as a side effect.
 */
using Autofac;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer;
using BrariVan.Toolbar.Foundation.Model.LayoutService.History;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;
using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using BrariVan.Toolbar.Foundation.UI.AppLaunch;
using BrariVan.Toolbar.Foundation.UI.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutHistory;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SingleInstance;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginError;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin;
using BrariVan.Toolbar.Foundation.UI.IconService;
using BrariVan.Toolbar.Foundation.UI.LaunchService;
using BrariVan.Toolbar.Foundation.UI.Services;
using BrariVan.Toolbar.Foundation.UI.Services.AppActivationService;
using BrariVan.Toolbar.Foundation.UI.Services.BrowserService;
using BrariVan.Toolbar.Foundation.UI.Services.Chat;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;
using BrariVan.Toolbar.Foundation.UI.Dialogs.Proxy;
using BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.UI.Services.SystemInformation;
using BrariVan.Toolbar.Foundation.UI.Services.Synapse;
using BrariVan.Toolbar.Foundation.UI.Services.TermConfirmation;
using BrariVan.Toolbar.Foundation.UI.Shutdown;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;
using BrariVan.Toolbar.Foundation.UI.Threading;
using BrariVan.Toolbar.Foundation.UI.Windows;
using BrariVan.Toolbar.Foundation.UI.Workspaces;
using BrariVan.Toolbar.Foundation.UI.Workspaces.LayoutComparer;
using BrariVan.Toolbar.Model.FeatureBranchService;
using BrariVan;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.UI
{
    /// <seealso cref="ToolbarUIAssemblyAutofacModule" />
    /// Registers the application in the container.
    public class ToolbarUIFoundationAutofacModule : ToolbarUIAssemblyAutofacModule
    {
        /// <summary>
        /// These are held from construction until Load, which is the only place in this class that
        /// reads them.
        /// </summary>
        private readonly IApplication _application;
        private readonly IApplicationDebug _applicationDebug;

        /// <summary>
        /// Both values must exist before the module is registered, because Load reads the fields
        /// when the container is built, not when this constructor runs.
        /// </summary>
        public ToolbarUIFoundationAutofacModule(IApplication application, IApplicationDebug applicationDebug)
        {
            _application = application;
            _applicationDebug = applicationDebug;
        }

        /// <summary>
        /// Base registrations run first, so the assembly view models exist before the services
        /// below.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // Calling the base first puts the inherited and scanned registrations in place before
            // these. For a service registered more than once, Autofac returns the last
            // registration when a single component is resolved.
            base.Load(builder);

            // Supplied instances are shared for the container's lifetime.
            builder.RegisterInstance(_application).As<IApplication>();
            builder.RegisterInstance(_applicationDebug).As<IApplicationDebug>();
            // No lifetime is given, so each resolve creates a new repository.
            builder.RegisterType<IconDiskRepository>().As<IIconDiskRepository>();
            builder.RegisterType<DialogService>().As<IDialogService>().SingleInstance();
            builder.RegisterType<ToolbarApplicationResourceFinder>().As<IToolbarApplicationResourceFinder>();
            // The two converters are told apart only by the closed generic interface, so a
            // consumer asks for the pair it needs, such as ProgressStep to string.
            builder.RegisterType<ProgressStepConverter>().As<IConverter<ProgressStep, string>>();
            builder.RegisterType<ProgressStatusConverter>().As<IConverter<IProgressStatus, string>>();
            // The generic service is closed over WindowSettings and exposed only through the
            // non-generic interface.
            builder.RegisterType<WindowSettingsService<WindowSettings>>().As<IWindowSettingsService>().SingleInstance();
            // As a single instance, every consumer shares the same main-thread scheduler.
            builder.RegisterType<MainThreadScheduler>().As<IMainThreadScheduler>().SingleInstance();
            builder.RegisterType<ProxySettingsService>().As<IProxySettingsService>().SingleInstance();
            // The container does not dispose externally owned dialog view models, so whoever
            // resolves one is responsible for disposing it.
            builder.RegisterType<ProxySettingsDialogViewModel>().As<IProxySettingsDialogViewModel>().ExternallyOwned();
            builder.RegisterType<ClientDiagnosticsDialogViewModel>().As<IClientDiagnosticsDialogViewModel>().ExternallyOwned();
            // This controller uses the default lifetime, so each consumer gets its own instance.
            builder.RegisterType<WebLoginBrowserController>().As<IWebLoginBrowserController>();
            builder.RegisterType<TermConfirmationService>().As<ITermConfirmationService>().SingleInstance();
            // Unlike the services around it, this notification service has no single-instance
            // lifetime and is created anew per resolve.
            builder.RegisterType<SystemRequirementsNotificationService>().As<ISystemRequirementsNotificationService>();
            builder.RegisterType<LocationSelectionService>().As<ILocationSelectionService>().SingleInstance();
            builder.RegisterType<NewChatProcessManager>().As<IChatProcessManager>().SingleInstance();
            builder.RegisterType<AutomationCredentialsProvider>().As<IAutomationCredentialsProvider>().SingleInstance();
            builder.RegisterType<AppInstallationErrorHandlerFactory>().As<IAppInstallationErrorHandlerFactory>().SingleInstance();
            builder.RegisterType<RestartAppService>().As<IRestartAppService>().SingleInstance();
            builder.RegisterType<FeatureBranchService>().As<IFeatureBranchService>().SingleInstance();
            // One shared instance serves both interfaces.
            builder.RegisterType<SynapseInitializationService>().As<ISynapseInitializationService>()
                .As<IInternalComponentCrashReporter>()
                .SingleInstance();
            builder.RegisterType<ToolbarActionHost>().As<IToolbar1ActionHost>().SingleInstance();
            // The launcher, view controller and host factory below use the default lifetime, so
            // each resolve builds a new object.
            builder.RegisterType<DesktopShellAppLauncher>().As<IDesktopShellAppLauncher>();
            builder.RegisterType<RemoteViewController>().As<IRemoteViewController>();
            builder.RegisterType<NativeHandleHostFactory>().As<INativeHandleHostFactory>();
            // Theme resources are loaded while the container is being built, not on resolve, so
            // loading this module changes the theme once as a side effect.
            BrariVan.Controls.ThemeSupport.CommonThemeResourceDictionary.Instance.Load(BrariVan.Controls.ThemeSupport.InstalledTheme.Night);
            // Several services register as IToolbarApplicationService; consumers resolving a
            // collection receive all of them, and resolving a single one returns the last
            // registered.
            builder.RegisterType<DesktopShellMissionControlCrashHandler>().As<IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<ApplicationPackageLaunchErrorHandler>().As<IToolbarApplicationService>().SingleInstance();
            // The same single instance answers both interfaces, so the activation service also
            // appears in the application service collection.
            builder.RegisterType<AppActivationService>().As<IAppActivationService>().As<IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<WebBrowserHostSettingsProvider>().As<IWebBrowserHostSettingsProvider>().SingleInstance();
            // The shutdown handler is reachable only through the application service collection,
            // since it registers no interface of its own.
            builder.RegisterType<SystemShutdownHandler>().As<IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<LayoutComparerFactory>().As<ILayoutComparerFactory>().SingleInstance();
            builder.RegisterType<AutoLaunchAppsService>().As<Applications.Contracts.IAutoLaunchAppsService>().SingleInstance();
            builder.RegisterType<CorruptedLayoutErrorHandler>().As<IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<NortenoHelpFactory>().As<INortenoHelpFactory>().SingleInstance();
            // Open generic: each closed window type gets its own single instance.
            builder.RegisterGeneric(typeof(SingleInstanceWindowService<>)).As(typeof(ISingleInstanceWindowService<>)).SingleInstance();
            // Unlike the externally owned view models above, the login error view model is one
            // shared instance, so its state carries over between resolves.
            builder.RegisterType<LoginErrorViewModel>().As<ILoginErrorViewModel>().SingleInstance();
            // One shared instance serves as both the layout history service and the history dialog
            // factory.
            builder.RegisterType<LayoutHistoryService>().As<ILayoutHistoryService, ILayoutHistoryDialogFactory>().SingleInstance();
        }
    }
}
