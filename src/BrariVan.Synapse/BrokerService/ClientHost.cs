/*
 * Serves the metadata stream as an action host: through Rx Select, every metadata set the provider
 * emits becomes one broker metadata message. Enumerations and messages are gathered from every
 * namespace of the repository, and services from every service map entry, each built with nested
 * builders. Shared helpers turn entities and references into a "Namespace.Name" name plus a
 * version. No state is kept besides the provider.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Environment.Metadata;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;

namespace BrariVan.Synapse.BrokerService
{
	/// <summary>
	/// Action host implementation providing the metadata stream.
	/// </summary>
	public sealed class ClientHost : IBroker1ActionHost
	{
		private readonly IMetadataSetProvider _provider;

		public ClientHost(IMetadataSetProvider provider)
		{
			_provider = provider;
		}

		public IObservable<BrariVan.Synapse.Broker.SynapseMetadataMessage1> MetadataStream1(VoidMessage1 message, IInvocationContext invocationContext)
		{
			// The incoming message and context are not read; one converted message is produced per
			// metadata set the provider pushes.
			return _provider.Select(ConvertToSynapseMetadataMessage);
		}

		private Broker.SynapseMetadataMessage1 ConvertToSynapseMetadataMessage(IMetadataSet metadataSet)
		{
			// Built once per set and shared by all services, so exported action references can be
			// resolved to IAction objects.
			var repo = new MetadataDictionary(metadataSet);

			// Enumerations and messages are flattened across namespaces, keeping each one's
			// namespace so its full name can be formed.
			return Broker.SynapseMetadataMessage1.NewBuilder()
				.SetEnumerations(
					from x in metadataSet.MetadataRepository.Namespaces
					from e in x.Enumerations
					select ConvertEnumeration(e, x))
				.SetMessages(
					from x in metadataSet.MetadataRepository.Namespaces
					from m in x.Messages
					select ConvertMessage(m, x))
				.SetServices(
					from x in metadataSet.ServiceMap.Entries
					select ConvertService(x, repo, metadataSet))
				.Build();
		}

		private Broker.EnumerationMessage1 ConvertEnumeration(IEnumeration arg, INamespace ns)
		{
			return Broker.EnumerationMessage1.NewBuilder()
				.SetDetails(ConvertElement(arg, ns))
				.SetPossibleValues(arg.Entries.Select(x => Broker.EnumerationEntryMessage1.NewBuilder().SetName(x.Name).SetValue(x.Value).Build()))
				.Build();
		}

		private Broker.ElementDetailsMessage1 ConvertElement(IStrongEntity entity, INamespace ns)
		{
			// The full name joins namespace and entity name with a dot, e.g. namespace "Orders"
			// and entity "Trade" give "Orders.Trade", with the entity's own version.
			return Broker.ElementDetailsMessage1.NewBuilder()
				.SetDescription(entity.Description)
				.SetFullName(Broker.SynapseReferenceMessage1.NewBuilder().SetFullName(ns.Name + "." + entity.Name.Name).SetVersion(entity.Name.Version).Build())
				.Build();
		}

		private Broker.SynapseReferenceMessage1 ConvertReference(Model.References.IStrongReference reference)
		{
			return Broker.SynapseReferenceMessage1.NewBuilder().SetFullName($"{reference.Namespace}.{reference.Name.Name}").SetVersion(reference.Name.Version).Build();
		}

		private Broker.MessageMessage1 ConvertMessage(IMessage message, INamespace ns)
		{
			return Broker.MessageMessage1.NewBuilder()
				.SetDetails(ConvertElement(message, ns))
				.SetFields(
					message.Fields.Select(ConvertField)
				).Build();
		}

		private Broker.FieldMessage1 ConvertField(Model.Fields.IField field)
		{
			var builder = Broker.FieldMessage1.NewBuilder();

			// Captured before the collection unwrap below, so the reported name is the outer
			// field's, while type, description and defaults come from the entry.
			string fullName = field.Name;

			if (field is Model.Fields.ICollectionField collectionField)
			{
				builder.SetIsCollection(true);
				// Example: a collection of integers yields IsCollection true and type
				// IntegerField, not CollectionField, because ExtractType sees the entry.
				field = collectionField.Entry;
			}

			var type = field.ExtractType();

			// The field's reference version is fixed at 1 rather than taken from the model.
			builder
				.SetDetails(Broker.ElementDetailsMessage1.NewBuilder().SetDescription(field.Description).SetFullName(Broker.SynapseReferenceMessage1.NewBuilder().SetFullName(fullName).SetVersion(1).Build()).Build())
				.SetType(type)
				.SetHasDefaultValue(field.ExtractHasDefaultValue())
				.SetDefaultValue(field.ExtractDefaultValue());
			
			// Both references are always set; a field that is not an enum or message field gets
			// this reference named "unused" with version 1.
			var unusedReference = Broker.SynapseReferenceMessage1.NewBuilder().SetFullName("unused").SetVersion(1).Build();

			// Tested on the unwrapped field, so a collection of enums still carries its
			// enumeration reference.
			var enumReference = field is Model.Fields.IEnumField enumField
				? ConvertReference(enumField.Enumeration)
				: unusedReference;

			builder.SetEnumerationReference(enumReference);

			var messageReference = field is Model.Fields.IMessageField messageField
				? ConvertReference(messageField.Message)
				: unusedReference;

			builder.SetMessageReference(messageReference);

			return builder.Build();
		}

		private Broker.ServiceMessage1 ConvertService(Model.Aggregation.IServiceMapEntry service, Model.Aggregation.IMetadataDictionary metadataDictionary, Model.Aggregation.IMetadataSet metadataSet)
		{
			// Exported actions are resolved through the dictionary with the service's application
			// reference; imported entries are converted directly.
			return Broker.ServiceMessage1.NewBuilder()
				.SetName(ConvertReference(service.ApplicationReference))
				.SetExportedActions(service.ExportedActions.Select(x => ConvertExportedAction(metadataDictionary.GetAction(x, service.ApplicationReference), metadataSet)))
				.SetImportedActions(service.ImportedActions.Select(ConvertImportedAction))
				.Build();
		}

		private Broker.ImportedServiceMessage1 ConvertImportedAction(Model.Aggregation.IServiceActionEntry serviceActionEntry)
		{
			return Broker.ImportedServiceMessage1.NewBuilder()
				.SetName(ConvertReference(serviceActionEntry.Application))
				.SetImportedActions(serviceActionEntry.Actions.Select(ConvertReference))
				.Build();
		}

		private Broker.ActionMessage1 ConvertExportedAction(Model.Entities.IAction action, Model.Aggregation.IMetadataSet metadataSet)
		{
			// Streaming is true when any attribute implements IStreamingActionAttribute; the
			// namespace is the first whose Actions contain this action, and First throws
			// InvalidOperationException if none does.
			return Broker.ActionMessage1.NewBuilder()
				.SetIsStreaming(action.Attributes.OfType<IStreamingActionAttribute>().Any())
				.SetDetails(ConvertElement(action, metadataSet.MetadataRepository.Namespaces.First(x => x.Actions.Contains(action))))
				.SetInputMessageReference(ConvertReference(action.InputMessage))
				.SetOutputMessageReference(ConvertReference(action.OutputMessage))
				.Build();
		}
	}
}
