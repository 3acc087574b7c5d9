using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.References;
using Newtonsoft.Json.Linq;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    /// <summary>
    /// Converts between JSON and the binary message format for the given message type.
    /// </summary>
    internal interface ISynapseJsMessageTranslator
    {
        byte[] Convert(JObject jsonMessage, IMessageReference messageReference);
        JObject Convert(byte[] binaryMessage, IMessageReference messageReference);
    }
}
