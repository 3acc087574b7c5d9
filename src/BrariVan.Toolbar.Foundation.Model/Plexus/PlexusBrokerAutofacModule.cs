/*
 * Registers the Plexus broker pieces with Autofac: the bridge controller, client provider,
 * lifecycle listener, the broker launcher with its feature and config providers, layout providers,
 * and the toolbar, launcher and window-manager service implementations that the broker calls into.
 * Load maps each concrete type to its interface and makes most of them singletons, so their
 * constructor dependencies are shared. Autofac builds an object only when it is first resolved, so
 * the order of registrations does not have to follow the dependency graph. Order matters only
 * where one interface gets several types, as IToolbarApplicationService does here, because a
 * single resolve returns the last one registered.
 */
using Autofac;
using BrariVan.Toolbar.Foundation.Model.Plexus.ClientFactory;
using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
using BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarLauncherServices;
using BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi;
using BrariVan.Toolbar.Foundation.Model.Plexus.MagnetoWindowManagerServices;
using static Generated.BrariVan.ToolbarClient;
using static Generated.BrariVan.ToolbarLauncherClient;
using static Generated.BrariVan.MagnetoWindowManagerClient;
using BrariVan.Toolbar.Plexus;
// The generated clients' nested impl classes share these names; the registrations mean the toolbar's own.
using AppLaunchServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.AppLaunchServiceImpl;
using PreferenceServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.PreferenceServiceImpl;
using AuthServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.AuthServiceImpl;
using WorkspaceServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.WorkspaceServiceImpl;
using PopupServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.PopupServiceImpl;
using EntitlementServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.EntitlementServiceImpl;
using AppManagementServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.AppManagementServiceImpl;
using SecondaryLoginServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.SecondaryLoginServiceImpl;
using WebAppAuthenticationServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.WebAppAuthenticationServiceImpl;
using DebuggingServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.DebuggingServiceImpl;
using UtilitiesServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.UtilitiesServiceImpl;
using AnalyticServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.AnalyticServiceImpl;
using CitrixServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi.CitrixServiceImpl;
using MagnetoLaunchServiceImpl = BrariVan.Toolbar.Foundation.Model.Plexus.MagnetoWindowManagerServices.MagnetoLaunchServiceImpl;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    // Registers by hand and scans nothing, so 093's model module's scan keeps this namespace.
    [ManualRegistration]
    public class PlexusBrokerAutofacModule : ToolbarAutofacModule
    {
        /// <summary>
        /// Autofac calls this once, when the module is added to the container builder. A type
        /// registered here without its constructor dependencies registered somewhere fails only
        /// when it is first resolved, not at this point.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // Almost everything here is a single instance, so services that the broker calls into
            // keep their state for the whole toolbar session.
            builder.RegisterType<BridgeController>().As<IBridgeController>().SingleInstance();
            // AsImplementedInterfaces exposes the one ClientProvider instance under every
            // interface the class implements, so all of those interfaces share its state.
            builder.RegisterType<ClientProvider>().AsImplementedInterfaces().SingleInstance();

            builder.RegisterType<SynapseBridge1ActionHost>().As<ISynapseBridge1ActionHost>().SingleInstance();
            // One singleton serves both interfaces, so the lifecycle listener and the event stream
            // provider share the same state.
            builder.RegisterType<InteropLifecycleEventListener>()
                .As<IInteropLifecycleEventListener>()
                .As<IPlexusAppLifecycleEventStreamProvider>()
                .SingleInstance();

            // The launcher receives the singleton config provider, so every launch reads the same
            // cached environment dictionary. This is why Launch copies that dictionary before
            // adding the launcher id.
            builder.RegisterType<PlexusBrokerLauncher>().As<IPlexusBrokerLauncher>().SingleInstance();

            // Unlike the other registrations this factory is not a single instance, so each
            // resolve creates a new one.
            builder.RegisterType<ClientRepositoryFactory>().As<IClientRepositoryFactory>();
            // Both client factories are shared singletons, in contrast to the repository factory
            // registered just above.
            builder.RegisterType<MagnetoWindowManagerClientFactory>().As<IMagnetoWindowManagerClientFactory>().SingleInstance();
            builder.RegisterType<ToolbarClientFactory>().As<IToolbarClientFactory>().SingleInstance();
            
            
            // As a singleton, its lazily computed BrokerFeatures value is worked out once per
            // toolbar session. ForceTls12 is still read fresh on each call.
            builder.RegisterType<PlexusBrokerFeaturesProvider>().As<IPlexusBrokerFeaturesProvider>().SingleInstance();
            // As a singleton, its certificate download and password request run at most once per
            // session, on the first read of EnvironmentVariablesForPlexusBroker. Because Lazy
            // caches a failure, a failed first download makes every later broker launch fail in
            // the same way.
            builder.RegisterType<PlexusBrokerConfigProvider>().As<IPlexusBrokerConfigProvider>().SingleInstance();
            builder.RegisterType<AppLaunchRibbonServiceAdapter>().As<IAppLaunchRibbonServiceAdapter>().SingleInstance();
            builder.RegisterType<PlexusClientDisconnectedEventReporter>().As<IPlexusClientDisconnectedEventReporter>().SingleInstance();

            builder.RegisterType<PerWindowLayoutConvertor>().As<IPerWindowLayoutConverter>().SingleInstance();
            // Also exposed as a toolbar application service, so it is picked up wherever those
            // services are resolved as a group.
            builder.RegisterType<WholePerWindowLayoutProvider>().As<IWholePerWindowLayoutProvider>().As<IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<PlexusPerWindowLayoutProvider>().As<IPlexusPerWindowLayoutProvider>().SingleInstance();

            // Toolbar Services
            builder.RegisterType<AppLaunchServiceImpl>().As<IAppLaunchServiceImpl>().SingleInstance();
            // These names resolve through the aliases at the top of the file to the
            // ToolbarPlexusApi types, while the interfaces come from the generated ToolbarClient.
            builder.RegisterType<PreferenceServiceImpl>().As<IPreferenceServiceImpl>().SingleInstance();
            builder.RegisterType<AuthServiceImpl>().As<IAuthServiceImpl>().SingleInstance();
            builder.RegisterType<WorkspaceServiceImpl>().As<IWorkspaceServiceImpl>().SingleInstance();
            builder.RegisterType<PopupServiceImpl>().As<IPopupServiceImpl>().SingleInstance();
            builder.RegisterType<EntitlementServiceImpl>().As<IEntitlementServiceImpl>().SingleInstance();
            builder.RegisterType<AppManagementServiceImpl>().As<IAppManagementServiceImpl>().SingleInstance();
            builder.RegisterType<SecondaryLoginServiceImpl>().As<ISecondaryLoginServiceImpl>().SingleInstance();
            builder.RegisterType<WebAppAuthenticationServiceImpl>().As<IWebAppAuthenticationServiceImpl>().SingleInstance();
            builder.RegisterType<ToolbarUiFeedbackServiceImpl>().As<IToolbarUIFeedbackServiceImpl>().SingleInstance();
            // This type and the feedback service above have no alias, so their names resolve by
            // ordinary lookup among the imported namespaces.
            builder.RegisterType<PlexusAppTaggingServiceImpl>().As<IAppTaggingServiceImpl>().SingleInstance();
            builder.RegisterType<DebuggingServiceImpl>().As<IDebuggingServiceImpl>().SingleInstance();
            builder.RegisterType<UtilitiesServiceImpl>().As<IUtilitiesServiceImpl>().SingleInstance();
            // Registered only as a toolbar application service, so it is reachable only through
            // that interface.
            builder.RegisterType<PlexusShutdownNotificationsService>().As<IToolbarApplicationService>().SingleInstance();
            builder.RegisterType<AnalyticServiceImpl>().As<IAnalyticServiceImpl>().SingleInstance();

            // LAuncher Services
            builder.RegisterType<AppLauncherServiceImpl>().As<IAppLauncherServiceImpl>().SingleInstance();

            // WindowManager Services
            builder.RegisterType<MagnetoLaunchServiceImpl>().As<IMagnetoLaunchServiceImpl>().SingleInstance();

            // CitrixServiceImpl also goes through an alias, so it is the ToolbarPlexusApi type and
            // not a generated nested class with the same name.
            builder.RegisterType<CitrixServiceImpl>().As<ICitrixServiceImpl>().SingleInstance();
            builder.RegisterType<PandoraServiceAdapter>().As<IPandoraServiceAdapter>().SingleInstance();
            builder.RegisterType<HelpServiceAdapter>().As<IHelpServiceAdapter>().SingleInstance();


            // Alerts Service
            builder.RegisterType<AlertsInteropSubscription>().As<IAlertsInteropSubscription>().SingleInstance();

            builder.RegisterType<PlexusIdRegistrator>().As<IPlexusIdRegistrator>().SingleInstance();
        }
    }
}
