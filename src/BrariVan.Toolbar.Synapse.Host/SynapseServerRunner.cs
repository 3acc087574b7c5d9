/*
 * Starts the Synapse messaging server over a named-pipe transport and marks Synapse as available.
 * It then starts Opus and the broker service client in parallel on the thread pool. Once both
 * finish, it marks the subprocess as initialized and returns the running server, which the caller
 * owns and disposes. Dispose releases only the environment and the broker client.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Synapse.Host.Configuration;
using BrariVan.Toolbar.Synapse.Host.Opus;
using BrariVan.Synapse.BrokerService;
using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Messaging.Server;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Transport;
using IEnvironment = BrariVan.Synapse.Environment.Environment.IEnvironment;

namespace BrariVan.Toolbar.Synapse.Host
{
	internal sealed class SynapseServerRunner : ISynapseServerRunner
	{
		private static readonly ILog Log = LogManager.GetLogger<SynapseServerRunner>();
		private readonly ISynapseCommandLineArgumentProvider _commandLineArgumentProvider;
		private readonly IEnvironment _environment;
		private readonly IOpusService _opusService;
		private readonly ISynapseStatusSetter _synapseStatusSetter;
		private readonly ISubProcessInitializeMarker _subProcessInitializeMarker;
		private readonly BrokerServiceClient _brokerService;

		public SynapseServerRunner(ISynapseCommandLineArgumentProvider commandLineArgumentProvider, Func<IEnvironment> environmentFactory, 
											IOpusService opusService, ISynapseStatusSetter synapseStatusSetter, ISubProcessInitializeMarker subProcessInitializeMarker)
		{
			_commandLineArgumentProvider = commandLineArgumentProvider;
			// The factory is called once; this runner owns the resulting environment and disposes
			// it.
			_environment = environmentFactory();
			_opusService = opusService;
			_synapseStatusSetter = synapseStatusSetter;
			_subProcessInitializeMarker = subProcessInitializeMarker;
			_brokerService = new BrokerServiceClient(_environment, _commandLineArgumentProvider.SynapseEndpoint);
		}

		public async Task<MessagingServer> RunSynapseServer()
		{
			var hostOptions = new ServerOptions(_commandLineArgumentProvider.SynapseEndpoint, 16);

			// Values passed are milliseconds from FromSeconds: 30000, 30000, 120000 and 1000.
			var serverSettings = new MessagingServerSettings(
				FromSeconds(30),		// 30 seconds
				FromSeconds(30),		// 30 seconds
				FromSeconds(30 * 4),	// 2 minutes
				FromSeconds(1));

			// Communication state changes are ignored by the empty observer.
			var transport = new SynapseNamedPipeServer(hostOptions, Observer.Create<CommunicationState>(_ => { }));
			var server = new MessagingServer(transport, serverSettings, _environment, TaskScheduler.Default);
			
			Log.InfoFormat("Starting Synapse server");

			server.Start();

			// Set before StartOpus so that OpusService.Start sees the server as available and
			// creates the core service.
			_synapseStatusSetter.SetAvailable(true);

			Log.InfoFormat("Synapse server have been started, initializing synapse host client");

			var startOpusTask = TaskHelper.ScheduleOnThreadPool(StartOpus);
			var startBrokerServiceTask = TaskHelper.ScheduleOnThreadPool(_brokerService.Initialize);
			// StartOpus catches its own exceptions, so an Opus failure does not stop
			// MarkAsInitialized from running.
			await TaskHelper.WhenAll(startOpusTask, startBrokerServiceTask).ConfigureAwait(false);

			_subProcessInitializeMarker.MarkAsInitialized();

			return server;
		}

		private static int FromSeconds(int seconds)
		{
			// For example, 30 * 4 = 120 seconds becomes 120000 ms.
			return seconds * 1000;
		}

		private async Task StartOpus()
		{
			try
			{
				Log.Debug($"Starting Opus service.");
				await _opusService.Start(_environment).ConfigureAwait(false);
				Log.Debug($"Done. (Starting Opus service)");
			}
			catch (Exception ex)
			{
				Log.Error("Opus failed to start", ex);
			}
		}

		public void Dispose()
		{
			// The messaging server is not disposed here; RunSynapseServer disposes it before the
			// runner.
			_environment.Dispose();
			_brokerService.Dispose();
		}
	}
}
