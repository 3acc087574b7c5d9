/*
 * Loads metadata from four XML files in one directory and answers lookups over it, initializing
 * lazily on first use. Initialization builds a MetadataDictionary from a MetadataSetProvider's
 * latest set, then subscribes to the provider's updates and to throttled file changes in the
 * directory, so that the dictionary and the combined XML string are rebuilt. Readers reach both
 * through volatile fields that are replaced wholesale. Dispose releases the provider and every
 * subscription added during initialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System.Xml;

using Common.Logging;

using BrariVan.Synapse.Environment.Sandbox;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Extensions;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.WebBrowser.Internal
{
	public sealed class SynapseJsMetadataService : ISynapseJsMetadataService
	{
		/// <summary>
		/// Used in place of ApplicationMap.xml and IntentsMap.xml when those files are absent, so
		/// the combined document still has each section; the service map and repository files have
		/// no such default.
		/// </summary>
		private const string EmptyApplicationMapXml = @"<ApplicationMap xmlns=""BrariVan.Toolbar.ApplicationMap"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""></ApplicationMap>";
		private const string EmptyIntentsMapXml = @"<IntentsMap xmlns=""BrariVan.Toolbar.Opus.Service"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""></IntentsMap>";

		private readonly string _metadataDirectory;
		private readonly TimeSpan _defaultActionTimeout;

		private static readonly ILog Log = LogManager.GetLogger(typeof(SynapseJsMetadataService));
		/// <summary>
		/// Writes that fall inside this window are merged into one reload, which fires 5 seconds
		/// after the last write.
		/// </summary>
		private static readonly TimeSpan MetadataReloadThrottleInterval = TimeSpan.FromSeconds(5);

		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		private readonly object _sync = new object();

		private readonly string _metadataRepositoryPath;
		private readonly string _serviceMapPath;
		private readonly string _applicationMapPath;
		private readonly string _intentsMapPath;

		private bool _initialized;
		/// <summary>
		/// Volatile and replaced wholesale, so readers outside the lock see either the old
		/// dictionary or the new one, never a partial one.
		/// </summary>
		private volatile IMetadataDictionary _metadataDictionary;
		private volatile string _metadataXml;

		public SynapseJsMetadataService(
			string metadataDirectory,
			TimeSpan defaultActionTimeout)
		{
			_metadataDirectory = metadataDirectory;
			_defaultActionTimeout = defaultActionTimeout;
			_metadataRepositoryPath = Path.Combine(_metadataDirectory, "MetadataRepository.xml");
			_serviceMapPath = Path.Combine(_metadataDirectory, "ServiceMap.xml");
			_applicationMapPath = Path.Combine(_metadataDirectory, "ApplicationMap.xml");
			_intentsMapPath = Path.Combine(_metadataDirectory, "IntentsMap.xml");
		}

		public string CurrentMetadataXml
		{
			get
			{
				EnsureInitialized();

				return _metadataXml;
			}
		}

		/// <summary>
		/// As an iterator, it runs nothing, not even EnsureInitialized, until the caller
		/// enumerates; an unknown application yields an empty sequence.
		/// </summary>
		public IEnumerable<SynapseJsServiceMetadata> GetImportedServices(IApplicationReference applicationReference)
		{
			EnsureInitialized();

			Log.DebugFormat("Retrieving imported actions for {0}", applicationReference);

			var service = _metadataDictionary.GetService(applicationReference);
			if (service == null)
			{
				yield break;
			}

			// Point and streaming imports are flattened into one sequence; each entry names a
			// providing application and the actions imported from it.
			var serviceActionEntries = service.ImportedPointActions.Concat(service.ImportedStreamingActions);
			foreach (var serviceActionEntry in serviceActionEntries)
			{
				foreach (var actionReference in serviceActionEntry.Actions)
				{
					var action = _metadataDictionary.GetAction(actionReference, applicationReference);
					var inputMessage = _metadataDictionary.GetMessage(action.InputMessage, applicationReference);
					var outputMessage = _metadataDictionary.GetMessage(action.OutputMessage, applicationReference);

					// The providing application is referenced with instance 0, while the action
					// and its messages were resolved in the importing application's context.
					yield return new SynapseJsServiceMetadata(
						new ApplicationInstanceReference(serviceActionEntry.Application, 0),
						actionReference,
						action,
						action.GetTimeout(_defaultActionTimeout),
						inputMessage,
						outputMessage);
				}
			}
		}

		public SynapseJsServiceMetadata GetService(IApplicationInstanceReference hostReference, IActionReference actionReference)
		{
			EnsureInitialized();

			Log.DebugFormat("Retrieving info for service {0} hosted by {1}", actionReference, hostReference);

			var applicationReference = hostReference.Application;

			var action = _metadataDictionary.GetAction(actionReference, hostReference.Application);
			var inputMessage = _metadataDictionary.GetMessage(action.InputMessage, applicationReference);
			var outputMessage = _metadataDictionary.GetMessage(action.OutputMessage, applicationReference);

			var providerInfo = new SynapseJsServiceMetadata(
				hostReference,
				actionReference,
				action,
				action.GetTimeout(_defaultActionTimeout),
				inputMessage,
				outputMessage);

			return providerInfo;
		}

		public IEnumeration GetEnumeration(IEnumerationReference enumerationReference)
		{
			EnsureInitialized();

			return _metadataDictionary.GetEnumeration(enumerationReference, _metadataDictionary.SuperUser);
		}

		public IMessage GetMessage(IMessageReference messageReference)
		{
			EnsureInitialized();

			return _metadataDictionary.GetMessage(messageReference, _metadataDictionary.SuperUser);
		}

		public void Dispose()
		{
			Log.Info("Disposing");

			// Takes the same lock as initialization, so disposal cannot interleave with adding the
			// provider and its subscriptions.
			lock (_sync)
			{
				_disposables.Dispose();
			}
		}

		private void EnsureInitialized()
		{
			// Fast path without the lock; the check repeated inside the lock stops two threads
			// from both initializing.
			if (_initialized)
			{
				return;
			}

			lock (_sync)
			{
				if (_initialized)
				{
					return;
				}

				Log.Info("Initializing");

				var metadataProvider = new MetadataSetProvider(_metadataRepositoryPath, _serviceMapPath);
				_disposables.Add(metadataProvider);

				_metadataDictionary = new MetadataDictionary(metadataProvider.LatestMetadataSet);

				// Reload metadata when MetadataSetProvider publishes a new metadata set
				_disposables.Add(metadataProvider.Subscribe(metadataSet =>
				{
					Log.Info("Reloading metadata");
					// A new dictionary is assigned instead of the old one being changed, which the
					// volatile read in the lookups relies on.
					_metadataDictionary = new MetadataDictionary(metadataSet);
				}));

				// Reload metadata when metadata files change on disk (ServiceMap, ApplicationMap, MetadataRepository, IntentMap)
				_disposables.Add(FolderUpdates(_metadataDirectory).Subscribe(_ =>
				{
					// Tell MetadataSetProvider to check for an update
					metadataProvider.RaiseMetadataUpdate();
					// A file change both prompts the provider to recheck, which may publish a set
					// into the handler above, and rebuilds the combined XML, which only this
					// method updates.
					ReadAndConcatMetadataFiles();
				}));

				// Read once now, because the watcher only reacts to later changes.
				ReadAndConcatMetadataFiles();

				Log.Info("Initialized");

				_initialized = true;
			}
		}

		private static IObservable<Unit> FolderUpdates(string path)
		{
			try
			{
				// Watches the top level of the directory for write-time changes to any file, not
				// only the four metadata files.
				var watcher = new FileSystemWatcher
				{
					Path = path,
					NotifyFilter = NotifyFilters.LastWrite,
					Filter = "*.*",
					EnableRaisingEvents = true
				};

				watcher.Error += (sender, args) => Log.ErrorFormat("File system watcher error for path '{0}'", args.GetException(), path);

				// Events are mapped to Unit, throttled, then moved to the default scheduler so
				// that reload work runs off the watcher's event thread.
				return Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(x => watcher.Changed += x, x => watcher.Changed -= x)
					.Select(_ => Unit.Default)
					.Throttle(MetadataReloadThrottleInterval)
					.ObserveOn(Scheduler.Default);
			}
			catch (ArgumentException ex)
			{
				Log.ErrorFormat("Unable to create file system watcher for path '{0}'", ex, path);
				// A missing or invalid directory makes the watcher setup throw ArgumentException;
				// a stream that never fires lets initialization continue without live reload.
				return Observable.Never<Unit>();
			}
		}

		private void ReadAndConcatMetadataFiles()
		{
			try
			{
				var applicationMapXml = ReadAllXmlOrDefault(_applicationMapPath, EmptyApplicationMapXml);
				var serviceMapXml = ReadAllXml(_serviceMapPath);
				var metadataXml = ReadAllXml(_metadataRepositoryPath);
				var intentsMapXml = ReadAllXmlOrDefault(_intentsMapPath, EmptyIntentsMapXml);

				// The pieces are joined in a fixed order under one SynapseConfiguration root.
				_metadataXml = @"<?xml version=""1.0"" encoding=""utf-8""?><SynapseConfiguration xmlns=""BrariVan.Synapse"">"
					+ applicationMapXml + serviceMapXml + metadataXml + intentsMapXml + "</SynapseConfiguration>";
			}
			catch (Exception ex)
			{
				// On any read or parse error the previous XML is kept; if this happens on the
				// first load, CurrentMetadataXml stays null.
				Log.Error("Exception while reading Synapse metadata files", ex);
			}
		}

		private static string ReadAllXmlOrDefault(string path, string defaultValue)
		{
			return File.Exists(path) ? ReadAllXml(path) : defaultValue;
		}

		/// <summary>
		/// Reloading through XmlDocument drops the file's XML declaration so the content can be
		/// nested inside the combined root. A missing file throws.
		/// </summary>
		private static string ReadAllXml(string path)
		{
			var xml = new XmlDocument();
			xml.Load(path);

			using (var stringWriter = new StringWriter())
			{
				var xmlWriterSettings = new XmlWriterSettings()
					{
						Indent = false,
						Encoding = Encoding.UTF8,
						OmitXmlDeclaration = true
					};

				using (var writer = XmlWriter.Create(stringWriter, xmlWriterSettings))
				{
					xml.WriteTo(writer);
					writer.Flush();
					return stringWriter.ToString();
				}
			}
		}
	}
}
