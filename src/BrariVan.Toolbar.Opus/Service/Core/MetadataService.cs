/*
 * Holds the current intents map, metadata set, its dictionary and application map, and exposes one
 * observer per input that swaps in the latest value. The constructor seeds every slot with an
 * empty or stub value, so each property holds something before the first update arrives. A new
 * intents map or metadata set reruns the validator against this service and logs each returned
 * message as a warning. A new application map is stored without validation.
 */
namespace BrariVan.Toolbar.Opus.Service.Core
{
	using System;
	using System.Reactive;

	using global::Common.Logging;

	using BrariVan.Synapse.Model.Aggregation;
	using BrariVan.Toolbar.Opus.Service.Contracts;

	/// <summary>
	/// Service with read-only access to Opus metadata
	/// </summary>
	public class MetadataService : IMetadataService
	{
		public IObserver<IApplicationMap> ApplicationMapObserver { get; private set; }
		public IObserver<IIntentsMap> IntentsMapObserver { get; private set; }
		public IObserver<IMetadataSet> MetadataSetObserver { get; private set; }
		public IIntentsMap CurrentIntentsMap { get; private set; }
		public IMetadataSet CurrentMetadataSet { get; private set; }
		public IApplicationMap CurrentApplicationMap { get; private set; }
		public IMetadataDictionary CurrentMetadataDictionary { get; private set; }

		/// <summary>
		/// MetadataValidator compares the current set's Version with this text and skips all checks
		/// while they match.
		/// </summary>
		public const string EmptyMetadataVersion = "Empty Metadata Set";
		static readonly ILog Log = LogManager.GetLogger<MetadataService>();

		readonly IMetadataValidator _metadataValidator;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="metadataValidator"></param>
		public MetadataService(IMetadataValidator metadataValidator)
		{
			_metadataValidator = metadataValidator;

			CurrentIntentsMap = new Model.IntentsMap();
			CurrentMetadataSet = CreateEmptyMetadataSet();
			CurrentMetadataDictionary = new MetadataDictionary(CurrentMetadataSet);
			CurrentApplicationMap = new ApplicationMapStub();

			ApplicationMapObserver = new AnonymousObserver<IApplicationMap>(UpdateApplicationMap);
			IntentsMapObserver = new AnonymousObserver<IIntentsMap>(UpdateIntentsMap);
			MetadataSetObserver = new AnonymousObserver<IMetadataSet>(UpdateMetadataSet);
		}

		static IMetadataSet CreateEmptyMetadataSet()
		{
			return new MetadataSet(EmptyMetadataVersion, new ServiceMap(new IServiceMapEntry[0]), new MetadataRepository(new INamespace[0]));
		}

		void UpdateIntentsMap(IIntentsMap intentsMap)
		{
			CurrentIntentsMap = intentsMap;

			Log.DebugFormat("Opus received IntentsMap");

			Validate();
		}

		void UpdateApplicationMap(IApplicationMap applicationMap)
		{
			CurrentApplicationMap = applicationMap;

			Log.DebugFormat("Opus received ApplicationMap control");
		}

		void UpdateMetadataSet(IMetadataSet metadataSet)
		{
			CurrentMetadataSet = metadataSet;
			// The dictionary is rebuilt for each new set, so the validator's lookups always match
			// the set just stored.
			CurrentMetadataDictionary = new MetadataDictionary(metadataSet);

			Log.DebugFormat("Opus received Synapse MetadataSet: {0}", metadataSet.Version);

			Validate();
		}

		void Validate()
		{
			// The validator's result is lazy, so its checks run only as this loop enumerates them.
			foreach (var message in _metadataValidator.Validate(this))
				Log.Warn(message);
		}
	}
}
