// ReSharper disable ReturnValueOfPureMethodIsNotUsed

using System;
using System.Reflection;
using Autofac;
using Common.Logging;
using BrariVan.Magneto.Automation.Contracts.Models;
using BrariVan.Magneto.Automation.Contracts.Services;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.Http;
using BrariVan.Toolbar.DataAccess.Wcf;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Model.Synapse;
using BrariVan.Toolbar.Foundation.OutProc;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.IpcChecker;
using BrariVan.Toolbar.Login.Core;
using BrariVan.Toolbar.Login.UI;
using BrariVan.Toolbar.Model;
using BrariVan.Toolbar.Synapse;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;
using BrariVan.Toolbar.WebApps;
using BrariVan.Toolbar.WebApps.UI;

namespace BrariVan.Toolbar.UI
{
	/// <summary>
	/// Assembles the toolbar's Autofac container from a fixed list of modules plus optional
	/// caller-supplied registrations.
	/// </summary>
	public class ToolbarContainerBuilder
	{
		private static readonly ILog Log = LogManager.GetLogger<ToolbarContainerBuilder>();

		/// <summary>
		/// The last two parameters are optional; when either is null, that step is skipped.
		/// </summary>
		public IContainer BuildContainer(
			IApplication application,
			IApplicationDebug applicationDebug,
			ToolbarContext toolbarContext,
			PerfMonitor startupPerfMonitor,
			Assembly entryAssembly,
			IMigrationsProvider migrationsProvider,
			ICommandLineArguments commandLineArguments,
			Action<ContainerBuilder> additionalRegistrations = null,
			Action<IContainer> containerBuiltHook = null
		)
		{
			var containerBuilder = new ContainerBuilder();
			// The factory runs on first resolve, not here, so ICommandLineArguments and the
			// directories provider only need to be registered by the time Build completes. Because
			// of SingleInstance, the settings are computed once.
			containerBuilder.Register(innerContainer =>
					{
						var commandLineArgs = innerContainer.Resolve<ICommandLineArguments>();
						var toolbarIndependentDirectoriesProvider = innerContainer.Resolve<IToolbarDirectoriesProvider>();

						return new SynapseSettings(
							commandLineArgs.EnableSynapse,
							commandLineArgs.UseSynapseEventSource,
							commandLineArgs.SynapseEndpoint,
							commandLineArgs.SynapseDefaultActionTimeout,
							toolbarIndependentDirectoriesProvider.SynapseMetadataDirectory
						);
					}
				)
				.As<ISynapseSettings>()
				.SingleInstance();
			// Registered under its concrete type, so consumers must depend on
			// MagnetoAutomationSettings itself rather than on an interface.
			containerBuilder.Register(
					innerContainer =>
					{
						var commandLineArgs = innerContainer.Resolve<ICommandLineArguments>();

						return new MagnetoAutomationSettings(
							commandLineArgs.EnableMagnetoAutomation,
							commandLineArgs.MagnetoAutomationPort
						);
					}
				)
				.AsSelf()
				.SingleInstance();
			containerBuilder.RegisterType<MagnetoAutomationWarmUpService>().As<IMagnetoAutomationWarmUpService>().SingleInstance();
			// The caller's object is handed out on every resolve; the factories above depend on
			// this registration.
			containerBuilder.RegisterInstance(commandLineArguments).As<ICommandLineArguments>();
			containerBuilder.RegisterModule(new Toolbar.Model.ModelAutofacModule());
			// OverrideJobTimer is read now, at registration time, unlike the values the factory
			// registrations read at resolve time.
			containerBuilder.RegisterModule(new FoundationAutofacModule_Standard(entryAssembly, toolbarContext, commandLineArguments.OverrideJobTimer));
			containerBuilder.RegisterModule(new FoundationAutofacModule_Framework());
			containerBuilder.RegisterModule<SynapseAutofacModule>();
			containerBuilder.RegisterModule<DataAccessAutofacModule>();
			containerBuilder.RegisterModule<DataAccessHttpAutofacModule>();
			containerBuilder.RegisterModule<DataAccessWcfAutofacModule>();
			containerBuilder.RegisterModule<DataAccessServiceBoundariesAutofacModule>();
			containerBuilder.RegisterModule(new OutProcServicesAutofacModule());
			containerBuilder.RegisterModule(new FoundationModelAutofacModule());
			containerBuilder.RegisterModule(new FoundationInternetExplorerAutofacModule());
			containerBuilder.RegisterModule(new ToolbarUIFoundationAutofacModule(application, applicationDebug));
			containerBuilder.RegisterModule(new UIAutofacModule(migrationsProvider));
			containerBuilder.RegisterModule(new WebAppsAutofacModule());
			containerBuilder.RegisterModule(new WebAppsUIAutofacModule());
			containerBuilder.RegisterModule(new PlexusBrokerAutofacModule());
			containerBuilder.RegisterModule(new IpcCheckersAutofacModule());
			containerBuilder.RegisterModule<LoginCoreAutofacModule>();
			containerBuilder.RegisterModule<LoginUiAutofacModule>();
			// One shared NoOpObjectsRegistrations instance answers requests for both interfaces.
			containerBuilder.RegisterType<NoOpObjectsRegistrations>().As<IActiveObjectsInformation>().As<IObjectRegistrations>().SingleInstance();
			// Without SingleInstance, Autofac's default gives a new ApplicationStartup on each
			// resolve.
			containerBuilder.RegisterType<ApplicationStartup>().As<IApplicationStartup>();

			// Runs after every built-in registration, so, because Autofac lets the last
			// registration of a service win by default, the caller can replace any default above.
			additionalRegistrations?.Invoke(containerBuilder);

			// Marks the end of the registration phase; the next step recorded covers building plus
			// the hook.
			startupPerfMonitor.RecordStep("Container Registration");

			var container = containerBuilder.Build();
			// The hook runs before the "Building Container" step is recorded, so its time counts
			// toward that step.
			containerBuiltHook?.Invoke(container);

			startupPerfMonitor.RecordStep("Building Container");

			// The caller owns the returned container and is responsible for disposing it.
			return container;
		}
	}
}
