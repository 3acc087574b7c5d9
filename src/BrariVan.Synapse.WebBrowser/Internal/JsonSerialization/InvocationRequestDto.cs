/*
 * JSON shape of a request to invoke an action: the request id, the target application, an optional
 * instance and broker, the action, and its input data as a JSON object.
 */
using BrariVan.Synapse.Model.References;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal sealed class InvocationRequestDto : RequestDto
    {
        [JsonProperty("requestId")]
        public override string RequestId { get; set; }

        [JsonProperty("application")]
        public ApplicationReferenceDto ApplicationReference { get; set; }

        /// <summary>
        /// Nullable, so a request may leave the instance unspecified; a null is still written out
        /// as null.
        /// </summary>
        [JsonProperty("instance")]
        public int? Instance { get; set; }

        [JsonProperty("broker",
            DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Broker { get; set; }

        [JsonProperty("action")]
        public ActionReferenceDto ActionReference { get; set; }

        [JsonProperty("data")]
        public JObject Data { get; set; }

        /// <summary>
        /// Leaves Data out, so logged requests do not include the payload.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(RequestId)}: {RequestId}, {nameof(ApplicationReference)}: {ApplicationReference}, {nameof(Instance)}: {Instance}, {nameof(Broker)}: {Broker}, {nameof(ActionReference)}: {ActionReference}";
        }
    }
}
