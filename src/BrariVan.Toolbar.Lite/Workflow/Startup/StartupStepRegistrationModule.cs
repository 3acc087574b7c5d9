/*
 * Registers each lite startup step with Autofac as an IStartUpStep and attaches an ExecutionOrder
 * value to it as metadata. The startup workflow can read that value to order the steps. It also
 * registers the automation settings and warm-up service as single instances. Steps that share a
 * value, such as the three at 50 or the two at 130, get no relative order from these numbers. Gaps
 * between the values leave room to insert new steps without renumbering.
 */
using Autofac;
using BrariVan.Magneto.Automation.Contracts;
using BrariVan.Magneto.Automation.Contracts.Models;
using BrariVan.Magneto.Automation.Contracts.Services;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.UI.Startup;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps;

namespace BrariVan.Toolbar.Lite.Workflow.Startup
{
    /// <summary>
    /// Registration of startup step plugins.
    /// </summary>
    public class StartupStepRegistrationModule : Module
    {
        /// <summary>
        /// Override to add registrations to the container.
        /// </summary>
        /// <param name="builder">The builder through which components can be
        /// registered.</param>
        protected override void Load(ContainerBuilder builder)
        {
            #region Lite Startup Steps

            RegisterStartupStep<ReadInputParametersStep>(builder, 10);
            RegisterStartupStep<LoadTrustedCertificatesStep>(builder, 20);
            RegisterStartupStep<LoadLocalConfigurationStep>(builder, 30);
            RegisterStartupStep<InitializeServicesStep>(builder, 40);
            RegisterStartupStep<RunningApplicationsMonitoringStep>(builder, 50);
            // Shares 50 with the steps around it, so its place relative to them is not set by this
            // number.
            RegisterStartupStep<ParentProcessMonitoringStep>(builder, 50);
            RegisterStartupStep<LoadPreferencesStep>(builder, 50);
            RegisterStartupStep<LoadLayoutsStep>(builder, 52);

            // The feature flag step at 55 falls between layouts at 52 and the web app cache at 60.
            RegisterStartupStep<LoadFeatureFlagStep>(builder, 55);

            RegisterStartupStep<WebAppCacheStartupStep>(builder, 60);
            RegisterStartupStep<InitializeApplicationServicesStep>(builder, 70);
            RegisterStartupStep<UpdateWebEngineResourcesStep>(builder, 75);
            RegisterStartupStep<LoadAppsStep>(builder, 80);
            RegisterStartupStep<InitializeAppIconFileCacheStep>(builder, 85);
            
            RegisterStartupStep<InitializeSynapseLiteStep>(builder, 90);
            RegisterStartupStep<InitializePlexusInteropLiteStep>(builder, 100);
            RegisterStartupStep<InitializeBrowserProxyLiteStep>(builder, 110);
            RegisterStartupStep<InitializeMagnetoLiteAutomationPluginStep>(builder, 120);
            RegisterStartupStep<InstalledPackagesCleanupStep>(builder, 130);
            // Shares 130 with the cleanup step above.
            RegisterStartupStep<LoadTermsToAcceptStep>(builder, 130);
            RegisterStartupStep<CheckGeneralTermsStep>(builder, 140);
            RegisterStartupStep<InitializeDesktopShellStep>(builder, 150);
            RegisterStartupStep<LaunchDesktopServicesStep>(builder, 160);
            RegisterStartupStep<InitializeRibbonAvailabilityStatus>(builder, 170);
            RegisterStartupStep<InitializeSecondaryLoginMagnetoMarker>(builder, 180);

            // Magneto Automation
            builder.Register(innerContainer => new MagnetoAutomationSettings(innerContainer.Resolve<ICommandLineArguments>().EnableMagnetoAutomation))
                   .AsSelf()
                   .SingleInstance();

                   builder.RegisterType<MagnetoAutomationWarmUpService>()
                   .As<IMagnetoAutomationWarmUpService>()
                   .SingleInstance();
            #endregion
        }

        /// <summary>
        /// The constraint makes a type that does not implement IStartUpStep fail at compile time.
        /// Each step is exposed only as IStartUpStep, not as its own type. For example,
        /// ReadInputParametersStep is registered with ExecutionOrder 10 in its metadata.
        /// </summary>
        private void RegisterStartupStep<T>(ContainerBuilder builder, int executionOrder) where T : IStartUpStep
        {
            builder.RegisterType(typeof(T))
                .As<IStartUpStep>()
                .WithMetadata<StartupStepMetaData>(configuration =>
                {
                    configuration.For(data => data.ExecutionOrder, executionOrder);
                });
        }
    }
}
