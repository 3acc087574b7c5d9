/*
 * Converts a message in both directions between a JSON object and bytes, using a message reference
 * to fix its layout.
 */
using BrariVan.Synapse.Model.References;

using Newtonsoft.Json.Linq;

namespace BrariVan.Synapse.WebBrowser.Internal
{
	interface ISynapseJsMessageTranslator
	{
		byte[] Convert(JObject jsonMessage, IMessageReference messageReference);

		JObject Convert(byte[] binaryMessage, IMessageReference messageReference);
	}
}
