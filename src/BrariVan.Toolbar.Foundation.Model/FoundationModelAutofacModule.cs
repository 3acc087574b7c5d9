/*
 * Registers the model layer's services with an Autofac container. A single Load override maps
 * concrete types to the interfaces other code requests. Each type gets either the default
 * per-dependency lifetime, which builds a new object for every resolution, or SingleInstance,
 * which builds one object shared by the whole container. Many types are exposed under several
 * interfaces at once, so all of those interfaces lead to the same shared object. Many also join
 * IToolbarApplicationService, IInternalComponentCrashReporter or Scheduler.IJob, which Autofac can
 * hand out together as a collection. A reflection scan adds the XML deserializers, and the base
 * module's Load runs after all of these registrations.
 */
using System.Reflection;
using Autofac;
using Autofac.Builder;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.CommandLine;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.LayoutSharing;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Compression;
using BrariVan.Toolbar.Foundation.Model.EnvironmentEvents;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.Foundation.Synapse;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.Toolbar.Synapse.Client.Provide;
using Plexus.Channels;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.Ambassador.Contracts.Wcf;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model
{
    /// <summary>
    /// Autofac module for the model layer. It declares no fields and only overrides Load, so
    /// everything it contributes comes from that one method, followed by the base class's Load.
    /// </summary>
    public class FoundationModelAutofacModule : ToolbarAutofacModule
    {
        /// <summary>
        /// Autofac calls Load when the module is applied to a ContainerBuilder. The registrations
        /// only record how to build objects and nothing is constructed here. Constructor
        /// dependencies between these types are matched at resolve time, so the order of lines
        /// matters only where two registrations share a service, because Autofac's default for a
        /// service is the last registration.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // SingleInstance makes Autofac create NetworkSpecificProvider once, on its first
            // resolution, and hand that same object to every later consumer in the container. Any
            // state it keeps in fields is therefore seen by all of them.
            builder.RegisterType<AppLaunch.NetworkSpecificProvider>().As<AppLaunch.INetworkSpecificProvider>().SingleInstance();
            // With no lifetime call, the default InstancePerDependency applies. Every request for
            // ISystemProxyResolver, including each constructor parameter of that type, gets a new
            // SystemProxyResolver.
            builder.RegisterType<Proxy.SystemProxyResolver>().As<Proxy.ISystemProxyResolver>();
            builder.RegisterType<RunningApplication.RunningApplicationRepository>().As<RunningApplication.IRunningApplicationRepository>().SingleInstance();
            builder.RegisterType<SystemEnvironment>().As<ISystemEnvironment>().SingleInstance();

            // One registration is exposed under two services. With SingleInstance, resolving
            // IPackageManager and resolving IPackageRepairFailedEvent yield the same
            // PackageManager object, so a handler attached through the event interface is attached
            // to that very manager.
            builder.RegisterType<Packages.PackageManager>().As<Packages.IPackageManager, AppLaunch.Events.IPackageRepairFailedEvent>().SingleInstance();
            // Unlike most of its neighbours, the registry is per-dependency, so consumers do not
            // share one InstalledPackagesRegistry object. Anything it holds in fields lives only
            // as long as the object that received it.
            builder.RegisterType<Packages.InstalledPackages.InstalledPackagesRegistry>().As<Packages.InstalledPackages.IInstalledPackagesRegistry>();
            builder.RegisterType<Packages.OnlinePackages.OnlinePackageInfoFactory>().As<Packages.OnlinePackages.IOnlinePackageInfoFactory>().SingleInstance();
            // This follows the same pattern as PackageManager: the verifier and the verification
            // notifier are one object. A subscriber through IPackageVerificationNotifier is
            // therefore attached to the instance that does the verifying.
            builder.RegisterType<Packages.Verification.PackageVerifier>().As<Packages.Verification.IPackageVerifier, AppLaunch.Events.IPackageVerificationNotifier>().SingleInstance();
            builder.RegisterType<Packages.OnlinePackages.OnlinePackageInstaller>().As<Packages.OnlinePackages.IOnlinePackageInstaller>().SingleInstance();
            builder.RegisterType<Packages.E2ESupport.AppsLocationOverrideService>().As<Packages.E2ESupport.IAppsLocationOverrideService>().SingleInstance();
            // As a SingleInstance, every consumer that asks for IOnlinePackageInstallTaskCache
            // receives the one OnlinePackageInstallTaskCache. Whatever it stores is visible to all
            // of them rather than to one caller.
            builder.RegisterType<Packages.OnlinePackages.OnlinePackageInstallTaskCache>().As<Packages.OnlinePackages.IOnlinePackageInstallTaskCache>().SingleInstance();
            builder.RegisterType<Packages.EnforcedPackageVersionProvider>().As<Packages.IEnforcedPackageVersionProvider>().SingleInstance();
            builder.RegisterType<Packages.BackgroundPackageDownloader>().As<Packages.IBackgroundPackageDownloader>();

            builder.RegisterType<EnvironmentEventsExporter>().As<IEnvironmentEventsExporter>().SingleInstance();

            builder.RegisterType<AppIcons.AppIconsCacheFolderProvider>().As<AppIcons.IAppIconsCacheFolderProvider>().SingleInstance();
            builder.RegisterType<AppIcons.AppIconFileCache>().As<AppIcons.IAppIconFileCache>().SingleInstance();

            builder.RegisterType<AppLaunch.OSVersionRequirementsChecker>().As<AppLaunch.ISystemRequirementsChecker>();

            builder.RegisterType<AppLaunch.CommandLine.ProxyParametersAppender>().As<AppLaunch.CommandLine.IProxyParametersAppender>();
            builder.RegisterType<AppLaunch.CommandLine.LegacyProxyParametersAppender>().As<AppLaunch.CommandLine.ILegacyProxyParametersAppender>();

            builder.RegisterType<AppLaunch.DotNet.DotNetApplicationRunner>().As<AppLaunch.DotNet.IDotNetApplicationRunner>();

            builder.RegisterType<AppLaunch.ProcessLauncher.ProcessVisibilityDetector>().As<AppLaunch.ProcessLauncher.IProcessVisibilityDetector>();

            // The application runners here are per-dependency while the settings provider below is
            // a singleton. Each consumer gets its own ElectronApplicationRunner, but every runner
            // that requests IElectronApplicationSettingsProvider receives the same provider
            // object.
            builder.RegisterType<AppLaunch.Electron.ElectronApplicationRunner>().As<AppLaunch.Electron.IElectronApplicationRunner>();
            builder.RegisterType<AppLaunch.Electron.ElectronApplicationSettingsProvider>()
                .As<AppLaunch.Electron.IElectronApplicationSettingsProvider>().SingleInstance();

            builder.RegisterType<AppLaunch.Java.Jnlp.JnlpServiceClient>().As<AppLaunch.Java.Jnlp.IJnlpServiceClient>();
            builder.RegisterType<AppLaunch.StandardOutputRedirector>().As<AppLaunch.IStandardOutputRedirector>();

            builder.RegisterType<AppLaunch.PackagedJava.PackagedJavaAppRunner>().As<AppLaunch.PackagedJava.IPackagedJavaAppRunner>();

            builder.RegisterType<AppLaunch.Web.WebApplicationRunner>().As<AppLaunch.Web.IWebApplicationRunner>();
            builder.RegisterType<AppLaunch.Web.WebBrowserAppLauncher>().As<AppLaunch.Web.IWebBrowserAppLauncher>();
            builder.RegisterType<AppLaunch.Web.WebBrowserAppSettingProvider>().As<AppLaunch.Web.IWebBrowserAppSettingProvider>();
            builder.RegisterType<Proxy.BrowserProxySettingsProvider>()
                .As<Proxy.IBrowserProxySettingsProvider>().SingleInstance();
            // The SAML cookie launch step is a singleton, so the same object serves every web
            // launch that resolves IInitializeSamlCookieLaunchStep.
            builder.RegisterType<AppLaunch.Web.LaunchSteps.InitializeSamlCookieLaunchStep>().As<AppLaunch.Web.LaunchSteps.IInitializeSamlCookieLaunchStep>().SingleInstance();
            builder.RegisterType<BrowserEngineDescriptorsFactory>().As<IBrowserEngineDescriptorsFactory>().SingleInstance();
            builder.RegisterType<AppLaunch.Web.WebEngineResourcesCache>().As<AppLaunch.Web.IWebEngineResourcesCache>().SingleInstance();

            builder.RegisterType<AppLaunch.DesktopShell.DesktopShellAppRunner>().As<AppLaunch.DesktopShell.IDesktopShellAppRunner>();
            builder.RegisterType<AppLaunch.DesktopShell.DesktopShellBundleRepository>().As<AppLaunch.DesktopShell.IDesktopShellBundleRepository>().SingleInstance();
            builder.RegisterType<AppLaunch.DesktopShell.DesktopShellAppLaunchRepository>().As<AppLaunch.DesktopShell.IDesktopShellAppLaunchRepository>().SingleInstance();
            // DesktopShellOrchestration is exposed only through IDesktopShellServiceProvider from
            // the MissionControl contracts namespace. Without an AsSelf call, a request for the
            // concrete class or for any other interface cannot resolve it.
            builder.RegisterType<AppLaunch.DesktopShell.DesktopShellOrchestration>().As<GarlaTro.Magneto.MissionControl.Contracts.IDesktopShellServiceProvider>().SingleInstance();
            builder.RegisterType<AppLaunch.DesktopShell.DesktopShellMissionControlConnectionNotifier>().As<AppLaunch.DesktopShell.IDesktopShellMissionControlConnectionNotifier>().SingleInstance();
            builder.RegisterType<AppLaunch.DesktopShell.DesktopShellMetadataRetriever>().As<AppLaunch.DesktopShell.IDesktopShellMetadataRetriever>().SingleInstance();
            builder.RegisterType<AppLaunch.DesktopShell.DesktopShellMetadataProvider>().As<AppLaunch.DesktopShell.IDesktopShellMetadataProvider>().SingleInstance();
            // One singleton answers three services. IInternalComponentCrashReporter is also
            // provided by MagnetoWebCrashBridge and ProcessCrashWatcher further down. A single
            // resolution returns the last of these, while
            // IEnumerable<IInternalComponentCrashReporter> returns all three, each being the same
            // object that serves its other interfaces.
            builder.RegisterType<AppLaunch.DesktopShell.DesktopShellMissionControl>().As<AppLaunch.DesktopShell.IDesktopShellMissionControl, ILegacyMissionControlForAmbassadorActionHostProvider, AppLaunch.IInternalComponentCrashReporter>().SingleInstance();
            builder.RegisterType<AppLaunch.DesktopShell.MissionControlProcessLauncher>().As<AppLaunch.DesktopShell.IMissionControlProcessLauncher>().SingleInstance();
            builder.RegisterType<AppLaunch.DesktopShell.MultiProcessHostProcessLauncher>().As<AppLaunch.DesktopShell.IMultiProcessHostProcessLauncher>().SingleInstance();
            builder.RegisterType<AppLaunch.DesktopShell.MissionControlForToolbarServiceFacadeProxy>().As<AppLaunch.DesktopShell.IMissionControlForToolbar>().SingleInstance();

            // The named-layout migrator and its repository are both singletons, so the migrator
            // and any other consumer of ILayoutMigrationRepository work against one shared
            // repository object.
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration.MigratorToNamedLayouts>()
                .As<AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration.IMigratorToNamedLayouts>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration.LayoutMigrationRepository>()
                .As<AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration.ILayoutMigrationRepository>().SingleInstance();

            // The bridge is at once the exit handler, the crash monitor and one of the crash
            // reporters. An exit reported through IMagnetoWebExitHandler therefore lands on the
            // same object that IMagnetoCrashMonitor consumers hold.
            builder.RegisterType<AppLaunch.Magneto.MagnetoWebCrashBridge>().As<AppLaunch.Magneto.IMagnetoWebExitHandler, AppLaunch.Magneto.IMagnetoCrashMonitor, AppLaunch.IInternalComponentCrashReporter>().SingleInstance();

            // The backward-compatibility adapter also serves IWorkspaceStatusProvider, so both
            // interfaces resolve to one shared adapter instance.
            builder.RegisterType<AppLaunch.Magneto.Workspaces.LayoutStream.PersonaWorkspaceBackwardCompatibilityAdapter>().As<AppLaunch.Magneto.Workspaces.LayoutStream.IPersonaWorkspaceBackwardCompatibilityAdapter, IWorkspaceStatusProvider>().SingleInstance();
            // WorkspaceManager is both IWorkspaceManager and IDefaultAppStateConsumer. Whatever is
            // delivered to it as a default app state consumer reaches the single workspace
            // manager.
            builder.RegisterType<AppLaunch.Magneto.Workspaces.WorkspaceManager>().As<IWorkspaceManager, AppLaunch.Magneto.Workspaces.IDefaultAppStateConsumer>().SingleInstance();
            // The two chained As calls add services to the same registration rather than creating
            // a second one. WindowsLayoutController serves five services in all, and every one of
            // them resolves to the single shared controller. Extending either As call keeps that
            // sharing.
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.WindowsLayoutController>().As<AppLaunch.Magneto.Workspaces.PerWindowStorage.IWindowsLayoutController,
                AppLaunch.Magneto.Workspaces.LayoutStream.IPerWindowLayoutStreamProvider,
                AppLaunch.Magneto.Workspaces.LayoutStream.IWindowEventsStreamProvider>().As<
                AppLaunch.Magneto.Workspaces.LayoutStream.IRunningTabClosedStreamProvider,
                AppLaunch.Magneto.Workspaces.PerWindowStorage.IMissingAreaToAppKeyMappingDetector>().SingleInstance();

            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.FavoriteWindowsController>().As<AppLaunch.Magneto.Workspaces.PerWindowStorage.IFavoriteWindowsController>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.LayoutDeduplicator>().As<AppLaunch.Magneto.Workspaces.PerWindowStorage.ILayoutDeduplicator>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.LayoutChangeDetector>().As<AppLaunch.Magneto.Workspaces.PerWindowStorage.ILayoutChangeDetector>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.RunningLayoutDispatcher>().As<AppLaunch.Magneto.Workspaces.PerWindowStorage.IRunningLayoutDispatcher>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.WindowLayoutItemCoerceStrategy>().As<AppLaunch.Magneto.Workspaces.PerWindowStorage.IWindowLayoutItemCoerceStrategy>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.LayoutRepository>().As<AppLaunch.Magneto.Workspaces.PerWindowStorage.ILayoutRepository>().SingleInstance();
            // StorableWindowRepository doubles as LayoutService.ICorruptedLayoutDetectedEvent, so
            // subscribers to that event are attached to the same repository instance that stores
            // windows.
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.StorableWindowRepository>().As<AppLaunch.Magneto.Workspaces.PerWindowStorage.IStorableWindowRepository, LayoutService.ICorruptedLayoutDetectedEvent>().SingleInstance();
            // LayoutProvider answers ILayoutProvider, ICurrentLayoutProvider and
            // ILayoutStreamProvider from one instance. The current layout and the layout stream
            // are therefore read from one object.
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.LayoutProvider>().As<AppLaunch.Magneto.Workspaces.PerWindowStorage.ILayoutProvider, AppLaunch.Magneto.Workspaces.PerWindowStorage.ICurrentLayoutProvider, AppLaunch.Magneto.Workspaces.PerWindowStorage.ILayoutStreamProvider>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.NoLayoutFlagProvider>().As<AppLaunch.Magneto.Workspaces.PerWindowStorage.INoLayoutFlagProvider>().SingleInstance();
            // InnerLayoutExtractor is per-dependency among singletons, so each consumer receives
            // its own extractor.
            builder.RegisterType<AppLaunch.Magneto.Workspaces.InnerLayoutExtractor>().As<AppLaunch.Magneto.Workspaces.IInnerLayoutExtractor>();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.LayoutController>().As<ILayoutController>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.Deserialization.StorableWindowsParser>().As<AppLaunch.Magneto.Workspaces.PerWindowStorage.IStorableWindowsParser>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.WorkspaceClientServiceProvider>().As<AppLaunch.Magneto.Workspaces.IWorkspaceClientServiceProvider>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Bundle.MagnetoViewInnerLayoutFormatter>().As<AppLaunch.Magneto.Bundle.IMagnetoViewInnerLayoutFormatter>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.LongLivingOperationsPool>().As<AppLaunch.Magneto.Workspaces.ILongLivingOperationsPool>().SingleInstance();
            // The converter and, on the next line, LayoutSharingService are per-dependency, so
            // every resolution builds a new object.
            builder.RegisterType<AppLaunch.Magneto.Workspaces.WorkspaceToPerWindowLayoutConverter>().As<AppLaunch.Magneto.Workspaces.IWorkspaceToPerWindowLayoutConverter>();
            builder.RegisterType<AppLaunch.Magneto.LayoutSharing.LayoutSharingService>().As<ILayoutSharingService>();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.AppsMetadataRestorer>().As<AppLaunch.Magneto.Workspaces.IAppsMetadataRestorer>().SingleInstance();
            builder.RegisterType<Plexus.PlexusContextStorage>().As<Plexus.IPlexusContextStorage>().SingleInstance();
            // ContextLinkageRestorer joins the IToolbarApplicationService group, a service with
            // many registrations in this module. Resolving it once returns only the last one
            // registered, so code that needs all of them must ask for a collection such as
            // IEnumerable<IToolbarApplicationService>.
            builder.RegisterType<Plexus.ContextLinkageRestorer>().As<Plexus.IContextLinkageRestorer,  IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.WindowLayoutActionQueueDispatcher>().As<AppLaunch.Magneto.Workspaces.IWindowLayoutActionQueueDispatcher>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.ApplicationMigration.WindowApplicationsMigrator>().As<AppLaunch.Magneto.Workspaces.ApplicationMigration.IWindowApplicationsMigrator>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.ApplicationMigration.ApplicationMigrationPermissionProvider>().As<AppLaunch.Magneto.Workspaces.ApplicationMigration.IApplicationMigrationPermissionProvider>().SingleInstance();

            builder.RegisterType<AppLaunch.Magneto.Workspaces.MagnetoAppLaunchMessageToAreaIdConverter>().As<AppLaunch.Magneto.Workspaces.IMagnetoAppLaunchMessageToAreaIdConverter>().SingleInstance();

            // The watcher is reachable both as IWindowsLayoutNotifier and as a member of the
            // IToolbarApplicationService collection, and both paths give the same singleton.
            builder.RegisterType<AppLaunch.Magneto.Workspaces.LayoutStream.WindowsLayoutWatcher>().As<AppLaunch.Magneto.Workspaces.LayoutStream.IWindowsLayoutNotifier, IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.LayoutStream.LegacyLayoutStreamProvider>().As<AppLaunch.Magneto.Workspaces.LayoutStream.ILegacyLayoutStreamProvider, IToolbarApplicationService>().SingleInstance();
            // DesktopLayoutLogger has no interface of its own here. It can be obtained only
            // through the IToolbarApplicationService registrations, not by its class.
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.DesktopLayoutLogger>().As<IToolbarApplicationService>().SingleInstance();

            builder.RegisterType<AppLaunch.Magneto.WhatsNew.WhatsNewController>().As<AppLaunch.Magneto.WhatsNew.IWhatsNewController>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.WhatsNew.WhatsNewRepository>().As<AppLaunch.Magneto.WhatsNew.IWhatsNewRepository>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.PerWindowStorage.MappingsValidator>().As<AppLaunch.Magneto.Workspaces.PerWindowStorage.IMappingsValidator>().SingleInstance();
            // The Magneto and bundle runners are per-dependency, while MagnetoBundleRepository and
            // InAreaAppLauncher are singletons. Each runner is fresh, but all runners that request
            // those two share them.
            builder.RegisterType<AppLaunch.Magneto.MagnetoAppRunner>().As<AppLaunch.Magneto.IMagnetoAppRunner>();
            builder.RegisterType<AppLaunch.Magneto.Bundle.MagnetoBundleAppRunner>().As<AppLaunch.Magneto.Bundle.IMagnetoBundleAppRunner>();
            builder.RegisterType<AppLaunch.Magneto.Bundle.MagnetoBundleRepository>().As<AppLaunch.Magneto.IMagnetoBundleRepository>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.InAreaAppLauncher>().As<AppLaunch.Magneto.Workspaces.IInAreaAppLauncher>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Web.MagnetoWebAppRunner>().As<AppLaunch.Magneto.Web.IMagnetoWebAppRunner>();

            builder.RegisterType<AppLaunch.Magneto.Web.MagnetoWebBundleLauncher>().As<AppLaunch.Magneto.Web.IMagnetoWebBundleLauncher>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Web.ToolbarCallbackForMagnetoWeb>().As<IToolbarCallbackForMagnetoWeb>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Web.MagnetoWebHostAddresses>().As<AppLaunch.Magneto.Web.IMagnetoWebHostAddresses>().SingleInstance();
            builder.RegisterType<AppLaunch.Web.AppMarketParameterAppender>().As<AppLaunch.Web.IAppMarketParameterAppender>().SingleInstance();

            builder.RegisterType<AppLaunch.ProcessLauncher.AppProcessLauncher>().As<AppLaunch.IAppProcessLauncher>().SingleInstance();

            builder.RegisterType<AppLaunch.Exe.ExeApplicationRunner>().As<AppLaunch.Exe.IExeApplicationRunner>();
            builder.RegisterType<AppLaunch.Exe.ExeAppInstalledChecker>().As<AppLaunch.Exe.IExeAppInstalledChecker>();

            // Scans this part's types. Every concrete type assignable to the non-generic
            // IXmlDeserializer is registered under all the interfaces it implements. A new
            // deserializer class in the part is picked up without a change here. Each one has the
            // default per-dependency lifetime.
            builder.RegisterTypes(OwnTypes(typeof(AppLaunch.Java.Jnlp.Serialization.IXmlDeserializer<>).Assembly, builder))
                .AssignableTo<AppLaunch.Java.Jnlp.Serialization.IXmlDeserializer>()
                .AsImplementedInterfaces();

            // The JNLP deserializer is added explicitly under IJnlpDeserializer with
            // per-dependency lifetime, apart from the scanned IXmlDeserializer types above.
            builder.RegisterType<AppLaunch.Java.Jnlp.Serialization.JnlpDeserializer>().As<AppLaunch.Java.Jnlp.Serialization.IJnlpDeserializer>();

            builder.RegisterType<AppLaunch.Java.JavaApplicationRunner>().As<AppLaunch.Java.IJavaApplicationRunner>();

            builder.RegisterType<Installation.PatchInstaller>().As<Installation.IPatchInstaller>();
            builder.RegisterType<Installation.PackageInstaller>().As<Installation.IPackageInstaller>();

            builder.RegisterType<Update.PatchPackageApplicationInstaller>().As<Update.IPatchPackageApplicationInstaller>();
            builder.RegisterType<Update.FullPackageApplicationInstaller>().As<Update.IFullPackageApplicationInstaller>();
            builder.RegisterType<Update.Installer>().As<Update.IInstaller>();
            builder.RegisterType<MyApps.AppUninstaller>().As<MyApps.IAppUninstaller>();
            builder.RegisterType<MyApps.AppDetailsConverter>().As<MyApps.IAppDetailsConverter>();
            builder.RegisterType<AppLaunch.AppLauncher>().As<AppLaunch.IAppLauncher>();
            builder.RegisterType<AppLaunch.AppInstanceLauncher>().As<AppLaunch.IAppInstanceLauncher>();
            // The provider and listener sides of app launch events are one singleton. What is
            // handed to the listener interface is held by the same object that the provider
            // interface exposes.
            builder.RegisterType<AppLaunch.LaunchEvents.AppLaunchEventProvider>().As<AppLaunch.LaunchEvents.IAppLaunchEventProvider, AppLaunch.LaunchEvents.IAppLaunchEventListener>().SingleInstance();
            builder.RegisterType<MyApps.MyAppsService>().As<MyApps.IMyAppsService>().SingleInstance();
            builder.RegisterType<MyApps.AppsCache>().As<IAppsCache>().SingleInstance();
            builder.RegisterType<MyApps.ApplicationVersionProvider>().As<MyApps.IApplicationVersionProvider>().SingleInstance();
            builder.RegisterType<MyApps.AppsSyncService>().As<MyApps.IAppsSyncService>().SingleInstance();
            builder.RegisterType<MyApps.PackageLocationService>().As<MyApps.IPackageLocationService>().SingleInstance();

            // Requests for IFileDownloadService receive RecordDownloadStatisticsDecorator, a new
            // one each time.
            builder.RegisterType<Download.RecordDownloadStatisticsDecorator>().As<Download.IFileDownloadService>();
            // FileDownloadService is registered under its own class only, so no request for
            // IFileDownloadService can return it. A type that needs it must take the concrete
            // FileDownloadService.
            builder.RegisterType<Download.FileDownloadService>().AsSelf();

            builder.RegisterType<AppLaunch.StartupToken.StartupTokenGenerator>().As<AppLaunch.StartupToken.IStartupTokenGenerator>();

            // PreferencesManager is a singleton, so every consumer of IPreferencesManager shares
            // one manager and its state.
            builder.RegisterType<PreferencesService.PreferencesManager>().As<PreferencesService.IPreferencesManager>().SingleInstance();

            builder.RegisterType<LayoutService.LayoutManager>().As<LayoutService.ILayoutManager>().SingleInstance();
            builder.RegisterType<LayoutService.History.LayoutArchiveReader>().As<LayoutService.History.ILayoutArchiveReader>().SingleInstance();
            builder.RegisterType<ClientDiagnosticsReportGenerator>().As<IClientDiagnosticsReportGenerator>();
            // Both startup steps are singletons. Whatever a step keeps in its fields while running
            // is seen by anyone who later resolves the same step interface.
            builder.RegisterType<PreferencesService.PreferencesStartupStep>().As<PreferencesService.IPreferencesStartupStep>().SingleInstance();
            builder.RegisterType<LayoutService.LayoutServiceStartupStep>().As<LayoutService.ILayoutServiceStartupStep>().SingleInstance();

            builder.RegisterType<AppLaunch.ProcessLauncher.AppProcessLauncher>().As<AppLaunch.IAppProcessLauncher>().SingleInstance();

            builder.RegisterType<AlertsIntegration.AlertsIntegrationService>().As<AlertsIntegration.IAlertsIntegrationService>().SingleInstance();
            builder.RegisterType<AlertsIntegration.AlertsPermissionService>().As<AlertsIntegration.IAlertsPermissionService>().SingleInstance();

            builder.RegisterType<AppLaunch.DesktopShell.MagnetoSettingsProvider>().As<IMagnetoSettingsProvider>().SingleInstance();
            builder.RegisterType<AppLaunch.DesktopShell.DefaultMagnetoWorkspaceIdProvider>().As<IDefaultMagnetoWorkspaceIdProvider>().SingleInstance();

            builder.RegisterType<SessionExpiry.ShutdownCheckService>().As<SessionExpiry.IShutdownCheckService>().SingleInstance();
            builder.RegisterType<Lite.ToolbarLiteManager>().As<Lite.IToolbarLiteManager>().SingleInstance();

            builder.RegisterType<ServiceChannelOperationProviderFactory>().As<IServiceChannelOperationProviderFactory>().SingleInstance();

            // The predicate matches every constructor parameter of type string, and the value
            // function supplies null for it. Those strings are therefore filled with null instead
            // of being looked up in the container.
            builder.RegisterType<IpcDescriptor>().As<IIpcDescriptor>().WithParameter((pi, ctx) => pi.ParameterType == typeof(string), (pi, ctx) => default(string)).SingleInstance();
            // The ambassador IPC descriptor gets the same treatment, with each string constructor
            // parameter set to null.
            builder.RegisterType<MagnetoAmbassadorIpcDescriptor>().As<IMagnetoAmbassadorIpcDescriptor>().WithParameter((pi, ctx) => pi.ParameterType == typeof(string), (pi, ctx) => default(string)).SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Bundle.Wcf.MagnetoAmbassadorClientFactory>().As<AppLaunch.Magneto.Bundle.Wcf.IMagnetoAmbassadorClientFactory>().SingleInstance();

            builder.RegisterType<Synapse.SynapseConfigurationLoader>().As<Synapse.ISynapseConfigurationLoader>().SingleInstance();
            // The multi-machine service provider, interop channel, service and service context are
            // all singletons. Every consumer of these interfaces shares one object per interface.
            builder.RegisterType<Synapse.ServiceProviders.MultiMachineServiceProvider>().As<IMultiMachineServiceProvider>().SingleInstance();
            builder.RegisterType<Synapse.MultiMachine.MultiMachineInteropChannel>().As<Synapse.MultiMachine.IMultiMachineInteropChannel>().SingleInstance();
            builder.RegisterType<Synapse.MultiMachine.MultiMachineInteropService>().As<Synapse.MultiMachine.IMultiMachineInteropService>().SingleInstance();
            builder.RegisterType<Synapse.MultiMachine.MultiMachineInteropServiceContext>().As<IMultiMachineSynapseServiceContext>().SingleInstance();
            // LogArchiveBuilder is per-dependency and ExternallyOwned. Autofac creates a new
            // builder on each resolution but never disposes it, so the code that resolves one owns
            // its disposal.
            builder.RegisterType<LogShipping.LogArchiveBuilder>().As<LogShipping.ILogArchiveBuilder>().ExternallyOwned();

            builder.RegisterType<UserInactivity.UserInactivityService>().As<UserInactivity.IUserInactivityService>().SingleInstance();
            builder.RegisterType<UserInactivity.AppInactivityService>().As<UserInactivity.IAppInactivityService>().SingleInstance();

            // AsImplementedInterfaces registers InactivityNotificator under every interface it
            // implements (Autofac leaves out IDisposable). All of them resolve to one singleton,
            // and a new interface added to the class becomes resolvable without changing this
            // module.
            builder.RegisterType<UserInactivity.InactivityNotificator>()
                .AsImplementedInterfaces().SingleInstance();

            builder.RegisterType<SessionExpiry.WebAppsSessionInvalidationService>()
                .As<SessionExpiry.IWebAppsSessionInvalidationService>().SingleInstance();

            builder.RegisterType<Synapse.ServiceProviders.SamlServiceProvider>().As<ISamlServiceProvider>().SingleInstance();
            builder.RegisterType<Synapse.ServiceProviders.AutopushServiceClientProvider>().As<IAutopushServiceProvider>().SingleInstance();

            // InteropConfigurationLoader is also a Scheduler.IJob, as is
            // InteropAppInstancesRepository below. Resolving IEnumerable<Scheduler.IJob> yields
            // both, each being the same singleton that serves its other interfaces.
            builder.RegisterType<Plexus.InteropConfigurationLoader>().As<Plexus.IInteropConfigurationLoader, Scheduler.IJob>().SingleInstance();
            builder.RegisterType<Plexus.InteropBrokerLauncher>().As<Plexus.IInteropBrokerLauncher>().SingleInstance();
            // Every interface InteropConnectionSettingsProvider implements becomes a service of
            // this one singleton.
            builder.RegisterType<Plexus.InteropConnectionSettingsProvider>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<Plexus.InteropBrokerDirectoryProvider>().As<Plexus.IInteropBrokerDirectoryProvider>().SingleInstance();
            builder.RegisterType<Plexus.InteropAppsConfigGenerator>().As<Plexus.IInteropAppsConfigGenerator>().SingleInstance();
            builder.RegisterType<Plexus.InteropApplicationMap>().As<IInteropApplicationMap>().SingleInstance();
            builder.RegisterType<PreferencesService.PreferencesCacheFactory>().As<PreferencesService.IPreferencesCacheFactory>().SingleInstance();
            builder.RegisterType<AppLaunch.DesktopShell.DesktopShellLayoutService>().As<IToolbarApplicationService, AppLaunch.DesktopShell.IDesktopShellLayoutService>().SingleInstance();
            // Three services map to one object: the interop app instances repository is also run
            // as an application service and as a scheduled job.
            builder.RegisterType<AppLaunch.InteropAppInstancesRepository>().As<IToolbarApplicationService, AppLaunch.IInteropAppInstancesRepository, Scheduler.IJob>().SingleInstance();
            // The Electron runtime cache and its remove service are the same singleton, so
            // removals act on the cache that lookups read.
            builder.RegisterType<AppLaunch.Electron.ElectronRuntimeCache>().As<AppLaunch.Electron.IElectronRuntimeCache, AppLaunch.Electron.IElectronRuntimeRemoveService, IToolbarApplicationService>().SingleInstance();
            // AppLaunchEventReporter and InternalComponentCrashReporter on the next line are
            // registered only as IToolbarApplicationService. They are reachable only as part of
            // that group.
            builder.RegisterType<AppLaunch.LaunchEvents.AppLaunchEventReporter>().As<IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<AppLaunch.InternalComponentCrashReporter>().As<IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<Plexus.InteropApplicationMap>().As<IInteropApplicationMap, IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<Plexus.InteropEventReporter>().As<Plexus.IInteropEventReporter, IToolbarApplicationService>().SingleInstance();
            // As with app launch events, the interop listener and provider interfaces share one
            // instance.
            builder.RegisterType<Plexus.InteropAppLaunchedEventProvider>()
                .As<Plexus.IInteropAppLaunchedEventListener, Plexus.IInteropAppLaunchedEventProvider>().SingleInstance();
            // SecondaryLoginCache is both ISecondaryLoginCache and an application service, one
            // object for both.
            builder.RegisterType<SecondaryLogins.SecondaryLoginCache>().As<SecondaryLogins.ISecondaryLoginCache, IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<SecondaryLogins.SecondaryLoginCounter>().As<SecondaryLogins.ISecondaryLoginCounter>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.SingleInstanceAppWatcher>().As<IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<AppLaunch.ProcessCrashWatcher>().As<IToolbarApplicationService, AppLaunch.IInternalComponentCrashReporter>().SingleInstance();
            builder.RegisterType<RunningApplication.AppTagging.AppInstanceIdsMap>().As<RunningApplication.AppTagging.IAppInstanceIdsMap, IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<AppLaunch.LaunchStateRepository.AppsStateRepository>().As<RunningApplication.AppTagging.IAppStateRepository, IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<RunningApplication.AppTagging.AppTaggingService>().As<RunningApplication.AppTagging.IAppTaggingService, IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<SessionExpiry.CloseRunningWebAppsOnSessionInvalidateService>().As<IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.LaunchStrategy.OrderedAppLaunchManager>().As<AppLaunch.Magneto.Workspaces.LaunchStrategy.IOrderedAppLaunchManager>().SingleInstance();
            // Both queue strategies are registered by their own class rather than an interface, so
            // a consumer must request AreaPriorityByVisibilityStrategy or
            // NonPrioritizedAreaStrategy directly. Each resolves to one shared instance.
            builder.RegisterType<AppLaunch.Magneto.Workspaces.LaunchStrategy.AreaPriorityByVisibilityStrategy>().AsSelf().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.LaunchStrategy.NonPrioritizedAreaStrategy>().AsSelf().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.LaunchStrategy.LaunchQueueStrategyProvider>().As<AppLaunch.Magneto.Workspaces.LaunchStrategy.ILaunchQueueStrategyProvider>().SingleInstance();
            // ToolbarAppRamWatcher serves IProcessRamWatcher and joins the application services,
            // with one instance behind both.
            builder.RegisterType<AppLaunch.ToolbarAppRamWatcher>().As<IToolbarApplicationService, IProcessRamWatcher>().SingleInstance();
            builder.RegisterType<AppLaunch.Magneto.Workspaces.WindowsReporter>().As<AppLaunch.Magneto.Workspaces.IWindowsReporter>().SingleInstance();
            builder.RegisterType<AppLaunch.Web.ElectronEngineVersionProvider>().As<IElectronEngineVersionProvider>().SingleInstance();
            builder.RegisterType<Synapse.ServiceProviders.UserPreferencesServiceProvider>().As<Preferences.IUserPreferencesServiceProvider>().SingleInstance();
            // CompressionService_Win is the ICompressionService implementation, shared as a
            // singleton.
            builder.RegisterType<CompressionService_Win>().As<ICompressionService>().SingleInstance();
            builder.RegisterType<PlexusRegistry>().As<IPlexusRegistry>().SingleInstance();
            builder.RegisterType<Plexus.InteropBrokerDirectoryProvider>().As<Plexus.IInteropBrokerDirectoryProvider>().SingleInstance();

            builder.RegisterType<LayoutService.AppKeyMappingsValidator>().As<LayoutService.IAppKeyMappingsValidator>().SingleInstance();
            builder.RegisterType<SamlExchangeService>().As<ISamlExchangeService>().SingleInstance();
            builder.RegisterType<SessionExpiry.DelayHelper>().As<IDelayHelper>().SingleInstance();

            builder.RegisterType<CorruptedLayoutReporter>().As<ICorruptedLayoutReporter>().SingleInstance();
            // SamlCompletenessWatcher has no other service and is reachable only through the
            // IToolbarApplicationService group.
            builder.RegisterType<SamlCompletenessWatcher>().As<IToolbarApplicationService>().SingleInstance();

            builder.RegisterType<SamlComplementer>().As<ISamlComplementer>().SingleInstance();

            // The base module's Load runs after all of the registrations above. Because Autofac
            // treats the last registration of a service as its default, anything the base class
            // registers for one of these services would take precedence.
            base.Load(builder);
        }
    }

}
