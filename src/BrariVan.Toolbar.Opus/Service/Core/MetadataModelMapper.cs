/*
 * Converts references between the Synapse model interfaces and the client's concrete reference
 * types as extension methods. Namespace, name and version map one to one. Outgoing conversions
 * flatten the nested Name reference into separate name and version arguments. Only application
 * references convert back to the model side, while action and message references go one way.
 */
namespace BrariVan.Toolbar.Opus.Service.Core
{
	using Client = BrariVan.Synapse.Client;
	using BrariVan.Synapse.Model.References;

	internal static class MetadataModelMapper
	{
		public static IApplicationReference ToMetadataModel(this Client.ApplicationReference applicationReference)
		{
			return new ApplicationReference(applicationReference.Namespace, new NameReference(applicationReference.Name, applicationReference.Version));
		}

		public static Client.ApplicationReference ToClientModel(this IApplicationReference applicationReference)
		{
			return new Client.ApplicationReference(applicationReference.Namespace, applicationReference.Name.Name, applicationReference.Name.Version);
		}

		public static Client.ActionReference ToClientModel(this IActionReference actionReference)
		{
			return new Client.ActionReference(actionReference.Namespace, actionReference.Name.Name, actionReference.Name.Version);
		}

		public static Client.MessageReference ToClientModel(this IMessageReference messageReference)
		{
			return new Client.MessageReference(messageReference.Namespace, messageReference.Name.Name, messageReference.Name.Version);
		}
	}
}
