/*
 * Checks that every action named in the current intents map exists in the current metadata,
 * yielding one text message per problem as a lazy sequence. Nothing is checked while the empty
 * metadata set is loaded. For each action it looks up the service, the action definition as super
 * user, the service's exported actions and then each message definition. The first failed check
 * ends that action's checks, while a failed message check moves on to the next message.
 */
namespace BrariVan.Toolbar.Opus.Service.Core
{
	using System.Collections.Generic;
	using System.Linq;

	using global::Common.Logging;

	using BrariVan.Toolbar.Opus.Service.Contracts;

	/// <summary>
	/// Class for validating data in given <see cref="IMetadataService"/>.
	/// </summary>
	public sealed class MetadataValidator : IMetadataValidator
	{
		public IEnumerable<string> Validate(IMetadataService metadataService)
		{
			if (metadataService.CurrentMetadataSet.Version == MetadataService.EmptyMetadataVersion)
				yield break;

			Log.DebugFormat("Validating metadata");

			foreach (IAction action in metadataService.CurrentIntentsMap.Actions)
			{
				var dictionary = metadataService.CurrentMetadataDictionary;
				var service = dictionary.GetService(action.ApplicationReference);
				if (service == null)
				{
					yield return string.Format("Application `{0}` was not found", action.ApplicationReference);
					continue;
				}

				if (dictionary.GetAction(action.ActionReference, dictionary.SuperUser) == null)
				{
					yield return string.Format("Action `{0}` was not found", action.ActionReference);
					continue;
				}

				if (!service.ExportedActions.Contains(action.ActionReference))
				{
					yield return string.Format("Service map does not contain definition of `{0}` action for `{1}` application", action.ActionReference, action.ApplicationReference);
					continue;
				}

				foreach (var message in action.Messages)
				{
					var definition = dictionary.GetMessage(message.MessageReference, action.ApplicationReference);
					if (definition == null)
					{
						yield return string.Format("Definition of message `{0}` was not found", message.MessageReference);
						continue;
					}

					var definitionFields = definition.Fields.Select(x => x.Name);
					var setterFields = message.Setters.Select(x => x.FieldName);
					// Except also removes duplicate names. For example, fields A, B, C with
					// setters A and C give [B].
					var missingFields = definitionFields.Except(setterFields).ToArray();
					if (missingFields.Any())
					{
						yield return string.Format("Fields [{0}] are missing for `{1}` message", string.Join(", ", missingFields), message.MessageReference);
						continue;
					}
				}
			}

			Log.DebugFormat("Metadata has been validated");
		}

		static readonly ILog Log = LogManager.GetLogger<MetadataValidator>();
	}
}
