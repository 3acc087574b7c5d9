/*
 * Builds the dependency-injection container for the WebView2 host process.
 * WebView2HostContainerBuilder.Build layers the foundation modules, the out-of-process services
 * module and the shared web-browser module (given the callback address from the service host
 * config), then adds WebView2HostAutofacModule last. That module wires the host's own services,
 * mostly as singletons. Among them is WebView2HostApp, which is also the source of the host
 * settings.
 */
#nullable disable
using Autofac;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Dialogs;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Loggers;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.LightweightPopup;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using System;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.OutProc;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
	internal class WebView2HostAutofacModule : ToolbarAutofacModule
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterType<WebView2HostApp>().SingleInstance();
			// The delegate reads Settings from the singleton app on each resolution, since no
			// lifetime is given. Run assigns that property from the callback, so a resolution
			// before Run has done so returns null.
			builder.Register<WebBrowserHostSettings>(
				(IComponentContext c) => c.Resolve<WebView2HostApp>().Settings).As<WebBrowserHostSettings>();

			// With no lifetime set, each resolution of WebView2Browser yields a new instance.
			builder.RegisterType<WebView2Browser>();
			builder.RegisterType<WebView2BrowserFactory>().As<IWebView2BrowserFactory>().SingleInstance();
			builder.RegisterType<WebAppDetailsProvider>().As<IWebAppDetailsProvider>().SingleInstance();
			builder.RegisterType<DirectLinkHandler>().As<IDirectLinkHandler>().SingleInstance();

			// AsSelf plus SingleInstance means code asking for IWebBrowserService and code asking
			// for the concrete type share one instance.
			builder.RegisterType<WebView2WebBrowserService>().As<IWebBrowserService>().AsSelf().SingleInstance();

			// Register WebView2 dialog services
			builder.RegisterType<WebView2DialogService>()
				.As<IWebView2DialogService>()
				.As<IWebView2DialogResolver>()
				.SingleInstance();

			// Register directories provider
			var commandLineArgs = Environment.GetCommandLineArgs();
			// The TypedParameter matches a constructor parameter of type string[]. It supplies the
			// process's full argument array, whose first element is the executable path.
			builder.RegisterType<WebView2DirectoriesProvider>().AsImplementedInterfaces().SingleInstance().WithParameter(new TypedParameter(commandLineArgs.GetType(), commandLineArgs));

			// Register console loggers
			builder.RegisterType<WebView2ConsoleLogger>().As<IWebView2ConsoleLogger>().SingleInstance();
			builder.RegisterType<ConsoleLoggerRegistry>().As<IConsoleLoggerRegistry>().SingleInstance();
		
			// Register no-op active object registrations
			builder.RegisterType<NoOpObjectsRegistrations>()
				.As<IActiveObjectsInformation>()
				.As<IObjectRegistrations>()
				.SingleInstance();

			// Register WebView2 lightweight popup host
			builder.RegisterType<global::BrariVan.Toolbar.WebBrowsers.WebView2.Host.LightweightPopup.WebView2LightweightPopupHost>().SingleInstance();

			// The host's registrations above are made before the base module's Load runs.
			base.Load(builder);
		}
	}

	internal class WebView2HostContainerBuilder
	{
		private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger<WebView2HostContainerBuilder>();

		/// <summary>
		/// Autofac lets the last registration for a service win. Because WebView2HostAutofacModule
		/// is registered last, its registrations take precedence over earlier modules for any
		/// service they share.
		/// </summary>
		public IContainer Build(OutProcServiceHostConfig serviceHostConfig)
		{
			Log.InfoFormat("Building container");
			ContainerBuilder containerBuilder = new ContainerBuilder();
			
			containerBuilder.RegisterModule(new FoundationAutofacModule_Standard(System.Reflection.Assembly.GetAssembly(typeof(WebView2HostContainerBuilder))));
			containerBuilder.RegisterModule(new FoundationAutofacModule_Framework());
			// The foundation module's location and app-user-model-id providers read the command line:
			// the host's own, as the Toolbar and Lite register theirs.
			containerBuilder.RegisterInstance(new BrariVan.Toolbar.Foundation.Configuration.CommandLineArguments()).As<BrariVan.Toolbar.Foundation.Configuration.ICommandLineArguments>();
			containerBuilder.RegisterModule<OutProcServicesAutofacModule>();

			containerBuilder.RegisterModule(new WebBrowserCommonAutofacModule(serviceHostConfig.CallbackAddress));
			containerBuilder.RegisterModule<WebView2HostAutofacModule>();

			var container = containerBuilder.Build();
			Log.TraceFormat("Done building container");
			return container;
		}
	}
}
