/*
 * Starts the Opus service for the session. Start wires the interop configuration's metadata,
 * intents and application maps into a new metadata service. It then creates and initializes the
 * core Opus service only when the Synapse server is available; otherwise Opus runs as a null
 * service. Any failure in Start is logged rather than thrown. Dispose tears down the subscriptions
 * and the configuration provider together.
 */
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Toolbar.Opus.Service.Core;
using BrariVan.Toolbar.Synapse.Host.Configuration;
using BrariVan.Synapse.Environment.Environment;

namespace BrariVan.Toolbar.Synapse.Host.Opus
{
	internal sealed class OpusService : IOpusService
	{
		private static readonly ILog Log = LogManager.GetLogger<OpusService>();

		private readonly ISynapseCommandLineArgumentProvider _commandLineArgumentProvider;
		private readonly ISynapseServerStatus _synapseServerStatus;
		private readonly IInteropConfigurationProvider _interopConfiguration;
		private readonly CompositeDisposable _disposables;

		public OpusService(ISynapseCommandLineArgumentProvider commandLineArgumentProvider, ISynapseServerStatus synapseServerStatus, IInteropConfigurationProvider interopConfiguration)
		{
			_commandLineArgumentProvider = commandLineArgumentProvider;
			_synapseServerStatus = synapseServerStatus;
			_interopConfiguration = interopConfiguration;
			_disposables = new CompositeDisposable();

			// trigger destruction of interop configuration provider
			_disposables.Add(interopConfiguration);
		}

		public async Task Start(IEnvironment environment)
		{
			try
			{
				Log.Info("Starting Opus service");

				// Each Start call builds a fresh metadata service, so calling Start twice adds a
				// second set of subscriptions.
				IMetadataService metadataService = new MetadataService(new MetadataValidator());
				_disposables.Add(_interopConfiguration.MetadataSetSource.Subscribe(metadataService.MetadataSetObserver));
				_disposables.Add(_interopConfiguration.IntentsMapSource.Subscribe(metadataService.IntentsMapObserver));
				_disposables.Add(_interopConfiguration.ApplicationMapSource.Subscribe(metadataService.ApplicationMapObserver));

				// SynapseServerRunner sets availability before it starts Opus, so on that path
				// this branch is taken.
				if (_synapseServerStatus.Available)
				{
					var service = new BrariVan.Toolbar.Opus.Service.Core.OpusService(_commandLineArgumentProvider.SynapseEndpoint, metadataService);

					await service.Initialize().ConfigureAwait(false);

					Log.Info("Opus service started");
				}
				else
				{
					Log.Info("Opus service is in null service mode as Synapse server is not started");
				}
			}
			catch (Exception ex)
			{
				Log.ErrorFormat("Failed to start Opus service. Opus is off-line for the session.", ex);
			}
		}

		public void Dispose()
		{
			// A second Dispose returns here without touching the disposables again.
			if (_disposables.IsDisposed)
			{
				return;
			}

			_disposables.Dispose();
		}
	}
}
