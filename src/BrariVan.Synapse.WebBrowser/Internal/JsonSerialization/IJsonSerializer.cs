/*
 * Serialization contract: parse a JSON string, write an optionally escaped JSON string, or build a
 * JToken.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal interface IJsonSerializer
    {
        T Deserialize<T>(string jsonString);
        string SerializeToString<T>(T instance, bool escape = true);
        JToken Serialize<T>(T instance);
    }
}
