/*
 * Entry point and lifetime of the WebView2 host process. The static constructor first picks the
 * log directory from an "abprof.log_dir=" argument and publishes the log file path as an
 * environment variable before the logger is created. Main hooks the global failure and session
 * events, builds the container and resolves the singleton app. Run then fetches settings from the
 * main process, opens the out-of-process service host and pumps the WPF dispatcher. When that loop
 * ends, everything is disposed and the process exits with code 0.
 */
#nullable disable
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.OutProc;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Win32;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
	internal class WebView2HostApp
	{
		private const string DefaultLogDirectory = @"..\Logs\Toolbar\WebView2";
		private const string LogParameter = "abprof.log_dir=";
		private static readonly ILog Log;

		/// <summary>
		/// Static because it is parsed in Main before the app instance exists. Run reads it later
		/// to open the service host.
		/// </summary>
		private static OutProcServiceHostConfig _serviceHostConfig;
		private readonly IWebBrowserHostCallbackAdaptor _callback;
		private readonly IWebBrowserService _webBrowserService;
		private readonly IWebBrowserEventsListenerFactory _webBrowserEventsListenerFactory;
		private readonly IOutProcServiceHostFactory _outProcServiceHostFactory;

		/// <summary>
		/// Null when the injected service is not the WebView2 implementation, which is why the
		/// lock-state handler uses ?. on it.
		/// </summary>
		private WebView2WebBrowserService _webView2WebBrowserService;
		private static IContainer _container;
		private static WebView2HostApp _app;
		public WebBrowserHostSettings Settings { get; private set; }
		public static string WebView2LogDirectory { get; internal set; }

		/// <summary>
		/// Runs before Main, since Main is a static member of this class. Log is therefore already
		/// assigned when Main's first line logs.
		/// </summary>
		static WebView2HostApp()
		{
			Process currentProcess = Process.GetCurrentProcess();
			log4net.GlobalContext.Properties["pid"] = currentProcess.Id;

			// The first argument with the prefix wins. For example, "abprof.log_dir=C:\L" yields
			// "C:\L" and a log path of "C:\L\WebView2.log". Without such an argument, the relative
			// default resolves against the current directory.
			string logDirectory = Environment.GetCommandLineArgs()
				.Where(x => x.StartsWith(LogParameter)).Select(x => x.Substring(LogParameter.Length)).FirstOrDefault()
				?? DefaultLogDirectory;

			WebView2LogDirectory = logDirectory;
			string logFileName = "WebView2.log";
			string logFilePath = Path.Combine(logDirectory, logFileName);
			Environment.SetEnvironmentVariable("WebView2HostLogFilePath", logFilePath);
			// The logger is obtained only after the pid property and the environment variable are
			// set.
			Log = LogManager.GetLogger<WebView2HostApp>();
		}

		public WebView2HostApp(IWebBrowserHostCallbackAdaptor callback, IWebBrowserService webBrowserService, IWebBrowserEventsListenerFactory webBrowserEventsListenerFactory, IOutProcServiceHostFactory outProcServiceHostFactory)
		{
			_callback = callback;
			_webBrowserService = webBrowserService;
			_webBrowserEventsListenerFactory = webBrowserEventsListenerFactory;
			_outProcServiceHostFactory = outProcServiceHostFactory;
			_webView2WebBrowserService = webBrowserService as WebView2WebBrowserService;
		}

		[STAThread]
		private static void Main(string[] args)
		{
			AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
			TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
			// The dispatcher hook applies to this thread's dispatcher, which is the one Run later
			// pumps.
			Dispatcher.CurrentDispatcher.UnhandledException += OnUnhandledDispatcherException;
			SystemEvents.SessionEnding += OnSystemSessionEnding;
			SystemEvents.SessionEnded += OnSystemSessionEnded;

			log4net.GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
			Log.Info("Starting WebView2 host process with args: " + string.Join(" ", args));
			_serviceHostConfig = OutProcServiceHostConfig.FromCommandLineArgs(args);

			var containerBuilder = new WebView2HostContainerBuilder();
			_container = containerBuilder.Build(_serviceHostConfig);

			// This is the same singleton that the WebBrowserHostSettings registration reads
			// Settings from.
			_app = _container.Resolve<WebView2HostApp>();

			PermissionInformationProvider.GetProcessPermissions().ContinueWith((Task<ProcessPermissionDescriptor> descriptorTask) =>
			{
				Log.Info(string.Format("Process permission descriptor: {0}", descriptorTask.Result));
			}, TaskScheduler.Default).IgnoreAwait();

			// Blocks for the life of the process: Run ends with Environment.Exit, so Main never
			// returns normally.
			_app.Run();
		}

		private void Run()
		{
			Log.InfoFormat("Getting and applying settings from the main process");
			// Must come before anything resolves WebBrowserHostSettings, which returns this
			// property.
			Settings = _callback.GetHostSettings();
			Log.InfoFormat("Initializing WebView2 service host");

			using (var sessionLockMonitor = new SessionLockMonitor())
			{
				// Wire up session lock state updates to the WebView2 browser service
				sessionLockMonitor.SessionLockStateChanged += isLocked =>
				{
					_webView2WebBrowserService?.NotifySessionLockStateChanged(isLocked);
				};
				sessionLockMonitor.Start();

				// The service host is opened only after settings are fetched. It is disposed after
				// the message loop exits, inside the session monitor's disposal.
				using (_outProcServiceHostFactory.Open(_serviceHostConfig, _webBrowserService))
				{
					Log.InfoFormat("Successfully initialized WebView2 service host");
					new SubProcessInitializeMarker().MarkAsInitialized();

					using (_webBrowserEventsListenerFactory.CreateListener(ClickEventDispatcherHookObservableFactory.CreateClickEventObservable()))
					{
						// BeginInvoke queues the call, so it executes on this thread once
						// Dispatcher.Run starts pumping.
						Dispatcher.CurrentDispatcher.BeginInvoke(new Action(ThreadContext.CaptureAndNameAsMain));
						// Blocks until the dispatcher shuts down. Only then are the listener,
						// service host and monitor disposed in reverse order.
						Dispatcher.Run();
					}

					Log.InfoFormat("Dispatcher message loop exited");
				}
			}

			Log.InfoFormat("Invoking Environment.Exit(0)");
			Environment.Exit(0);
		}

		private static void OnProcessExit(object sender, EventArgs e)
		{
			Log.InfoFormat("Process exiting...");
		}

		private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			// Marking the exception observed stops the runtime from escalating it. Handle then
			// logs each inner exception of the flattened aggregate and returns true for all, so
			// nothing is rethrown.
			e.SetObserved();

			e.Exception.Flatten().Handle(ex =>
			{
				Log.ErrorFormat("Unobserved task exception in WebView2 host process", ex);
				return true;
			});
		}

		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Log.FatalFormat("Unhandled exception in WebView2 host process (IsTerminating={0})",
				e.ExceptionObject as Exception, e.IsTerminating);

			// Exits with code 1 after logging, whatever IsTerminating was.
			Environment.Exit(1);
		}

		private static void OnUnhandledDispatcherException(object sender, DispatcherUnhandledExceptionEventArgs args)
		{
			Log.InfoFormat("Unhandled exception in WebView2 host main thread", args.Exception);
			// Setting Handled keeps the dispatcher loop running, so a main-thread exception is
			// logged rather than ending Run.
			args.Handled = true;
		}

		private static void OnSystemSessionEnding(object sender, SessionEndingEventArgs e)
		{
			Log.InfoFormat("Session ending event with '{0}' reason", e.Reason);
		}

		private static void OnSystemSessionEnded(object sender, SessionEndedEventArgs e)
		{
			Log.InfoFormat("Session ended event with '{0}' reason", e.Reason);
		}
	}
}
