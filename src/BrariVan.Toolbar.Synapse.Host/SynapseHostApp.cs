/*
 * Runs the Synapse host process. The static constructor sets the log pid property and the
 * SynapseLogDirectory environment variable before creating the logger. Main hooks session, exit
 * and exception events, then Run builds the Autofac container and blocks. Meanwhile
 * RunSynapseServer, on the thread pool, starts the server, keeps it open until _shutdownEvent
 * completes, then ends the process with Environment.Exit. PrepareToShutdown and FlushEvents,
 * reached through the interfaces this instance registers itself under, flush analytics and stop
 * the messaging server.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Synapse;
using BrariVan.Synapse.Messaging.Server;

namespace BrariVan.Toolbar.Synapse.Host
{
	public class SynapseHostApp : ISynapseHostApp
	{
		private static readonly ILog Log;
		/// <summary>
		/// Awaited by RunSynapseServer; the server and runner stay undisposed until this task
		/// completes.
		/// </summary>
		private readonly TaskCompletionSource<bool> _shutdownEvent = new TaskCompletionSource<bool>();

		/// <summary>
		/// Assigned by the using in RunSynapseServer and null until the server has started, which
		/// PrepareToShutdown checks for.
		/// </summary>
		private MessagingServer _messagingServer;
		private IMisEventAggregator _misEventAggregator;
		private const string DefaultLogDirectory = @"..\..\log";
		private const string LogParameter = "LogDirectory";
		static SynapseHostApp()
		{
			log4net.GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;

			var rawCommandLine = Environment.GetCommandLineArgs();
			var argumentParser = new CommandLineArgumentParser(rawCommandLine);
			// For example, with no LogDirectory argument the variable becomes ..\..\log.
			string logDirectory = argumentParser.GetCommandLineArgumentValue(LogParameter) ?? DefaultLogDirectory;

			Environment.SetEnvironmentVariable("SynapseLogDirectory", logDirectory);

			// Assigned last so that the pid property and the directory variable exist before the
			// first logger is created.
			Log = LogManager.GetLogger<SynapseHostApp>();
		}

		public static void Main(string[] args)
		{
			try
			{
				Log.DebugFormat("Starting Synapse Host application with parameters: {0}", string.Join(" ", args));

				TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
				Microsoft.Win32.SystemEvents.SessionEnding += OnSystemSessionEnding;
				Microsoft.Win32.SystemEvents.SessionEnded += OnSystemSessionEnded;
				System.AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
				System.AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

				// Runs without blocking startup; the permission descriptor is logged whenever the
				// lookup finishes.
				TaskHelper.IgnoreAwait(
					PermissionInformationProvider.GetProcessPermissions().
						ContinueWith(descriptorTask => Log.Info($"Process permission descriptor: {descriptorTask.Result}"), TaskScheduler.Default));

				new SynapseHostApp().Run();
			}
			finally
			{
				// Environment.Exit called from the server thread ends the process without reaching
				// this block; OnProcessExit also shuts logging down on that path.
				log4net.LogManager.Shutdown();
			}
		}

		private void Run()
		{
			var containerBuilder = new ContainerBuilder();
			containerBuilder
				.RegisterModule(new BrariVan.Toolbar.Foundation.FoundationAutofacModule_Standard(System.Reflection.Assembly.GetAssembly(typeof(SynapseHostApp))));
			containerBuilder
				.RegisterModule(new BrariVan.Toolbar.Foundation.FoundationAutofacModule_Framework());
			// The foundation module's location and app-user-model-id providers read the command line:
			// the host's own, as the Toolbar and Lite register theirs.
			containerBuilder.RegisterInstance(new BrariVan.Toolbar.Foundation.Configuration.CommandLineArguments()).As<BrariVan.Toolbar.Foundation.Configuration.ICommandLineArguments>();

			containerBuilder
				.RegisterModule<SynapseHostRegistration>();

			// self registration
			containerBuilder.RegisterInstance(this).AsImplementedInterfaces();

			var container = containerBuilder.Build();

			// Resolved before the server starts, since FlushEvents dereferences it without a null
			// check.
			_misEventAggregator = container.Resolve<IMisEventAggregator>();

			Log.DebugFormat("Container has been built");

			// Blocks the main thread until RunSynapseServer ends; its exceptions are logged, not
			// rethrown.
			TaskHelper.LogAndIgnoreExceptions(
				TaskHelper.ScheduleOnThreadPool(() => RunSynapseServer(container)),
				Log, "Exception while running Synapse server")
				.Wait();
		}

		private async Task RunSynapseServer(IComponentContext container)
		{
			try
			{
				using(var serverRunner = container.Resolve<ISynapseServerRunner>())
				using (_messagingServer = await serverRunner.RunSynapseServer().ConfigureAwait(false))
				{
					Log.InfoFormat("Synapse server has been started");

					await _shutdownEvent.Task.ConfigureAwait(false);

					Log.InfoFormat("Synapse server has been stopped");
				}

				Log.InfoFormat("Synapse server has been disposed. Exiting");
				// Exit code 0 here; the catch below exits with 1 after any failure in resolving,
				// starting or disposing.
				Environment.Exit(0);
			}
			catch (Exception ex)
			{
				Log.ErrorFormat("Exception happened", ex);
				Environment.Exit(1);
			}
		}

		private static void OnSystemSessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs e)
		{
			Log.InfoFormat("Session ending event with '{0}' reason", e.Reason);
		}

		private static void OnSystemSessionEnded(object sender, Microsoft.Win32.SessionEndedEventArgs e)
		{
			Log.InfoFormat("Session ended event with '{0}' reason", e.Reason);
		}

		private static void OnProcessExit(object sender, EventArgs e)
		{
			Log.InfoFormat("Synapse host process exiting...");
			log4net.LogManager.Shutdown();
		}

		private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			// Marks the exception observed so the runtime's unobserved-exception policy does not
			// apply; returning true for each flattened inner exception stops Handle from
			// rethrowing.
			e.SetObserved();
			e.Exception.Flatten().Handle(ex =>
			{
				Log.ErrorFormat("Unobserved task exception in Synapse host process", ex);
				return true; // is  handled
			});
		}

		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// Exits with code 1 whether or not IsTerminating is set, after shutting logging down.
			Log.FatalFormat("Unhandled exception in Synapse host process (IsTerminating={0})", (e.ExceptionObject as Exception), e.IsTerminating);
			log4net.LogManager.Shutdown();
			Environment.Exit(1);
		}

		public async Task FlushEvents()
		{
			Log.InfoFormat("Flush analytic events");

			await _misEventAggregator.Flush().ConfigureAwait(false);
		}

		public async Task PrepareToShutdown()
		{
			Log.InfoFormat("Prepare to shutdown");

			// Analytics are flushed before the messaging server stops.
			await FlushEvents();

			if (_messagingServer != null)
			{
				Log.InfoFormat("Stop messaging server");

				await _messagingServer.Stop().ConfigureAwait(false);

				Log.InfoFormat("Messaging server stopped");
			}
		}
	}
}
