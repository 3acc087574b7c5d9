/*
 * Registers the toolbar's startup and post-startup steps with Autofac. Each step goes in under its
 * step interface and is tagged with an integer ExecutionOrder carried as StartupStepMetaData. Load
 * calls one of two generic helpers per step. The helpers differ only in the service interface, so
 * startup steps resolve as IStartupStep and post-startup steps as IPostStartupStep. Nothing here
 * runs or sorts the steps: the numbers only travel as metadata for whatever consumes the
 * registrations. The calls in Load are written in ascending order of those numbers.
 */
using Autofac;
using Autofac.Builder;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps;
using BrariVan.Toolbar.Foundation.UI.Startup;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService
{
    public class StartupStepRegistrationModule : Module
    {
        /// <summary>
        /// Several steps share a number, so this module alone does not fix their relative order.
        /// Among startup steps the shared numbers are 40, 70, 106, 120, 130, 150 and 160, and among
        /// post-startup steps they are 0, 10 and 30. Gaps between numbers leave room to place a new
        /// step between two existing ones without renumbering.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            RegisterStartupStep<HookUnhandledExceptionStep>(builder, 10);
            RegisterStartupStep<LogStartupStep>(builder, 20);
            RegisterStartupStep<CaptureEnvironmentVariablesStep>(builder, 40);
            RegisterStartupStep<InitialiseApplicationServicesStep>(builder, 40);
            RegisterStartupStep<InitializeCurrentLocationStep>(builder, 50);
            RegisterStartupStep<PropagateStartupContextStep>(builder, 52);
            RegisterStartupStep<InitializePublicFeatureFlagsStep>(builder, 55);
            RegisterStartupStep<PerformMigrationsStep>(builder, 60);
            RegisterStartupStep<LoadTrustedCertificatesStep>(builder, 70);
            RegisterStartupStep<ApplyDebugCookies>(builder, 70);
            RegisterStartupStep<InitializeMagnetoAutomationPluginStep>(builder, 75);

            RegisterStartupStep<InitializeConnectivityAndCheckForUpdate>(builder, 80);
            RegisterStartupStep<LoadLocalConfigurationStep>(builder, 90);
            RegisterStartupStep<PerformUpdateStep>(builder, 100);
            RegisterStartupStep<CheckOSVersionStep>(builder, 101);
            RegisterStartupStep<CheckNetVersionStep>(builder, 102);
            RegisterStartupStep<CheckWebView2RuntimeInstalledStep>(builder, 106);
            RegisterStartupStep<ProbeAuthSystemAvailabilityStep>(builder, 106);
            // AuthenticationStep at 110 sits between two groups: the update, OS, .NET, WebView2
            // and auth-probe steps numbered up to 106, and the preference, layout and app loading
            // steps numbered from 120.
            RegisterStartupStep<AuthenticationStep>(builder, 110);
            RegisterStartupStep<LoadPreferencesStep>(builder, 120);
            RegisterStartupStep<LoadPersonalFeatureFlagStep>(builder, 120);
            RegisterStartupStep<LoadLayoutsStep>(builder, 122);
            RegisterStartupStep<InitializeLayoutRepositoryStep>(builder, 123);
            RegisterStartupStep<WebAppCacheStartupStep>(builder, 130);
            RegisterStartupStep<CleanupFileSystemStep>(builder, 130);
            RegisterStartupStep<LoadAppsStep>(builder, 140);
            RegisterStartupStep<ComplementSamlStep>(builder, 145);
            RegisterStartupStep<InitializeSynapseStep>(builder, 150);
            RegisterStartupStep<PerformAfterAuthMigrationsStep>(builder, 150);
            RegisterStartupStep<LoadTermsToAcceptStep>(builder, 150);
            RegisterStartupStep<InstalledPackageCleanupStep>(builder, 150);
            RegisterStartupStep<CheckGeneralTermsStep>(builder, 160);
            RegisterStartupStep<InitializeAppIconFileCacheStep>(builder, 160);
            RegisterStartupStep<InitializePlexusInteropStep>(builder, 170);
            RegisterStartupStep<InitializeBrowserProxyStep>(builder, 175);
            RegisterStartupStep<CheckLastExitStatusStep>(builder, 190);
            RegisterStartupStep<StartListeningRunningAppStatesStep>(builder, 200);
            RegisterStartupStep<InitializeMainUIStep>(builder, 210);
            RegisterStartupStep<InitializeDesktopShellStep>(builder, 220);
            RegisterStartupStep<SendStartupDurationMisEvent>(builder, 230);

            // Post-startup steps register under IPostStartupStep, so their ExecutionOrder values
            // form a separate scale that starts again at 0 and does not interleave with the
            // startup numbers above.
            RegisterPostStartupStep<ShowMainUIStep>(builder, 0);
            RegisterPostStartupStep<InitializePandoraRibbonStep>(builder, 0);
            RegisterPostStartupStep<UriHandlerRegistrationStep>(builder, 0);
            RegisterPostStartupStep<UpdateWebEnginesResourcesStep>(builder, 0);
            RegisterPostStartupStep<ScheduleCutOffStep>(builder, 3);
            RegisterPostStartupStep<LaunchAppsStep>(builder, 5);
            RegisterPostStartupStep<CaptureSystemSpecIntoMisStep>(builder, 10);
            RegisterPostStartupStep<PrefetchWebSSOCookiesStep>(builder, 10);
            RegisterPostStartupStep<StartChatStep>(builder, 10);
            RegisterPostStartupStep<DisplayToolbarUpdateNotificationStep>(builder, 10);
            RegisterPostStartupStep<LaunchAlertsNotifierStep>(builder, 20);
            RegisterPostStartupStep<BackgroundElectronCacheUpdateStep>(builder, 25);
            RegisterPostStartupStep<CheckIpcStep>(builder, 30);
            RegisterPostStartupStep<LaunchToolbarHelperStep>(builder, 30);
            RegisterPostStartupStep<UpdateWebSsoLessApplicationsStep>(builder, 30);
            RegisterPostStartupStep<ToolbarSessionAnalyzeStep>(builder, 40);
            RegisterPostStartupStep<CleanUpMagnetoScreenshotsDirectory>(builder, 50);
        }

        /// <summary>
        /// Registers T as a concrete type exposed only as IStartupStep, so this registration cannot
        /// be resolved as T itself. No lifetime is specified, so Autofac's default of a new
        /// instance per dependency applies. The generic constraint rejects at compile time any type
        /// that does not implement IStartupStep.
        /// </summary>
        private void RegisterStartupStep<T>(ContainerBuilder builder, int executionOrder)
            where T : IStartupStep
        {
            builder
                .RegisterType(typeof(T))
                .As<IStartupStep>()
                .WithMetadata<StartupStepMetaData>(configuration =>
                    {
                        // Sets the ExecutionOrder property on the StartupStepMetaData view of this
                        // registration. Registering the same step twice would produce two separate
                        // registrations, each with its own number.
                        configuration.For(data => data.ExecutionOrder, executionOrder);
                    });
        }

        /// <summary>
        /// Mirror of RegisterStartupStep for IPostStartupStep, attaching the same
        /// StartupStepMetaData type so both kinds of step carry their order under the same property
        /// name.
        /// </summary>
        private void RegisterPostStartupStep<T>(ContainerBuilder builder, int executionOrder)
            where T : IPostStartupStep
        {
            builder
                .RegisterType(typeof(T))
                .As<IPostStartupStep>()
                .WithMetadata<StartupStepMetaData>(configuration =>
                    {
                        configuration.For(data => data.ExecutionOrder, executionOrder);
                    });
        }
    }
}
