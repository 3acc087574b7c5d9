/*
 * JSON shape of an action reference that adds a description to the inherited reference fields;
 * ToString prints the name, version and description.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
	sealed class ActionReferenceDto : StrongReferenceDto
	{
		[JsonProperty("description")]
		public string Description { get; set; }

		public override string ToString()
		{
			return $"{{T: {GetType().Name}, FullName: {FullName}.{Version}, Description: {Description}}}";
		}
	}
}
