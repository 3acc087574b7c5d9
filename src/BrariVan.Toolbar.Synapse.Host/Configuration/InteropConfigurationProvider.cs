/*
 * Serves the application map, the intents map and the metadata set, built from files in the
 * metadata directory given on the command line. Each one is created lazily on first access. The
 * two maps are ReplaySubjects of size one, seeded on creation, so a new subscriber gets the
 * current value at once. A throttled FileSystemWatcher on the directory triggers ReloadMetadata,
 * which refreshes only the sources that already exist. Dispose ends the watcher subscription and
 * then disposes only the sources that were created.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using Common.Logging;
using BrariVan.Synapse.Environment.Sandbox;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Toolbar.Opus.Service.Xml;
using IMetadataSetProvider = BrariVan.Synapse.Environment.Metadata.IMetadataSetProvider;

namespace BrariVan.Toolbar.Synapse.Host.Configuration
{
	internal sealed class InteropConfigurationProvider : IInteropConfigurationProvider
	{
		private const string ApplicationMapFileName = "ApplicationMap.xml";
		private const string IntentsMapFileName = "IntentsMap.xml";
		private const string ServiceMapFileName = "ServiceMap.xml";
		private const string MetadataRepositoryFileName = "MetadataRepository.xml";

		private static readonly ILog Log = LogManager.GetLogger<InteropConfigurationProvider>();
		/// <summary>
		/// A burst of writes leads to one reload. For example, writes at 0, 2 and 4 seconds give a
		/// single reload about 9 seconds after the first write.
		/// </summary>
		private static readonly TimeSpan ThrottleInterval = TimeSpan.FromSeconds(5);
		private readonly ISynapseCommandLineArgumentProvider _commandLineArgumentProvider;
		private readonly System.IDisposable _anchor;
		private readonly Lazy<System.Reactive.Subjects.ReplaySubject<IApplicationMap>> _applicationMapSource;
		private readonly Lazy<MetadataSetProvider> _metadataSetSource;
		private readonly Lazy<System.Reactive.Subjects.ReplaySubject<IIntentsMap>> _intentsMapSource;

		public InteropConfigurationProvider(ISynapseCommandLineArgumentProvider commandLineArgumentProvider)
		{
			_commandLineArgumentProvider = commandLineArgumentProvider;
			_applicationMapSource = new Lazy<System.Reactive.Subjects.ReplaySubject<IApplicationMap>>(CreateApplicationMapSource);
			_intentsMapSource = new Lazy<System.Reactive.Subjects.ReplaySubject<IIntentsMap>>(CreateIntentsMapProvider);
			_metadataSetSource = new Lazy<MetadataSetProvider>(CreateMetadataSetProvider);
			// The watcher is set up before any source exists, so changes made before first access
			// reload nothing.
			_anchor = FolderUpdates(_commandLineArgumentProvider.MetadataDirectory)
				.Subscribe(_ => { ReloadMetadata(); });
		}

		public IObservable<IApplicationMap> ApplicationMapSource => _applicationMapSource.Value;

		public IMetadataSetProvider MetadataSetSource => _metadataSetSource.Value;

		public IObservable<IIntentsMap> IntentsMapSource => _intentsMapSource.Value;

		public void Dispose()
		{
			_anchor.Dispose();

			if (_applicationMapSource.IsValueCreated)
			{
				_applicationMapSource.Value.Dispose();
			}

			if (_intentsMapSource.IsValueCreated)
			{
				_intentsMapSource.Value.Dispose();
			}

			if(_metadataSetSource.IsValueCreated)
			{
				_metadataSetSource.Value.Dispose();
			}
		}

		private IObservable<Unit> FolderUpdates(string path)
		{
			try
			{
				var watcher = new FileSystemWatcher
				{
					Path = path,
					NotifyFilter = NotifyFilters.LastWrite,
					Filter = "*.*",
					EnableRaisingEvents = true
				};
				watcher.Error += (sender, args) => { Log.ErrorFormat("File system watcher error for path '{0}'", args.GetException(), path); };
				return Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
					x => watcher.Changed += x,
					x => watcher.Changed -= x).Select(_ => Unit.Default).Throttle(ThrottleInterval);
			}
			catch (ArgumentException ex)
			{
				Log.ErrorFormat("Unable to create file system watcher for path '{0}'", ex, path);
				return Observable.Never<Unit>();
			}
		}

		private MetadataSetProvider CreateMetadataSetProvider()
		{
			var serviceMapFilePath = Path.Combine(_commandLineArgumentProvider.MetadataDirectory, ServiceMapFileName);
			return new MetadataSetProvider(
				Path.Combine(_commandLineArgumentProvider.MetadataDirectory, MetadataRepositoryFileName),
				serviceMapFilePath);
		}

		private System.Reactive.Subjects.ReplaySubject<IIntentsMap> CreateIntentsMapProvider()
		{
			// A size of one means late subscribers receive only the latest map.
			var source = new System.Reactive.Subjects.ReplaySubject<IIntentsMap>(1);
			source.OnNext(CreateIntentsMap());
			return source;
		}

		private IIntentsMap CreateIntentsMap()
		{
			var filePath = Path.Combine(_commandLineArgumentProvider.MetadataDirectory, IntentsMapFileName);
			Log.InfoFormat("Loading IntentsMap data from file: {0}", filePath);

			var serializer = new IntentsMapXmlSerializer();
			// The file is required. With the default Lazy mode, an exception thrown on first
			// access is cached and rethrown on every later access.
			using (var writer = new StreamReader(filePath))
			{
				return serializer.Load(writer.BaseStream);
			}
		}

		private System.Reactive.Subjects.ReplaySubject<IApplicationMap> CreateApplicationMapSource()
		{
			var source = new System.Reactive.Subjects.ReplaySubject<IApplicationMap>(1);
			source.OnNext(CreateApplicationMap());
			return source;
		}

		private IApplicationMap CreateApplicationMap()
		{
			var filePath = Path.Combine(_commandLineArgumentProvider.MetadataDirectory, ApplicationMapFileName);
			Log.InfoFormat("Loading ApplicationMap from file: {0}", filePath);
			// Unlike the intents map, a missing application map file is tolerated and yields an
			// empty map.
			if (File.Exists(filePath))
			{
				return new ApplicationMap(File.ReadAllText(filePath));
			}

			Log.Warn("ApplicationMap.xml file does not exist, using empty map");
			return new ApplicationMap();
		}

		private void ReloadMetadata()
		{
			try
			{
				// Only sources that have already been created are refreshed. Creating them here
				// would load files nobody has asked for.
				if (_metadataSetSource.IsValueCreated)
				{
					_metadataSetSource.Value.RaiseMetadataUpdate();
				}

				if (_applicationMapSource.IsValueCreated)
				{
					_applicationMapSource.Value.OnNext(CreateApplicationMap());
				}

				if (_intentsMapSource.IsValueCreated)
				{
					_intentsMapSource.Value.OnNext(CreateIntentsMap());
				}
			}
			catch (Exception ex)
			{
				// A failure is logged and swallowed, which keeps the watcher subscription alive.
				// The later steps of this reload are skipped, and any map not refreshed keeps
				// replaying its previous value.
				Log.Error("Exception during reloading metadata", ex);
			}
		}
	}
}
