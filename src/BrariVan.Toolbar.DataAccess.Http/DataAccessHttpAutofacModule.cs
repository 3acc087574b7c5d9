/*
 * Registers the HTTP-side data-access components with Autofac: authentication and WebSSO helpers,
 * download infrastructure, parsers and deserializers, and the service clients. Most components are
 * registered explicitly against their service interfaces. A convention scan adds the remaining
 * types whose names end in "ServiceClient". Registrations marked SingleInstance share one object
 * per container; the others get a new instance on every resolve, which is Autofac's default. The
 * base module's Load runs after everything here.
 */
using System.Linq;
using Autofac;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws;
using BrariVan.Toolbar.DataAccess.Http.DownloadService;
using BrariVan.Toolbar.DataAccess.Http.FeatureFlagService;
using BrariVan.Toolbar.DataAccess.Http.GraphQL.AppIcons;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Monitoring;
using BrariVan.Toolbar.DataAccess.Http.MyAppsService;
using BrariVan.Toolbar.DataAccess.Http.MISService;
using BrariVan.Toolbar.DataAccess.Http.MISService.Autopush;
using BrariVan.Toolbar.DataAccess.Http.PackageHashService;
using BrariVan.Toolbar.DataAccess.Http.Serialization;
using BrariVan.Toolbar.DataAccess.Http.SynapseConfigurationService;
using BrariVan.Toolbar.DataAccess.Http.TermsService;
using BrariVan.Toolbar.DataAccess.Http.UserActionsService;
using BrariVan.Toolbar.DataAccess.Http.UserPreferencesService;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;
using BrariVan.Toolbar.DataAccess.Http.WhatsNew;
using BrariVan.Toolbar.DataAccess.Http.WorkspaceService;
using BrariVan.Toolbar.DataAccess.UserActionsService;
using BrariVan.Toolbar.DataAccess.AppIcons;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.DataAccess.Monitoring;
using BrariVan.Toolbar.DataAccess.TermsService;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.DataAccess.WhatsNew;
using BrariVan.Toolbar.DataAccess.WorkspaceService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.DataAccess.Http
{
    /// <summary>
    /// Autofac module to register all components defined within the Data namespace
    /// </summary>
    public class DataAccessHttpAutofacModule : ToolbarAutofacModule
    {
        /// <summary>
        /// Order matters where two registrations expose the same service. Autofac uses the last one
        /// registered as the default, so anything added later, including by base.Load, wins when a
        /// single instance of that service is resolved.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // One updater serves the whole container, so any state it keeps is seen by every
            // consumer.
            builder.RegisterType<CommonCookieUpdater>()
                .As<ICommonCookieUpdater>()
                .SingleInstance();

            // No lifetime is set, so each resolve of IFullSamlProvider builds a new
            // FullSamlProvider.
            builder.RegisterType<FullSamlProvider>()
                .As<IFullSamlProvider>();

            builder.RegisterType<LinkedAccountAuthenticator>()
                   .As<ILinkedAccountAuthenticator>();

            builder.RegisterType<WebSsoResponseParser>()
                   .As<IWebSsoResponseParser>();

            builder.RegisterType<SamlAssertionParser>()
                   .As<ISamlAssertionParser>();

            builder.RegisterType<TransparentAuthenticationStrategy>()
                   .As<ITransparentAuthenticationStrategy>();

            builder.RegisterType<WebSsoCookieAppender>()
                   .As<IWebSsoCookieAppender>()
                   .SingleInstance();

            builder.RegisterType<DownloadRequestInvoker>()
                .As<IDownloadRequestInvoker>()
                .SingleInstance();

            builder.RegisterType<ContentHashChecker>()
                .As<IContentHashChecker>();

            builder.RegisterType<DownloadContentFactory>()
                .As<IDownloadContentFactory>();

            builder.RegisterType<MediaTypeConverter>()
                .As<IConverter<string, MediaType>>();

            // Both interfaces map to the same single instance, so consumers of
            // IUserActionsNotifier and of IPendingActionsListener work with one object.
            builder.RegisterType<UserActionsNotifier>()
                .As<IUserActionsNotifier>()
                .As<IPendingActionsListener>()
                .SingleInstance();

            builder.RegisterType<UserActionsXmlDeserializer>()
                .As<IUserActionsXmlDeserializer>();

            // Convention scan over this part's types. Every type whose name ends in
            // "ServiceClient" is registered unless IsManuallyRegistered excludes it. Each activated
            // instance is also recorded under "Service Clients" in IObjectRegistrations, so
            // resolving one needs IObjectRegistrations registered.
            builder.RegisterTypes(OwnTypes(typeof(DataAccessHttpAutofacModule).Assembly, builder))
                .Where(t => t.Name.EndsWith("ServiceClient"))
                .Where(t => !IsManuallyRegistered(t))
                .AsImplementedInterfaces()
                .OnActivated(a => a.Context
                    .Resolve<IObjectRegistrations>()
                    .Register(a.Instance, "Service Clients"));

            // These explicit registrations carry no OnActivated hook, so this module does not
            // record the instances they create in IObjectRegistrations. Each one is a
            // container-wide single instance.
            builder.RegisterType<MISServiceClient>()
                .As<IMISServiceClient>()
                .SingleInstance();

            // Three interfaces resolve to one shared AutopushAnalyticServiceClient, so any state
            // it holds is visible through all three.
            builder.RegisterType<AutopushAnalyticServiceClient>()
                .As<IAutopushAnalyticServiceClient>()
                .As<IPublicAutopushAnalyticServiceClient>()
                .As<IComprehensiveAutopushAnalyticServiceClient>()
                .SingleInstance();

            builder.RegisterType<WhatsNewServiceClient>()
                .As<IWhatsNewServiceClient>()
                .SingleInstance();

            builder.RegisterType<SnapshotServiceClient>()
                .As<ISnapshotServiceClient>()
                .SingleInstance();

            builder.RegisterType<FeatureFlagServiceClient>()
                .As<IFeatureFlagServiceClient>()
                .SingleInstance();

            builder.RegisterType<PublicFeatureFlagServiceClient>()
                .As<IPublicFeatureFlagServiceClient>()
                .SingleInstance();

            builder.RegisterType<BespokeMISServiceClient>()
                .As<IBespokeMISServiceClient>()
                .SingleInstance();

            builder.RegisterType<WorkspacesServiceClient>()
                .As<IWorkspacesServiceClient>()
                .SingleInstance();

            builder.RegisterType<AppHashServiceClient>()
                .As<IAppHashServiceClient>()
                .SingleInstance();

            builder.RegisterType<MyAppsServiceClient>()
                .As<IMyAppsServiceClient>()
                .SingleInstance();

            // The disk cache is also a single instance, so every consumer in the container reads
            // and writes through one object.
            builder.RegisterType<MyAppsDiskCache>()
                .As<IMyAppsDiskCache>()
                .SingleInstance();

            // AsImplementedInterfaces exposes every interface the validator implements, all backed
            // by one shared instance. Adding an interface to the class therefore adds a service
            // here without changing this line.
            builder.RegisterType<ServerCertificateValidator>()
                .AsImplementedInterfaces()
                .SingleInstance();

            builder.RegisterType<ProxyConnectivityErrorChecker>()
                .As<IProxyConnectivityErrorChecker>();

            builder.RegisterType<JObjectMerger>()
                .As<IJObjectMerger>();

            builder.RegisterType<PreferenceUpdateBuilder>()
                .As<IPreferenceUpdateBuilder>();

            builder.RegisterType<SynapseConfigurationXmlDeserializer>()
                .As<ISynapseConfigurationXmlDeserializer>();

            builder.RegisterType<CtSessionCookieGetter>()
                .As<ICtSessionCookieGetter>();

            builder.RegisterType<TermsLocalStorage>()
                .As<ITermsLocalStorage>();

            builder.RegisterType<AppIconsServiceClient>()
                .As<IAppIconsServiceClient>()
                .SingleInstance();

            builder.RegisterType<PreferencesServiceClientFactory>()
                .As<IPreferencesServiceClientFactory>()
                .SingleInstance();

            builder.RegisterType<PreferencesCacheRepositoryFactory>()
                .As<IPreferencesCacheRepositoryFactory>()
                .SingleInstance();

            builder.RegisterType<SystemUtilizationPublisher>()
                .As<ISystemUtilizationPublisher>()
                .SingleInstance();

            builder.RegisterType<NopWebSsoSamlService>()
                .As<IWebSsoSamlService>()
                .SingleInstance();

            builder.RegisterType<SamlExchangeServiceClient>()
                .As<ISamlExchangeServiceClient>()
                .SingleInstance();

            builder.RegisterType<IdentityProviderServiceClient>()
                .As<IIdentityProviderServiceClient>()
                .SingleInstance();

            // Runs after every registration above, so any base-module registrations for the same
            // services become the defaults.
            base.Load(builder);
        }
    }
}
